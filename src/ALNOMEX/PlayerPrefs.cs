/*
 * Static preference store for int, string and float values, each with its own chain built by
 * RecreateAllPrefs. Each chain is a BufferedPrefs over a MasterSlave whose master is the
 * DataVault-backed store and whose slave is Unity's PlayerPrefs, so reads prefer the vault and
 * writes land in it. The static constructor builds the chains before any member runs, and Clear
 * empties DataVault and then builds fresh chains.
 */
using System;
using System.Collections.Generic;
using ALNOMEX.Prefs;
using Object = UnityEngine.Object;

namespace ALNOMEX {

    public class PlayerPrefs {
        /// <summary>
        /// Shared by reference with all three MasterSlave chains, so keys added later take effect
        /// at once and survive Clear; only key presence matters, the bool is ignored.
        /// </summary>
        private static Dictionary<string, bool> masterOnlyKeys = new Dictionary<string, bool>();

        private static IPrefs<int> _prefsInt;
        private static IPrefs<string> _prefsString;
        private static IPrefs<float> _prefsFloat;
        /// <summary>
        /// Direct handle to the Unity int slave, reassigned on every rebuild; UseOnce writes
        /// through it because chain writes reach only the master.
        /// </summary>
        private static PlayerPrefsInt _playerPrefs;

        static PlayerPrefs() {
            RecreateAllPrefs();
        }

        public static void AddMasterOnlyKeys(IEnumerable<string> keys) {
            foreach (var key in keys) {
                masterOnlyKeys[key] = true;
            }
        }

        /// <summary>
        /// The key's type is unknown, so it is removed from all three chains, and each chain
        /// removes it from both the vault and Unity storage.
        /// </summary>
        public static void DeleteKey(string str) {
            _prefsInt.Remove(str);
            _prefsString.Remove(str);
            _prefsFloat.Remove(str);
        }

        private static void RecreateAllPrefs() {
            _prefsInt = new BufferedPrefs<int>(new MasterSlave<int>(new DataVaultPrefsInt(), _playerPrefs = new PlayerPrefsInt(), masterOnlyKeys));
            _prefsString = new BufferedPrefs<string>(new MasterSlave<string>(new DataVaultPrefsString(), new PlayerPrefsString(), masterOnlyKeys));
            _prefsFloat = new BufferedPrefs<float>(new MasterSlave<float>(new DataVaultPrefsFloat(), new PlayerPrefsFloat(), masterOnlyKeys));
        }

        public static bool TryGetInt(string key, out int value) {
            return _prefsInt.TryGetValue(key, out value);
        }

        public static bool TryGetString(string key, out string value) {
            return _prefsString.TryGetValue(key, out value);
        }

        public static bool TryGetFloat(string key, out float value) {
            return _prefsFloat.TryGetValue(key, out value);
        }

        public static void SetInt(string key, int value) {
            _prefsInt.SetValue(key, value);
        }

        public static void SetString(string key, string value) {
            _prefsString.SetValue(key, value);
        }

        public static int GetInt(string key, int def = 0) {
            int value;
            if (TryGetInt(key, out value)) {
                return value;
            }
            return def;
        }

        public static string GetString(string key, string def = null) {
            string value;
            if (TryGetString(key, out value)) {
                return value;
            }
            return def;
        }

        /// <summary>
        /// Store true if a given key has not been set and return true or false.
        /// </summary>
        /// <param name="key">Key.</param>
        public static bool UseOnce(string key) {
            // A missing key or a stored 0 means unused: the first call stores 1 in the vault and
            // in Unity storage and returns true, and later calls return false.
            if (GetInt(key, 0) == 0) {
                SetInt(key, 1);
                if (_playerPrefs != null) {
                    _playerPrefs.SetValue(key, 1);
                }
                return true;
            }
            return false;
        }

        public static bool HasKey(string key) {
            return _prefsString.HasKey(key) || _prefsInt.HasKey(key) || _prefsFloat.HasKey(key);
        }

        public static void Clear() {
            DataVault.Clear();
            RecreateAllPrefs();
        }
    }
}
