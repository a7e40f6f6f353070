/*
 * Keeps one GameObject that survives scene loads and acts as a shared home for components. The
 * object is found in the scene or created on first use. It forwards the application pause and quit
 * callbacks to static events. GetOrAddComponent hands out components on that object, either one
 * per type or one per string id.
 */
#define AQUALOG
using UnityEngine;
using System;
using System.Collections.Generic;
using ALNOMEX;

public class PersistentGameObject : MonoBehaviour
{
    static PersistentGameObject instance;
    static GameObject instanceGo;
    /// <summary>
    /// Used only by the named path of GetOrAddComponent.
    /// </summary>
    Dictionary<string, Component> namedComponents = new Dictionary<string, Component>();

    public static event Action<bool> OnPause;
    public static event Action OnQuit;

    public static PersistentGameObject Instance
    {
        get
        {
            InitInstance();
            return instance;
        }
    }


    static void InitInstance()
    {
        // Unity's null check is also true for destroyed objects, so a destroyed holder is looked
        // up or rebuilt on the next call.
        if (instanceGo == null)
        {
            instance = GameObject.FindObjectOfType(typeof(PersistentGameObject)) as PersistentGameObject;
            if (instance == null)
            {
                ALNOMEX.Log.Trace("PersistentGameObject.InitInstance()");
                instanceGo = new GameObject("PersistentGameObject");
                ALNOMEX.Log.Trace("PersistentGameObject.InitInstance() 1");

                instance = instanceGo.AddComponent<PersistentGameObject>();
                ALNOMEX.Log.Trace("PersistentGameObject.InitInstance() 2");
                // Only a holder created here is marked DontDestroyOnLoad. One found in the scene
                // is used as it is.
                DontDestroyOnLoad(instance);
                ALNOMEX.Log.Trace("PersistentGameObject.InitInstance() 3");
            }
            else
            {
                instanceGo = instance.gameObject;
            }
        }
    }

    void OnApplicationPause(bool paused)
    {
        ALNOMEX.Log.Trace("PersistentGameObject.OnApplicationPause " + paused);
        if (OnPause != null)
        {
            // Handlers get Unity's flag: true on pause, false on resume.
            OnPause(paused);
        }
    }

    void OnApplicationQuit()
    {
        ALNOMEX.Log.Trace("PersistentGameObject.OnApplicationQuit()");

        if (OnQuit != null)
            OnQuit();
    }

    void Awake()
    {
        InitInstance();
    }

    void OnLevelWasLoaded(int level)
    {
        InitInstance();
    }

    public static Component GetOrAddComponent(Type componentType, string componentId = null)
    {
        Component com = null;
        InitInstance();

        // With no id there is one component per type. An existing one, possibly added earlier
        // under an id, is reused before a new one is added.
        if (string.IsNullOrEmpty(componentId))
        {
            com = instanceGo.GetComponent(componentType);
            if (com == null)
            {
                com = instanceGo.AddComponent(componentType);
            }
        }
        else
        {
            Component comUnNamed;
            // Each id owns its own component, so ids "a" and "b" with the same type give two
            // separate components. Once an id exists, componentType is ignored.
            if (instance.namedComponents.TryGetValue(componentId, out comUnNamed))
            {
                com = comUnNamed;
            }
            else
            {
                com = instanceGo.AddComponent(componentType);
                instance.namedComponents.Add(componentId, com);
            }
        }

        return com;
    }


    public static T GetOrAddComponent<T>(string componentId = null) where T : Component
    {
        T com = null;
        InitInstance();

        if (string.IsNullOrEmpty(componentId))
        {
            com = instanceGo.GetComponent<T>();
            if (com == null)
            {
                com = instanceGo.AddComponent<T>();
            }
        }
        else
        {
            Component comUnNamed;
            if (instance.namedComponents.TryGetValue(componentId, out comUnNamed))
            {
                // If the id was first used with another type, the cast yields null instead of
                // throwing.
                com = comUnNamed as T;
            }
            else
            {
                com = instanceGo.AddComponent<T>();
                instance.namedComponents.Add(componentId, com);
            }
        }

        return com;
    }
}
