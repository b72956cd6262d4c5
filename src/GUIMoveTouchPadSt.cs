/*
 * A fixed movement joystick centred where the pad sits at Start. Its walk, sprint and dead-zone
 * radii are pixel x offsets to three marker transforms. While touched, Update maps the tracked
 * finger's offset through Distribution into NewAxisX and NewAxisY. AxisX and AxisY ease toward
 * these only in Strike and PrepareStrike and stay zero otherwise.
 */
using UnityEngine;

public class GUIMoveTouchPadSt : MonoBehaviour {
	public Camera GUICamera;
    public UILabel DebugLable;

    public Transform JoyStick;
	public Transform WalkLimit;
	public Transform SprintLimit;
	public Transform DeadZone;
	public UISprite SprintSprite;

	public AnimationCurve Distribution;

	internal float AxisX = 0, AxisY = 0;
	internal bool SprintHold = false;

	internal float NewAxisX = 0, NewAxisY = 0;
	internal bool IsTouched = false;

	private float SprintHudAlpha = 0;

	private Vector2 AxisDelta = Vector2.zero;
	private Vector2 CenterTouchPos = Vector2.zero;
	private int FingerID = -1;
	private float PxRadiusWalk = 1;
	private float PxRadiusSprint = 1;
	private float PxRadiusDeadZone = 1;
	private float Sensitivity;

	private BoxCollider BoxColliderComponent;

	void Start()
	{
		BoxColliderComponent = GetComponent<BoxCollider>();
		CenterTouchPos = GUICamera.WorldToScreenPoint(transform.position);
		PxRadiusWalk = ((Vector2)GUICamera.WorldToScreenPoint(WalkLimit.position) - CenterTouchPos).x;
		PxRadiusSprint = ((Vector2)GUICamera.WorldToScreenPoint(SprintLimit.position) - CenterTouchPos).x;
		PxRadiusDeadZone = ((Vector2)GUICamera.WorldToScreenPoint(DeadZone.position) - CenterTouchPos).x;
		Sensitivity = 1f / PxRadiusWalk;
		JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(CenterTouchPos.x, CenterTouchPos.y, 2));
	}
	void OnEnable()
	{
		AxisX = 0;
		AxisY = 0;
		NewAxisX = 0;
		NewAxisY = 0;
		AxisDelta = Vector2.zero;
		IsTouched = false;
		FingerID = -1;
		// On the first enable, Start has not run yet, so CenterTouchPos is still zero; Start then
		// moves the knob to the real centre.
		JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(CenterTouchPos.x, CenterTouchPos.y, 2));
	}
	void Update()
	{
		if (IsTouched)
		{
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == FingerID)
                {
                    AxisDelta = touch.position - CenterTouchPos;
                    Vector2 position = touch.position;
                    float sqrMagnitude = (position - CenterTouchPos).sqrMagnitude;
                    // Inside the dead zone, the knob rests at the centre and the target axes are
                    // zero.
                    if (sqrMagnitude < PxRadiusDeadZone * PxRadiusDeadZone)
                    {
                        position = CenterTouchPos;
                        NewAxisX = 0;
                        NewAxisY = 0;
                    }
                    else
                    {
                        // The knob stops at the sprint ring, but the axis still uses the full
                        // offset.
                        if (sqrMagnitude > PxRadiusSprint * PxRadiusSprint)
                        {
                            position = (position - CenterTouchPos).normalized * PxRadiusSprint + CenterTouchPos;
                        }
                        // Scaled by the walk radius, so the walk ring gives 1; with a 100 px walk
                        // radius and a 150 px sprint radius, the sprint ring gives 1.5.
                        AxisDelta *= Sensitivity;
                        NewAxisX = Distribution.Evaluate(AxisDelta.x);
                        NewAxisY = Distribution.Evaluate(AxisDelta.y);
                    }
                    JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(position.x, position.y, 2));
                    break;
                }
            }
		}
		if (Manager.GameMode == Manager.GameMODE.Strike || Manager.GameMode == Manager.GameMODE.PrepareStrike)
		{
			// Mathf.Lerp clamps its factor, so at 20 fps or less the axes reach the target at
			// once.
			AxisX = Mathf.Lerp(AxisX, NewAxisX, 20 * Time.deltaTime);
			AxisY = Mathf.Lerp(AxisY, NewAxisY, 20 * Time.deltaTime);
		}
		else
		{
			AxisX = 0;
			AxisY = 0;
		}
    }

	void OnPress (bool pressed) {
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase.Equals(TouchPhase.Began))
            {
                // Takes the last began touch in the list, with no distance check.
                FingerID = touch.fingerId;
            }
        }
		IsTouched = pressed;
		// On release only the targets are zeroed, so AxisX and AxisY ease back to zero through
		// Update.
		if (!IsTouched)
		{
			NewAxisX = 0;
			NewAxisY = 0;
			JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(CenterTouchPos.x, CenterTouchPos.y, 2));
		}
	}
}
