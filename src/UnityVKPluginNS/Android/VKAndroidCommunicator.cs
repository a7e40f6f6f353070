/*
 * Forwards each native SDK call from the shared communicator base to a static method on an Android
 * Java class, passing the JSON string through unchanged. The Java class handle is created in
 * InternalAwake, so every CallNative method and the catalog query rely on that having run first,
 * since the field is null until then. The catalog-install query is the only call that returns a
 * value. It turns any exception into a logged report and a result of false.
 */
using System;
using UnityEngine;

namespace UnityVKPluginNS.Android
{
	public class VKAndroidCommunicator : VKCommunicator
	{
		private const string JAVA_CLASS_NAME 					= "com.gallator.vk.unity.VKUnityCommunicator";
		private const string JAVA_METHOD_NAME_INIT 				= "UnityCall_Init";
		private const string JAVA_METHOD_NAME_FORCE_LOGOUT 		= "UnityCall_ForceLogout";
		private const string JAVA_METHOD_NAME_CALL_API 			= "UnityCall_CallAPI";
		private const string JAVA_METHOD_NAME_AUTHORIZE 		= "UnityCall_Authorize";
		private const string JAVA_METHOD_NAME_OPEN_SHARE_DIALOG = "UnityCall_OpenShareDialog";

		private const string JAVA_METHOD_NAME_INSTALED_FROM_CATALOG = "IsInstaledFromCatalog";

		/// <summary>
		/// Created once in InternalAwake and reused for every static call below.
		/// </summary>
		private AndroidJavaClass mJavaCommunicator;

		protected override void InternalAwake()
		{
			mJavaCommunicator = new AndroidJavaClass(JAVA_CLASS_NAME);
		}

		protected override void CallNativeInit(string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_INIT, jsonStr);
		}

		protected override void CallNativeAuthorize(string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_AUTHORIZE, jsonStr);
		}

		protected override void CallNativeCallAPI(string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_CALL_API, jsonStr);
		}

		protected override void CallNativeForceLogout()
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_FORCE_LOGOUT);
		}

		protected override void CallNativeOpenShareDialog(string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_OPEN_SHARE_DIALOG, jsonStr);
		}


		public override bool InstaledFromCatalog
		{
			get
			{
				bool result;

				// A failure on the Java side is reported and read as "not installed from the
				// catalog", so callers of this property never see an exception.
				try
				{
					result = mJavaCommunicator.CallStatic<bool>(JAVA_METHOD_NAME_INSTALED_FROM_CATALOG);
				}
				catch(Exception ex)
				{
					ALNOMEX.Log.ReportException(ex, false);

					result = false;
				}

				return result;
			}
		}
	}
}
