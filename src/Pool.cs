/*
 * Recycles instances of a prototype GameObject. Free deactivates an object and pushes it on a
 * stack. Allocate pops and reactivates one, or instantiates a fresh copy under a parent object
 * named after the pool. Init fills the stack with a given number of inactive copies in advance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pool {
    private GameObject _prototype;
    private GameObject _parent;
    private string _poolObjectName;
    private Stack<GameObject> _freeObjects = new Stack<GameObject>();

    public Pool(GameObject prototype, string poolObjectName = null) {
        if (prototype == null)
            throw new ArgumentNullException("prototype");
        if (poolObjectName == null)
            poolObjectName = prototype.name;
        _poolObjectName = poolObjectName;
        _parent = new GameObject(poolObjectName);
        _prototype = prototype;
    }

    public GameObject Prototype {
        get { return _prototype; }
    }

    static void Activate(GameObject g, bool active) {
        if (g == null)
            throw new ArgumentNullException();
        g.SetActive(active);
    }

    /// <summary>
    /// Entries destroyed while pooled compare equal to null under Unity's object equality, so they
    /// are discarded until a live one is found.
    /// </summary>
    GameObject getFreeObject() {
        while (_freeObjects.Count != 0) {
            var go = _freeObjects.Pop();
            if (go != null) {
                Activate(go, true);
                return go;
            }
        }
        return null;
    }
    GameObject instantiateObject() {
        var newObject = MonoBehaviour.Instantiate(_prototype) as GameObject;
        newObject.transform.parent = _parent.transform;
        return newObject;
    }

    public void Init(int initialCapacity) {
        for (var i = 0; i < initialCapacity; i++) {
            Free(instantiateObject());
        }
    }

    /// <summary>
    /// Recreates the parent if it was destroyed, for example by a scene load, so new instances
    /// still get a container.
    /// </summary>
    void checkPoolObject() {
        if (_parent == null) {
            _parent = new GameObject(_poolObjectName);
        }
    }

    public GameObject Allocate() {
        checkPoolObject();
        return getFreeObject() ?? instantiateObject();
    }

    /// <summary>
    /// A null object is ignored. Freeing the same object twice pushes it twice, so two Allocate
    /// calls can return it.
    /// </summary>
    public void Free(GameObject obj) {
        if (obj == null)
            return;
        _freeObjects.Push(obj);
        Activate(obj, false);
    }
}
