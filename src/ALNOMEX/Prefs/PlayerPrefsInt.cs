/*
 * Int store that forwards calls to Unity's PlayerPrefs under unchanged keys, with Save as the
 * commit step after writes.
 */
using UnityEngine;

namespace ALNOMEX.Prefs {
    internal sealed class PlayerPrefsInt : PrefsDelegateInterface<int> {
        public PlayerPrefsInt()
            : base(UnityEngine.PlayerPrefs.GetInt, UnityEngine.PlayerPrefs.HasKey, UnityEngine.PlayerPrefs.SetInt, UnityEngine.PlayerPrefs.DeleteKey, UnityEngine.PlayerPrefs.Save) {
        }
    }
}
