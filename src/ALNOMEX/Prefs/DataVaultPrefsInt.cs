/*
 * Int store backed by DataVault; MakeKey prefixes each key, so "score" is stored under "PP:score".
 */
namespace ALNOMEX.Prefs {
    internal sealed class DataVaultPrefsInt : PrefsDelegateInterface<int> {

        public DataVaultPrefsInt()
            : base(DataVault.TryGetValue, DataVault.SetValue, (string x) => DataVault.Remove(x)) {
        }

        protected override string MakeKey(string key) {
            return "PP:" + key;
        }
    }
}
