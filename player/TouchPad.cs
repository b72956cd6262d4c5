using System.Collections.Generic;
using UnityEngine;

// The touch pad and the screen of the player: taps, typing and reading the active widgets' labels.
public static class TouchPad
{
    // Clicks the active object of that name: its UIButton's onClick, else its OnClick; false when there is none.
    public static bool Tap(string name)
    {
        GameObject go = Find(name);
        if (go == null)
            return false;
        UIButton button = go.GetComponent<UIButton>();
        if (button != null)
            button.OnClick();
        else
            go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    // Sets the value of the UIInput on the active object of that name; false when there is none.
    public static bool Type(string name, string text)
    {
        GameObject go = Find(name);
        UIInput input = go != null ? go.GetComponent<UIInput>() : null;
        if (input == null)
            return false;
        input.value = text;
        return true;
    }

    // The text of every active label, in hierarchy order, as "object name: text".
    public static List<string> Screen()
    {
        List<string> lines = new List<string>();
        foreach (GameObject go in ActiveObjects())
        {
            UILabel label = go.GetComponent<UILabel>();
            if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
                lines.Add(go.name + ": " + label.text);
        }
        return lines;
    }

    static GameObject Find(string name)
    {
        foreach (GameObject go in ActiveObjects())
        {
            if (go.name == name)
                return go;
        }
        return null;
    }

    // active objects, roots in creation order, each followed by its children depth-first
    static List<GameObject> ActiveObjects()
    {
        List<GameObject> list = new List<GameObject>();
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
                Walk(t, list);
        }
        return list;
    }

    static void Walk(Transform t, List<GameObject> list)
    {
        if (!t.gameObject.activeInHierarchy)
            return;
        list.Add(t.gameObject);
        for (int i = 0; i < t.childCount; i++)
            Walk(t.GetChild(i), list);
    }
}
