// Stand-in for NGUI's UIBasicSprite (Tasharen): keeps the fill amount (0..1); nothing is drawn.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    [SerializeField] float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}
