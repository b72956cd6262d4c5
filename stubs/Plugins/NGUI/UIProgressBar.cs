// Stand-in for NGUI's UIProgressBar (Tasharen): keeps its value (0..1) and its foreground widget; nothing is drawn.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] UIWidget mForegroundWidget;

    [SerializeField] float mValue = 1f;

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
        set { mValue = Mathf.Clamp01(value); }
    }
}
