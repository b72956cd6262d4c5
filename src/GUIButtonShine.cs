/*
 * Slides ShineSprite sideways along Curve over time, scaled by Amount, keeping its Start y and a z
 * of zero.
 */
using UnityEngine;

public class GUIButtonShine : MonoBehaviour {
	
	public AnimationCurve Curve;
	public float Speed;
	public float Amount;

	public UISprite ShineSprite;

	private float InitY;

	void Start () {
		InitY = ShineSprite.transform.localPosition.y;
	}
	
	// Update is called once per frame
	void Update () {
		ShineSprite.transform.localPosition = new Vector3(Amount * Curve.Evaluate(Time.time * Speed), InitY, 0);
	}
}
