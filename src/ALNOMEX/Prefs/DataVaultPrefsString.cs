/*
 * String store backed by DataVault; MakeKey prefixes each key, so "name" is stored under
 * "PP:name".
 */
namespace ALNOMEX.Prefs {
    internal sealed class DataVaultPrefsString : PrefsDelegateInterface<string> {

        public DataVaultPrefsString()
            : base(DataVault.TryGetValue, DataVault.SetValue, (string x) => DataVault.Remove(x)) {
        }

        protected override string MakeKey(string key) {
            return "PP:" + key;
        }
    }
}
