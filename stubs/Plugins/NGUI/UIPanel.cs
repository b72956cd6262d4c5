// Stand-in for NGUI's UIPanel (Tasharen): keeps the alpha (0..1) that fades its widgets; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}
