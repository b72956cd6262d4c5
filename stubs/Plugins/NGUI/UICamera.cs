// Stand-in for NGUI's UICamera (Tasharen): the current touch (its movement since the last frame); no touch moves here.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 delta;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();
}
