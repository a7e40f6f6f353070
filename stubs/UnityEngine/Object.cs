// Stands in for the Unity engine: scene objects (Object, GameObject, Component, Transform, behaviours)
// and the scene that holds them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
#pragma warning disable 660, 661 // == compares as Unity does (a destroyed object equals null); Equals stays by reference
    public class Object
    {
        internal bool destroyed, dying, keptOnLoad;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>Destroys at once: OnDestroy runs, and from then on the object compares equal to null.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) obj.DestroyNow();
        }

        /// <summary>The object (a component's: its GameObject) outlives EngineHost.Reset, the host's scene load.</summary>
        public static void DontDestroyOnLoad(Object target) { (target is Component c ? c.gameObject : target).keptOnLoad = true; }

        /// <summary>A GameObject (or a component's GameObject) is cloned with its components and children; its behaviours wake.</summary>
        public static Object Instantiate(Object original)
        {
            if (original is GameObject go)
                return go.Clone();
            if (original is Component c)
                return c.gameObject.Clone().components[c.gameObject.components.IndexOf(c)];
            var copy = original.Copy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>The first object or component of that type on an active object of the scene.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Scene.objects.Where(g => g.activeInHierarchy))
            {
                if (type.IsInstanceOfType(go)) return go;
                var c = go.components.FirstOrDefault(type.IsInstanceOfType);
                if (c != null) return c;
            }
            return null;
        }

        internal Object Copy() { return (Object)MemberwiseClone(); }
        internal virtual void DestroyNow() { destroyed = true; }
    }
#pragma warning restore 660, 661

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal override void DestroyNow()
        {
            if (dying || this is Transform) return; // a Transform goes only with its GameObject
            dying = true;
            if (this is MonoBehaviour b && b.awoken) Scene.Send(b, "OnDestroy");
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>Awake, Update, OnGUI, OnDestroy, OnApplicationPause(bool) and OnApplicationQuit are found by name, public or not.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;

        public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine); }
        public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(c => ReferenceEquals(c.owner, this) && c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { Scheduler.Stop(c => c == routine && ReferenceEquals(c.owner, this)); }
    }

    /// <summary>Holds no clips, so as in Unity without a clip, Play plays nothing.</summary>
    public class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }
        public bool Play() { return false; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        /// <summary>Joins the scene, active, as a root object.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Scene.objects.Add(this);
        }

        public Transform transform { get; }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return active; } }
        internal bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>Activating wakes behaviours that have not had their Awake yet.</summary>
        public void SetActive(bool value)
        {
            active = value;
            Wake();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Awake runs at once when the object is active, else when it becomes active.</summary>
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            Wake();
            return c;
        }

        public T GetComponent<T>()
        {
            var c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        /// <summary>This object's components and its descendants', depth first; inactive ones only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(components.OfType<T>());
            foreach (Transform child in transform) child.gameObject.Collect(list, includeInactive);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Scene.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                if (!b.awoken && b != null)
                {
                    b.awoken = true;
                    Scene.Send(b, "Awake");
                }
            foreach (Transform child in transform) child.gameObject.Wake();
        }

        /// <summary>A root copy at the original's world position and rotation, named "(Clone)"; then its behaviours wake.</summary>
        internal GameObject Clone()
        {
            var copy = CloneTree(null, name + "(Clone)");
            copy.transform.localPosition = transform.position;
            copy.transform.localRotation = transform.rotation;
            copy.Wake();
            return copy;
        }

        GameObject CloneTree(Transform parent, string copyName)
        {
            var copy = new GameObject(copyName) { layer = layer, tag = tag, active = active };
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (var c in components.Where(c => !(c is Transform)))
            {
                var k = (Component)c.Copy();
                k.gameObject = copy;
                if (k is MonoBehaviour b) b.awoken = false;
                copy.components.Add(k);
            }
            foreach (Transform child in transform) child.gameObject.CloneTree(copy.transform, child.name);
            return copy;
        }

        internal override void DestroyNow()
        {
            if (dying) return;
            dying = true;
            foreach (var c in components.ToArray()) c.DestroyNow();
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            transform.SetParent(null, false);
            Scene.objects.Remove(this);
            destroyed = transform.destroyed = true;
        }
    }

    /// <summary>Position, rotation and scale relative to the parent; enumerates the child transforms.</summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform mParent;

        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        internal Quaternion rotation { get { return mParent == null ? localRotation : new Quaternion(mParent.rotation.q * localRotation.q); } }
        internal N.Vector3 lossyScale { get { return mParent == null ? localScale.n : mParent.lossyScale * localScale.n; } }

        /// <summary>Setting it keeps the world position, rotation and scale (SetParent(value, true)).</summary>
        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            N.Vector3 scale = lossyScale;
            mParent?.children.Remove(this);
            mParent = parent == null ? null : parent;
            mParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                localRotation = mParent == null ? rot : new Quaternion(N.Quaternion.Inverse(mParent.rotation.q) * rot.q);
                localScale = new Vector3(mParent == null ? scale : scale / mParent.lossyScale);
            }
            gameObject.Wake();
        }

        /// <summary>Local point to world: scale, rotate, move, then the same for each parent.</summary>
        public Vector3 TransformPoint(Vector3 position)
        {
            var p = new Vector3(N.Vector3.Transform(position.n * localScale.n, localRotation.q) + localPosition.n);
            return mParent == null ? p : mParent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = mParent == null ? position : mParent.InverseTransformPoint(position);
            return new Vector3(N.Vector3.Transform(p.n - localPosition.n, N.Quaternion.Inverse(localRotation.q)) / localScale.n);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    /// <summary>Every GameObject alive, in creation order, and the sending of messages to behaviours.</summary>
    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Woken behaviours; when running only, the enabled ones on active objects.</summary>
        internal static IEnumerable<MonoBehaviour> Behaviours(bool runningOnly)
        {
            return objects.ToArray().Where(g => !runningOnly || g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray())
                .Where(b => b.awoken && b != null && (!runningOnly || b.enabled && b.gameObject.activeInHierarchy));
        }

        /// <summary>Calls the message method if the behaviour's class has one; an exception is logged, as Unity does.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = Find(b.GetType(), message, args.Length);
            if (method == null) return;
            try { method.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static MethodInfo Find(Type type, string message, int argCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var m = type.GetMethods(flags).FirstOrDefault(x => x.Name == message && x.GetParameters().Length == argCount);
                if (m != null) return m;
            }
            return null;
        }
    }
}
