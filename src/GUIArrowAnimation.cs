/*
 * Bobs the sprite by adding the same AnimationCrv value to the top and bottom anchor offsets
 * captured in Start, so it moves without changing height.
 */
using UnityEngine;

public class GUIArrowAnimation : MonoBehaviour {
	public AnimationCurve AnimationCrv;

	public float SpeedMultiplier = 1;
	public float MagnitudeMultiplier = 1;

	private UISprite MySprite;
	private int InitTop;
	private int InitBottom;

	// Use this for initialization
	void Start () {
		MySprite = GetComponent<UISprite>();
		InitTop = MySprite.topAnchor.absolute;
		InitBottom = MySprite.bottomAnchor.absolute;
	}
	
	// Update is called once per frame
	void Update () {
		// The sum is truncated to whole pixels, so magnitudes below one barely move the sprite.
		MySprite.topAnchor.absolute = (int)(InitTop + MagnitudeMultiplier * AnimationCrv.Evaluate(Time.time * SpeedMultiplier)); 
		MySprite.bottomAnchor.absolute = (int)(InitBottom + MagnitudeMultiplier * AnimationCrv.Evaluate(Time.time * SpeedMultiplier));
	}
}
