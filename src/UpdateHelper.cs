/*
 * Gives code a per-frame callback without a MonoBehaviour of its own. OnUpdate forwards to one
 * UpdateHelper, whose Update calls every handler each frame.
 */
using UnityEngine;
using System;

public class UpdateHelper : MonoBehaviour
{
    public static event Action OnUpdate
    {
        add
        {
            Instance.onUpdate += value;
        }
        remove
        {
            Instance.onUpdate -= value;
        }
    }

    static UpdateHelper instance;

    event Action onUpdate;

    static UpdateHelper Instance
    {
        get
        {
            if (instance == null)
            {
                // Adding or removing a handler creates the component if needed, as the unnamed
                // UpdateHelper on PersistentGameObject.
                instance = PersistentGameObject.GetOrAddComponent<UpdateHelper> ();
            }
            return instance;
        }
    }


    void Awake ()
    {
        if (instance == null)
        {
            instance = this;
        }
        DontDestroyOnLoad (this);

    }

    void Update()
    {
        if (onUpdate != null) onUpdate();
    }
}
