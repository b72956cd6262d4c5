using UnityEngine;

public class GUITutStepSimple : GUITutStep
{
	public UILabel TapToContinue;
	public AnimationCurve curvTaptoContinue;
	public float SpeedMltplyr;
	public float AmountMltplyr;
	// Use this for initialization
	void Start ()
	{
		base.Start ();
		
	}

	// Update is called once per frame
	void Update ()
	{
		base.Update ();
		// Uses real time so the hint keeps pulsing when StopTime freezes the game.
		TapToContinue.alpha = curvTaptoContinue.Evaluate (RealTime.time * SpeedMltplyr) * AmountMltplyr;
	}
}
