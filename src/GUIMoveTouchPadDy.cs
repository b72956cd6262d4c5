/*
 * A floating movement joystick. On press, it recentres under the started touch nearest the old
 * centre. Update maps that finger's offset through Distribution into NewAxisX and NewAxisY. AxisX
 * and AxisY ease toward these targets only in Strike and PrepareStrike and stay zero otherwise. On
 * release, the axes are zeroed and the background fades out.
 */
using UnityEngine;

public class GUIMoveTouchPadDy : MonoBehaviour {
	public Camera GUICamera;

	public Transform JoyStick;
	public UIWidget Background;
	public Transform WalkLimit;
	public UISprite SprintSprite;

	public AnimationCurve Distribution;

	internal float AxisX = 0, AxisY = 0;
	internal bool SprintHold = false;

	internal float NewAxisX = 0, NewAxisY = 0;
	internal bool IsTouched = false;

	private float SprintHudAlpha = 0;

	private Vector2 _CenterTouchPos;
	private Vector2 CenterTouchPos
	{
		get
		{
			return _CenterTouchPos;
		}
		set
		{
			// Setting the centre also moves the background and knob there, placed in world space
			// at depth 2 from the GUI camera.
			_CenterTouchPos = value;
			Transform jTrans = JoyStick.transform;
			Vector3 wPos = GUICamera.ScreenToWorldPoint(new Vector3(_CenterTouchPos.x, _CenterTouchPos.y, 2));
			Background.transform.position = wPos;
			jTrans.position = wPos;
		}
	}
	private Vector2 AxisDelta = Vector2.zero;
	private int FingerID = -1;
	private float PxRadiusWalk = 1;
	private float Sensitivity;

	private BoxCollider BoxColliderComponent;

	void Start()
	{
		BoxColliderComponent = GetComponent<BoxCollider>();
		// Unity calls OnEnable before Start, so CenterTouchPos is already this object's position;
		// the walk radius is the pixel x offset to WalkLimit.
		PxRadiusWalk = ((Vector2)GUICamera.WorldToScreenPoint(WalkLimit.position) - CenterTouchPos).x;
		Sensitivity = 1f / PxRadiusWalk;
	}
	void OnEnable()
	{
		AxisX = AxisY = 0;
		NewAxisX = NewAxisY = 0;
		AxisDelta = Vector2.zero;
		IsTouched = false;
		FingerID = -1;
        CenterTouchPos = GUICamera.WorldToScreenPoint(transform.position);
        Background.alpha = 0;
	}
	void Update()
	{
		if (IsTouched)
		{
            Background.alpha = 1;
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == FingerID)
                {
                    AxisDelta = touch.position - CenterTouchPos;
                    Vector2 position = touch.position;
                    float sqrMagnitude = (position - CenterTouchPos).sqrMagnitude;
                    if (sqrMagnitude > PxRadiusWalk * PxRadiusWalk)
                    {
                        // Only the knob is held to the walk ring; AxisDelta was taken before this,
                        // so a finger beyond the ring feeds Distribution inputs past one.
                        position = (position - CenterTouchPos).normalized * PxRadiusWalk + CenterTouchPos;
                    }
                    // Divides by the walk radius: with 100 px, a 50 px offset gives 0.5.
                    AxisDelta *= Sensitivity;
                    NewAxisX = Distribution.Evaluate(AxisDelta.x);
                    NewAxisY = Distribution.Evaluate(AxisDelta.y);
                    JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(position.x, position.y, 2));
                    break;
                }
            }
		}
        else
        {
            // Fades at two per second, going from full to hidden in half a second.
            Background.alpha = Mathf.Max(Background.alpha - 2f * Time.deltaTime, 0);
        }
		if (Manager.GameMode == Manager.GameMODE.Strike || Manager.GameMode == Manager.GameMODE.PrepareStrike)
		{
			// Mathf.Lerp clamps its factor, so at 20 fps or less the axes jump straight to the
			// target; at 60 fps they close about a third of the gap per frame.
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
		IsTouched = pressed;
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
                    if (IsTouched)
                        CenterTouchPos = touch.position;
                }
            }
        }
		if (!IsTouched)
		{
			AxisX = AxisY = 0;
            NewAxisX = NewAxisY = 0;
			JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(CenterTouchPos.x, CenterTouchPos.y, 2));
		}
	}
}
