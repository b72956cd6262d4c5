/*
 * Turns a finger dragged on the look pad into AxisX and AxisY each frame, and sets FireHold for
 * manual firing. OnPress picks the started touch closest to the shoot button as the tracked
 * finger. Update scales that finger's movement since the last frame and maps it through curve. The
 * axes are zero when untouched or outside Strike and PrepareStrike.
 */
using UnityEngine;

public class GUILookTouchPad : MonoBehaviour {
	public Camera GUICamera;

	public UISprite sprShootBack;
	public Transform tranShootLimit;

	internal float AxisX = 0, AxisY = 0;
	internal bool IsTouched = false;
	internal bool FireHold = false;

	public float Sensitivity = 2f;
	public float Smoothing = 0.1f;
	internal float SettingSensitivity = 1f;
    private Vector2 AxisDelta = Vector2.zero;
    private Vector2 PrevTouchPos = Vector2.zero;
    private int FingerID = -1;

	private Vector2 CenterTouchPos;
	private float ShootRadiusPx;

	private BoxCollider BoxColliderComponent;

	public UILabel DebugLable;
    public UIInput DebugInput;

    void Start()
    {
        BoxColliderComponent = GetComponent<BoxCollider>();
        // Scales to a 960 px reference width: at 1920 px wide, a Sensitivity of 2 becomes 1.
        Sensitivity *= (960f / Screen.width);
    }
	void OnEnable()
	{
		CenterTouchPos = GUICamera.WorldToScreenPoint(transform.position);
		ShootRadiusPx = ((Vector2)GUICamera.WorldToScreenPoint(tranShootLimit.position) - CenterTouchPos).x;
		FireHold = false;
		AxisX = 0;
		AxisY = 0;
		AxisDelta = Vector2.zero;
		IsTouched = false;
        FingerID = -1;
	}
    public UIInput lblSensitivity;
    public UIInput lblSmoothing;
    public AnimationCurve curve;
	void Update()
	{
		if (IsTouched)
		{
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == FingerID)
                {
                    AxisDelta = touch.position - PrevTouchPos;
                    // With SettingSensitivity 1, Sensitivity 1 and Smoothing 0.1, a 30 px move
                    // gives 3 before the curve. Mathf.Lerp clamps its factor to one, so with
                    // Smoothing below one the axis takes the new value outright.
                    AxisDelta = Vector2.Scale(AxisDelta, new Vector2(SettingSensitivity * Sensitivity * Smoothing, SettingSensitivity * Sensitivity * Smoothing));
                    AxisX = Mathf.Lerp(AxisX, SensitivityFunction(AxisDelta.x), 1f / Smoothing);
                    AxisY = Mathf.Lerp(AxisY, SensitivityFunction(AxisDelta.y), 1f / Smoothing);
                    PrevTouchPos = touch.position;
                    break;
                }
            }
		}
		else
		{
			AxisX = 0;
			AxisY = 0;
		}
        if (Manager.GameMode != Manager.GameMODE.Strike && Manager.GameMode != Manager.GameMODE.PrepareStrike)
        {
            AxisX = 0;
            AxisY = 0;
        }
    }

	void OnPress (bool pressed) {
		CenterTouchPos = GUICamera.WorldToScreenPoint(sprShootBack.transform.position);
		ShootRadiusPx = ((Vector2)GUICamera.WorldToScreenPoint(tranShootLimit.position) - CenterTouchPos).x;
        // The large start value lets the first began touch win; later touches replace it only when
        // closer to the centre.
        float MinSqrRadius = 1e9f;
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase.Equals(TouchPhase.Began))
            {
                float SqrRadius = (touch.position - CenterTouchPos).sqrMagnitude;
                if (SqrRadius < MinSqrRadius)
                {
                    MinSqrRadius = SqrRadius;
                    FingerID = touch.fingerId;
                    PrevTouchPos = touch.position;

                    if (!Manager.AutoTrigger)
                    {
                        // Fire is held only when the chosen touch starts inside the shoot radius,
                        // which is an x offset in screen pixels.
                        if ((touch.position - CenterTouchPos).sqrMagnitude < ShootRadiusPx * ShootRadiusPx)
                            FireHold = true;
                    }
                }
            }
        }
        IsTouched = pressed;
        if (!Manager.AutoTrigger && !pressed)
            FireHold = false;
	}

	private float SensitivityFunction(float Axis)
	{
		// Mirrors the curve for negative input, so -3 gives -curve(3).
		return Mathf.Sign(Axis) * curve.Evaluate(Mathf.Abs(Axis));
	}
}
