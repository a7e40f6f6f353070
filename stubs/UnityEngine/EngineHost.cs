// The host's part, not engine API: what Unity itself does around the scripts (frames, application messages,
// resources, platform, user input, the screen). Used only by the example and tests; call it on one thread.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>
        /// One frame: Update of the enabled behaviours on active objects, then coroutines, then the GUI pass
        /// (OnGUI of each; its record replaces the last one), then the WaitForEndOfFrame resumptions.
        /// </summary>
        public static void Step()
        {
            Scheduler.frame++;
            Scheduler.beforeEndOfFrame = true;
            foreach (var b in Scene.Behaviours(true)) Scene.Send(b, "Update");
            Scheduler.Run(false);
            GuiPass.Begin();
            foreach (var b in Scene.Behaviours(true))
            {
                GuiPass.BeginBehaviour();
                Scene.Send(b, "OnGUI");
            }
            GuiPass.End();
            Scheduler.beforeEndOfFrame = false;
            Scheduler.Run(true);
        }

        /// <summary>Steps frames, about a millisecond apart, until done() or the timeout; returns done().</summary>
        public static bool RunUntil(Func<bool> done, float timeoutSeconds = 10f)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < timeoutSeconds)
            {
                Step();
                Thread.Sleep(1);
            }
            return done();
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (var b in Scene.Behaviours(false)) Scene.Send(b, "OnApplicationPause", paused);
        }

        public static void SendApplicationQuit()
        {
            foreach (var b in Scene.Behaviours(false)) Scene.Send(b, "OnApplicationQuit");
        }

        /// <summary>What Resources.Load(path) returns.</summary>
        public static void RegisterResource(string path, Object obj) { Resources.registered[path] = obj; }

        /// <summary>Application.platform; by default this machine's desktop player.</summary>
        public static RuntimePlatform Platform
        {
            get { return Application.mPlatform; }
            set { Application.mPlatform = value; }
        }

        /// <summary>SystemInfo.deviceUniqueIdentifier from now on; null gives this machine's own again.</summary>
        public static string DeviceUniqueIdentifier { set { SystemInfo.mDeviceId = value; } }

        /// <summary>
        /// The next GUI pass makes the first enabled Button, Toggle or SelectionGrid item with this text return clicked;
        /// with nth, the one after nth others with this text (e.g. a second "login" button on screen).
        /// </summary>
        public static void Click(string text, int nth = 0) { GuiPass.nextClicks.Add((text, nth)); }

        /// <summary>The next GUI pass makes its fieldIndex-th TextField or TextArea (0-based, in draw order) return this text.</summary>
        public static void Type(int fieldIndex, string text) { GuiPass.nextTyped[fieldIndex] = text; }

        /// <summary>The last GUI pass as text, one line per control (see GuiPass).</summary>
        public static string Screen() { return GuiPass.screen; }

        /// <summary>
        /// For test isolation, as a new scene loads: destroys every scene object but those kept by DontDestroyOnLoad
        /// (OnDestroy runs; their coroutines end), drops PlayerPrefs, registered
        /// resources, host mappings, GUI input and record, and sets the platform and device id back to the default.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in Scene.objects.Where(g => g.transform.parent == null && !g.keptOnLoad).ToArray()) Object.Destroy(go);
            PlayerPrefs.values.Clear();
            Resources.registered.Clear();
            GuiPass.Reset();
            Application.mPlatform = Application.defaultPlatform;
            SystemInfo.mDeviceId = null;
            ResetWeb();
        }
    }
}
