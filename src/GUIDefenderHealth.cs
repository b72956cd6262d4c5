/*
 * Positions a defender's health and name tag on screen through its widget anchors, and each frame
 * orients it along the line from the player's head.
 */
using UnityEngine;

public class GUIDefenderHealth : MonoBehaviour
{
    public UISprite icnRank;
    public UILabel lblName;
    public UIProgressBar prgHealth;
    public UIProgressBar prgHealthGlow;
    internal UIWidget Me;
    private float LastShowTime;
    private float LastHitTime;

    /// <summary>
    /// Init must run before Position is set, because the setter uses Me.
    /// </summary>
    public void Init()
    {
        Me = GetComponent<UIWidget>();
    }

    public Vector3 Position
    {
        set
        {
            // Pixels become anchor fractions; for example, x 960 on a 1920-wide screen sets both
            // horizontal anchors to 0.5.
            Me.leftAnchor.relative = Me.rightAnchor.relative = value.x / Screen.width;
            Me.bottomAnchor.relative = Me.topAnchor.relative = value.y / Screen.height;
        }
    }

    public void SetHealth(float healthFrac)
    {
        prgHealth.value = healthFrac;
        prgHealthGlow.value = healthFrac;
    }

    void Update()
    {
        transform.rotation = Quaternion.LookRotation(-PlayerAssets.Me.FPSPlayerComponent.Head.position + transform.position, Vector3.up);
    }
}
