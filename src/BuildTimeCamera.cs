/*
 * Moves the camera between two menu views, chosen by GUIControl's current section. In Home it
 * slowly orbits a promo target by placing PromoTransform on a circle around it and easing toward
 * that viewpoint. In EditLayout it pans EditLayTransform from the input delta, limited by four
 * screen-edge bounds, and eases onto that transform. Both blends read a curve of the time since
 * ChangeState, so calling ChangeState restarts the transition.
 */
using UnityEngine;

public class BuildTimeCamera : MonoBehaviour 
{
    [Header("Promo Variables --------------------")]
    public float PromoFOV           = 50f;
    public float PromoMinHeight     = 10f;
    public float PromoMaxHeight     = 20f;

    public AnimationCurve Curve1;
    public Transform PromoTarget;
    public Transform PromoTransform;
    public float PromoAngle;
    public float PromoHeight;
    private float PromoCamInitDist;
    private float PromoCamDist;
    private float PromoCamOffset;

    [Header("EditLayout Variables ----------------")]
    public float EditLayFOV         = 50f;
    public Vector2 EditLaySensitivity = new Vector2(1f, 1f);
    public Transform EditLayTransform;

    public AnimationCurve Curve2;
    internal Vector2 EditLayDelta;

    public Transform LeftBound;
    public Transform RightBound;
    public Transform TopBound;
    public Transform BottomBound;



    private Camera Me;

    private float _Timer;

    void Start()
    {
        // The orbit radius comes from the authored distance between PromoTransform and the target
        // at start.
        PromoCamDist = PromoCamInitDist = (PromoTransform.position - PromoTarget.position).magnitude;

        Me = GetComponent<Camera>();
    }
    public void ChangeState()
    {
        // Resets the time origin that both blend curves evaluate from.
        _Timer = Time.time;
    }
    void Update()
    {
        if (GUIControl.CurrentSection == null) return;

        PromoHeight = Mathf.Min(Mathf.Max(PromoMinHeight, PromoHeight), PromoMaxHeight);
        switch (GUIControl.CurrentSection.Section)
        {
            case GUIControl.SECTION.Home:
                Me.fieldOfView = Mathf.Lerp(Me.fieldOfView, PromoFOV, Time.deltaTime * 1f);
                // The angle advances 0.002 radians per second, so a full orbit takes about 3140
                // seconds.
                PromoAngle += Time.deltaTime * 0.002f;
                PromoTransform.position = PromoTarget.position + 
                    new Vector3(
                    PromoCamInitDist * Mathf.Sin(PromoAngle), 
                    PromoHeight, 
                    PromoCamInitDist * Mathf.Cos(PromoAngle)); 

                Vector3 dir2 = (PromoTransform.position - PromoTarget.position).normalized;
                // The curve value is the lerp fraction. Once it reaches 1, the camera sits exactly
                // on the orbit pose and tracks it.
                transform.position = Vector3.Lerp(transform.position, PromoTarget.position + dir2 * PromoCamDist, Curve1.Evaluate(Time.time - _Timer));
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(PromoTarget.position - PromoTransform.position), Curve1.Evaluate(Time.time - _Timer));

                break;
            case GUIControl.SECTION.EditLayout:
                Me.fieldOfView = Mathf.Lerp(Me.fieldOfView, EditLayFOV, Time.deltaTime * 10f);
                
                Vector3 posLeft = Me.WorldToScreenPoint( LeftBound.transform.position );
                Vector3 posRight = Me.WorldToScreenPoint( RightBound.transform.position );
                Vector3 posTop = Me.WorldToScreenPoint( TopBound.transform.position );
                Vector3 posBottom = Me.WorldToScreenPoint( BottomBound.transform.position );

                // A positive x delta pans left. It is cancelled when the left bound is in front of
                // the camera (z > 0) and already right of the screen's left edge, which stops the
                // view scrolling past the layout. The other three checks do the same for their own
                // edges.
                if (EditLayDelta.x > 0f && posLeft.z > 0f && posLeft.x > 0f)
                    EditLayDelta.x = 0f;
                else if (EditLayDelta.x < 0f && posRight.z > 0f && posRight.x < Screen.width)
                    EditLayDelta.x = 0f;

                if (EditLayDelta.y > 0f && posBottom.z > 0f && posBottom.y > 0f)
                    EditLayDelta.y = 0f;
                else if (EditLayDelta.y < 0f && posTop.z > 0f && posTop.y < Screen.height)
                    EditLayDelta.y = 0f;

                EditLayTransform.Translate(
                    new Vector3(-EditLayDelta.x * EditLaySensitivity.x, -EditLayDelta.y * EditLaySensitivity.y, 0f), 
                    Space.Self);


                // The delta is consumed every frame, so the input side must set it again on each
                // frame it wants to pan.
                EditLayDelta = Vector2.zero;


                transform.position = Vector3.Lerp(transform.position, EditLayTransform.position, Curve2.Evaluate(Time.time - _Timer));
                transform.rotation = Quaternion.Lerp(transform.rotation, EditLayTransform.rotation, Curve2.Evaluate(Time.time - _Timer));
                break;
        }
    }
}
