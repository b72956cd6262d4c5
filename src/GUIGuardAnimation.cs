/*
 * Rocks the optional Guard sprite with Curve, using its value as degrees. Two splash sprites fade
 * on the same curve two seconds apart while turning one degree per second in opposite directions.
 */
using UnityEngine;

public class GUIGuardAnimation : MonoBehaviour {
	public AnimationCurve Curve;
	public UISprite Guard;
	public UISprite Splash1;
	public UISprite Splash2;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (Guard != null)
			Guard.transform.localEulerAngles = new Vector3(0, 0, Curve.Evaluate(Time.time));

		Splash1.alpha = Curve.Evaluate(Time.time);
		Splash1.transform.Rotate(0, 0, Time.deltaTime, Space.Self);

		Splash2.alpha = Curve.Evaluate(Time.time + 2);
		Splash2.transform.Rotate(0, 0, -Time.deltaTime, Space.Self);
	}
}
