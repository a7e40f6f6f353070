/*
 * Lets code without its own MonoBehaviour start and stop coroutines on one persistent component,
 * which is found or added on first use and kept across scene loads.
 */
using UnityEngine;
using System.Collections;
using ALNOMEX;
  
public class CoroutineHelper : MonoBehaviour {
	static CoroutineHelper instance;

	static CoroutineHelper Instance {
		get {
			if (instance == null) {
				instance = PersistentGameObject.GetOrAddComponent<CoroutineHelper>();
			}
			return instance;
		}
	}

	void Awake() {
		if (instance == null) {
			instance = this;
		}
		DontDestroyOnLoad(this);
		enabled = false;
	}
	public static Coroutine StartCoroutineWrapper(IEnumerator Coroutine) {
		return Instance.StartCoroutine(Coroutine);
	}

	/// <summary>
	/// Stops a coroutine only if it was started from this same enumerator object.
	/// </summary>
	public static void StopCoroutineWrapper(IEnumerator coroutine) {
		Instance.StopCoroutine(coroutine);
	}
}
