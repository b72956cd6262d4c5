// Stand-in for NGUI's UIRect (Tasharen): keeps alpha and the four anchors; nothing is laid out or drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [System.Serializable]
    public class AnchorPoint
    {
        public float relative;
        public int absolute;

        public AnchorPoint() { }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }

    // NGUI moves the rectangle to its anchors here; with nothing on screen there is nothing to move.
    public void UpdateAnchors()
    {
    }
}
