using System.Diagnostics;
using UnityEngine;

namespace ALNOMEX {
	public static class Debug {
		[Conditional("UNITY_EDITOR")]
		public static void SetDirtyEd(Object obj) {
#if UNITY_EDITOR
			if (!obj) {
				return;
			}
			UnityEditor.EditorUtility.SetDirty(obj);
#endif
		}
	}
}
