/*
 * Animates a crosshair whose targets other code writes into the internal fields. Each frame it
 * eases the main, hit and kill alphas and the spread of four reticle arms toward those targets.
 * Hit and kill alphas always decay toward zero, so callers raise them to flash those widgets.
 */
using UnityEngine;

public class GUICrossHair : MonoBehaviour
{
    public Transform[] FixedReticles;
    public Transform[] HitReticles;
    public UISprite sprCenterReticle;
    public UIWidget MainCrosshair;
    public UIWidget HitCrosshair;
    public UIWidget KillCrosshair;
    public float MaxReticleDist = 40;
    internal float ReticleDistance;
    internal float HitCrossHairAlpha;
    internal float KillCrossHairAlpha;
    internal float DesMainCrossHairAlpha = 1;
    internal float DesReticleDist;
    internal float MainCrossHairAlpha = 1;
    private UISprite[] sprFixedReticles;

    void Start()
    {
        // One array holds fixed reticles first and hit reticles after them, so MyColor can tint
        // every arm in a single loop.
        sprFixedReticles = new UISprite[FixedReticles.Length + HitReticles.Length];
        for (int i = 0; i < FixedReticles.Length; i++)
            sprFixedReticles[i] = FixedReticles[i].GetComponent<UISprite>();

        for (int i = 0; i < HitReticles.Length; i++)
            sprFixedReticles[FixedReticles.Length + i] = HitReticles[i].GetComponent<UISprite>();
    }

    public Color MyColor
    {
        set
        {
            foreach (UISprite sprFixedReticle in sprFixedReticles)
                sprFixedReticle.color = value;

            sprCenterReticle.color = value;
        }
    }

    void Update()
    {
        // While no target spread is set, the first arm's scene x position becomes the target, and
        // animation is skipped for that frame.
        if (DesReticleDist < 0.001f)
        {
            DesReticleDist = FixedReticles[0].transform.localPosition.x;
            return;
        }

        // This is exponential easing: each frame closes rate × deltaTime of the gap, so at 60 fps
        // with rate 7.5 it closes 12.5% per frame.
        MainCrossHairAlpha += 7.5f * Time.deltaTime * (DesMainCrossHairAlpha - MainCrossHairAlpha);
        HitCrossHairAlpha += 7.5f * Time.deltaTime * (0 - HitCrossHairAlpha);
        KillCrossHairAlpha += 5 * Time.deltaTime * (0 - KillCrossHairAlpha);
        ReticleDistance += 3 * Time.deltaTime * (DesReticleDist - ReticleDistance);
        ReticleDistance = Mathf.Clamp(ReticleDistance, 0, MaxReticleDist);

        // FixedReticles needs at least four entries, placed right, left, up and down at the
        // clamped spread.
        FixedReticles[0].transform.localPosition = new Vector3(ReticleDistance, 0, 0);
        FixedReticles[1].transform.localPosition = new Vector3(-ReticleDistance, 0, 0);
        FixedReticles[2].transform.localPosition = new Vector3(0, ReticleDistance, 0);
        FixedReticles[3].transform.localPosition = new Vector3(0, -ReticleDistance, 0);

        MainCrosshair.alpha = MainCrossHairAlpha;
        HitCrosshair.alpha = HitCrossHairAlpha;
        KillCrosshair.alpha = KillCrossHairAlpha;
    }
}
