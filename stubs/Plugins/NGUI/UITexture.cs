// Stand-in for NGUI's UITexture (Tasharen): keeps its texture and uv rectangle; nothing is drawn.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
