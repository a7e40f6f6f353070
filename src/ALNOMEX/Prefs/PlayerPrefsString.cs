/*
 * String store that forwards calls to Unity's PlayerPrefs under unchanged keys, with Save as the
 * commit step after writes.
 */
using UnityEngine;

namespace ALNOMEX.Prefs {
    internal sealed class PlayerPrefsString : PrefsDelegateInterface<string> {
        public PlayerPrefsString()
            : base(UnityEngine.PlayerPrefs.GetString, UnityEngine.PlayerPrefs.HasKey, UnityEngine.PlayerPrefs.SetString, UnityEngine.PlayerPrefs.DeleteKey, UnityEngine.PlayerPrefs.Save) { }
    }
}
