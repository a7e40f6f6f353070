/*
 * Float store that forwards calls to Unity's PlayerPrefs under unchanged keys, with Save as the
 * commit step after writes.
 */
using UnityEngine;

namespace ALNOMEX.Prefs {
    internal sealed class PlayerPrefsFloat : PrefsDelegateInterface<float> {

        public PlayerPrefsFloat()
            : base(UnityEngine.PlayerPrefs.GetFloat, UnityEngine.PlayerPrefs.HasKey, UnityEngine.PlayerPrefs.SetFloat, UnityEngine.PlayerPrefs.DeleteKey, UnityEngine.PlayerPrefs.Save) { }
    }
}
