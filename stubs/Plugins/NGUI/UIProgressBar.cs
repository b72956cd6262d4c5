// Stand-in for NGUI's UIProgressBar (Tasharen): keeps its value (0..1) and its foreground widget, and runs onChange when the value changes; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] UIWidget mForegroundWidget;

    [SerializeField] float mValue = 1f;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    // the bar's filled part (a child sprite, as every bar has one)
    public UIWidget foregroundWidget
    {
        get
        {
            if (mForegroundWidget == null)
            {
                GameObject foreground = new GameObject("Foreground");
                foreground.transform.SetParent(transform);
                mForegroundWidget = foreground.AddComponent<UISprite>();
            }
            return mForegroundWidget;
        }
        set { mForegroundWidget = value; }
    }

    public float value
    {
        get { return mValue; }
        set
        {
            float next = Mathf.Clamp01(value);
            if (next == mValue)
                return;
            mValue = next;
            EventDelegate.Execute(onChange);
        }
    }
}
