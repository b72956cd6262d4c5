// Stand-in for NGUI's UIScrollView (Tasharen): has a horizontal scroll bar; nothing is laid out, so bounds need no work.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    [SerializeField] UIProgressBar mHorizontalScrollBar;

    public UIProgressBar horizontalScrollBar
    {
        get
        {
            if (mHorizontalScrollBar == null)
            {
                GameObject bar = new GameObject("Horizontal Scroll Bar");
                bar.transform.SetParent(transform);
                mHorizontalScrollBar = bar.AddComponent<UIScrollBar>();
            }
            return mHorizontalScrollBar;
        }
        set { mHorizontalScrollBar = value; }
    }

    public void InvalidateBounds()
    {
    }

    // back to the start of the content
    public void ResetPosition()
    {
        if (mHorizontalScrollBar != null)
            mHorizontalScrollBar.value = 0f;
    }
}
