/*
 * Holds inspector settings for lightmap size, a GUI style, a helper layer and a coordinate field,
 * with no methods.
 */
using UnityEngine;

public class LightmapCoord : MonoBehaviour
{
    public GUIStyle style;
    public int LightMapWidth;
    public int LightMapHeight;
    public LayerMask HelperLayer;
    private Vector2 Coordinate = Vector2.zero;
}
