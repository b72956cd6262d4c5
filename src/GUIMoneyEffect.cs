/*
 * Pops up a money gain. Show sets the +amount text, records the start time and activates the
 * object. Update then drives the glow, the label alpha and the label scale from three curves until
 * the scaled elapsed time passes 5.
 */
using UnityEngine;

public class GUIMoneyEffect : MonoBehaviour {
	public UISprite icnGlow;
	public UILabel lblMoney;

	public AnimationCurve GlowCurve;
	public AnimationCurve AlphaCurve;
	public AnimationCurve ScaleCurve;

	public float SpeedMltplyr;
	public float AmountMltplyr;

public bool IsActive = false;

	public void Show(int money) {
		lblMoney.text = string.Format("+{0:N0}", money);

		StartTime = RealTime.time;
		gameObject.SetActive(true);

IsActive = true;
	}

	private float StartTime;

	void Update() {
		float tm = RealTime.time;

		// With SpeedMltplyr 2, the effect hides after 2.5 seconds.
		if ((tm - StartTime) * SpeedMltplyr > 5) {
			gameObject.SetActive(false);

IsActive = false;
		}

		icnGlow.alpha = GlowCurve.Evaluate((tm - StartTime) * SpeedMltplyr) * AmountMltplyr;
		lblMoney.alpha = AlphaCurve.Evaluate((tm - StartTime) * SpeedMltplyr) * AmountMltplyr;

		lblMoney.transform.localScale = new Vector3(1, 1, 1) * ScaleCurve.Evaluate((tm - StartTime) * SpeedMltplyr) * AmountMltplyr;
	}
}
