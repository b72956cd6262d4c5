/*
 * Shows a damage indicator. Hit stores the source position and restarts ShowCurve. Update points
 * an arrow toward that source, fades the blood texture, and deactivates the object once the curve
 * drops to 0.01 or below.
 */
using UnityEngine;

public class GUIHitEffect : MonoBehaviour
{
    public AnimationCurve ShowCurve;
    public float SpeedMltplyr;
    private UITexture texBlood;
    private UISprite sprHit;
    private Vector3 HitSourcePos;
    private float BeginTime;

    void Awake()
    {
        texBlood = GetComponent<UITexture>();
        sprHit = transform.FindChild("Hit").GetComponent<UISprite>();
    }

    public void Hit(Vector3 hitSourcePos)
    {
        HitSourcePos = hitSourcePos;
        BeginTime = Time.time;
    }

    void Update()
    {
        Vector3 HitScreenPos = PlayerAssets.Me.FPSCamera.WorldToScreenPoint(HitSourcePos);

        float angle = -90;
        // A point behind the camera projects mirrored, so the arrow is turned a further 180
        // degrees.
        if (HitScreenPos.z < 0)
            angle += 180;

        // 57.297 converts the Atan2 result from radians to degrees.
        sprHit.transform.localEulerAngles = new Vector3(0, 0, angle + 57.297f * Mathf.Atan2(HitScreenPos.y - Screen.height / 2f, HitScreenPos.x - Screen.width / 2f));

        if (HitScreenPos.z > 0)
        {
            // Arrow alpha grows with squared distance from the screen centre and reaches 1 at 2%
            // of width squared; behind the camera the alpha is left as it was.
            float dSqr = (new Vector3(Screen.width / 2f, Screen.height / 2f, HitScreenPos.z) - HitScreenPos).sqrMagnitude;
            sprHit.alpha = Mathf.Clamp01(dSqr / (Screen.width * Screen.width * 0.02f));
        }

        float val = ShowCurve.Evaluate((Time.time - BeginTime) * SpeedMltplyr);
        texBlood.alpha = val;

        if (val <= 0.01f)
        {
            gameObject.SetActive(false);
        }
    }
}
