// Stand-in for NGUI's UIInput (Tasharen): keeps the typed value, shows it on its label and runs onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    // the label that shows the text
    public UILabel label;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mValue = "";

    // Typing sets this.
    public string value
    {
        get { return mValue; }
        set
        {
            if (value == null)
                value = "";
            if (mValue == value)
                return;
            mValue = value;
            if (label != null)
                label.text = value;
            EventDelegate.Execute(onChange);
        }
    }
}
