// Stand-in for NGUI's NGUITools (Tasharen): UI sound volume, adding components and children, activating objects.
using UnityEngine;

public static class NGUITools
{
    // the volume NGUI's UI sounds would play at
    public static float soundVolume = 1f;

    public static T AddMissingComponent<T>(GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
            comp = go.AddComponent<T>();
        return comp;
    }

    // A copy of the prefab as a child of parent, at the parent's origin.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        // A null parent throws here, where NGUI instead leaves the copy at the scene root.
        GameObject go = Object.Instantiate(prefab, parent.transform) as GameObject;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    public static void SetActive(GameObject go, bool state)
    {
        go.SetActive(state);
    }
}
