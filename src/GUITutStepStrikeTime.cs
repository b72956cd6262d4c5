/*
 * Tutorial step that points an arrow at a terrorist, a bomb or a safe and advances the tutorial
 * once that target is dealt with. Each frame it picks the transform and the completion flag for
 * the chosen TARGET. When the flag is set, it asks the tutorial for the next step with a long
 * delay. It then moves the arrow over the target's screen position.
 */
using UnityEngine;

public class GUITutStepStrikeTime : GUITutStep
{
	public enum TARGET
	{
		Terrorist,
		Bomb,
		Safe
	};
	public TARGET Target;
	public GUITutorialArrow Arrow;

	// Use this for initialization
	void Start ()
	{
		base.Start ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		base.Update ();
		bool HasFinished = false;
		Transform HasToPoint = null;
		switch (Target) {
		case TARGET.Terrorist:
			HasToPoint = Manager.DefendTowers [0].TerroristBot.Head;
			if (Manager.DefendTowers [0].TerroristBot.IsDead)
				HasFinished = true;
			break;
		case TARGET.Bomb:
			HasToPoint = Manager.SpecialTowers [0].transform;
			if (GUIControl.Me.StrikeHUD.BombDiffused)
				HasFinished = true;
			break;
		case TARGET.Safe:
			HasToPoint = Manager.SpecialTowers [1].transform;
			if (GUIControl.Me.StrikeHUD.SafeBroked)
				HasFinished = true;
			break;
		}
		
		if (HasFinished) {
			Manager.Me.Tutotial.GotoNextStepLongDelay();
		}
		
		if (HasToPoint != null) {
			// The arrow aims 1.5 units above the target. The z > 0 test keeps the arrow in place
			// while that point is behind the camera.
			Vector3 p = PlayerAssets.Me.FPSCamera.WorldToScreenPoint (HasToPoint.position + new Vector3 (0, 1.5f, 0));
			// Converts screen pixels to centred UI units. With a 1920-pixel-wide screen, a
			// manualWidth of 1280 and x at 1440, the arrow's x is 1280 × (0.75 - 0.5) = 320.
			if (p.z > 0)
				Arrow.transform.localPosition = new Vector3 (UIRoot.list [0].manualWidth * (p.x / Screen.width - 0.5f),
				                                             UIRoot.list [0].manualHeight * (p.y / Screen.height - 0.5f),
				                                             0);
		}
	}
}
