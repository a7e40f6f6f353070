/*
 * Lists assets held by a prefab loaded from Resources and looks them up by name or by component.
 * GetAssets loads that prefab once, reads the assets array from its ABManagerInline component and
 * caches it in a static field that the two lookup methods share. When the prefab or the component
 * is missing it logs an error, returns null and tries again on the next call.
 */
using System;

using UnityEngine;

using Object = UnityEngine.Object;


/// <summary>
/// АссетБандл, который записывается в apk/ios. Способствует тому, что стриминг ассетов работает в WebGL. Ссылки на ассеты должны быть статическими - только с определенным списком полей UnityEngine.Object
/// </summary>
public class ABManagerInline : MonoBehaviour
{
    const string ResourceName = "ABManagerInline";
    public Object[] assets;

    /// <summary>
    /// Set only after a successful load, so null means either not yet loaded or not found.
    /// </summary>
    static Object[] mAssets;

    public static void ForEachComponentsInLoadedAssets<T>(Action<GameObject, T> onComponent) where T : Component
    {
        foreach (var asset in GetAssets() ?? new Object[0])
        {
            GameObject go = asset as GameObject;
            if (go == null) continue;
            T com = go.GetComponent<T>();
            if (com != null)
                onComponent.Fire(go, com);
        }
    }

    public static Object GetAsset(string name)
    {
        foreach (var asset in GetAssets() ?? new Object[0])
        {
            if (asset == null) continue;
            // The name match is exact and case-sensitive; with duplicate names the earliest entry
            // in the array wins.
            if (asset.name == name)
                return asset;
        }
        return null;
    }

    public static Object[] GetAssets()
    {
        if (mAssets != null)
            return mAssets;
        GameObject go = (GameObject)Resources.Load(ResourceName);
        if (go == null)
        {
            ALNOMEX.Log.Error("Resource not found: {0}", ResourceName);
            return null;
        }

        ABManagerInline com = go.GetComponent<ABManagerInline>();
        if (com == null)
        {
            ALNOMEX.Log.Error("Resource {0} not contains component ABManagerInline", ResourceName);
            return null;
        }
        mAssets = com.assets;
        return mAssets;
    }

}
