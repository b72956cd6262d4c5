// Stand-in for NGUI's UIButton (Tasharen): keeps isEnabled and its onClick list; a click (OnClick) runs the list when enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] bool mIsEnabled = true;

    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set { mIsEnabled = value; }
    }

    // NGUI's UICamera sends OnClick to the object under the finger; the player calls it (or SendMessage("OnClick")) to tap.
    public void OnClick()
    {
        if (isEnabled)
            EventDelegate.Execute(onClick);
    }
}
