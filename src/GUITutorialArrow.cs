/*
 * Animates the tutorial arrow's tails by shifting each one along x from its starting position with
 * its own curve over unscaled time. The optional hollow button fades with the first curve.
 */
using UnityEngine;

public class GUITutorialArrow : MonoBehaviour
{
	public UISprite ButtonHollow;
	public Transform[] Tails;
	public AnimationCurve[] curvTails;
	public float SpeedMltplyr;
	public float AmountMltplyr;
	Vector3[] TailInitPoses;

	// Use this for initialization
	void Start ()
	{
		// Rest positions are recorded once so the offsets never build up. curvTails needs at least
		// as many entries as Tails.
		TailInitPoses = new Vector3[Tails.Length];
		for (int i = 0; i < Tails.Length; i++) {
			TailInitPoses[i] = Tails[i].localPosition;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		for (int i = 0; i < Tails.Length; i++) {
			Tails [i].localPosition = TailInitPoses[i] + new Vector3(curvTails [i].Evaluate (RealTime.time * SpeedMltplyr) * AmountMltplyr,
			                                                       0,0);
		}
		if(ButtonHollow != null){
			ButtonHollow.alpha = curvTails[0].Evaluate (RealTime.time * SpeedMltplyr) * AmountMltplyr;
		}
	}
}
