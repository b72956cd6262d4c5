/*
 * Runs the large daily-reward panel. Reset shows the closed box and intro. Clicking the box
 * requests the reward from the session, then swaps in the opened box, the amount, the matching
 * currency icon and the OK button. While active, the closed box scales and rocks on two curves. OK
 * returns to the previous screen through GUIControl.
 */
using UnityEngine;

public class GUIDailyRewardBig : MonoBehaviour {
	public GameObject ClosedBox;
	public GameObject OpenedBox;
	public UILabel lblIntro;
	public UILabel lblRewardAmount;
	public UISprite icnGold;
	public UISprite icnMoney;
	public UIButton btnOK;

	public AnimationCurve ClosedBoxScaleCurve;
	public AnimationCurve ClosedBoxRotCurve;

	public float AnimSpeedMltplyr;
	public float AnimScaleAmountMltplyr;
	public float AnimRotAmountMltplyr;

	// Use this for initialization
	void Start () {
	}

	void Update()
	{
		if (ClosedBox.activeInHierarchy)
		{
			ClosedBox.transform.localScale = new Vector3(1, 1, 1) * ClosedBoxScaleCurve.Evaluate(Time.time * AnimSpeedMltplyr) * AnimScaleAmountMltplyr;
			ClosedBox.transform.localEulerAngles = new Vector3(0, 0, ClosedBoxRotCurve.Evaluate(Time.time * AnimSpeedMltplyr) * AnimRotAmountMltplyr);
		}
	}
	
	public void Reset() {
		ClosedBox.SetActive(true);
		OpenedBox.SetActive(false);
		lblIntro.gameObject.SetActive(true);
		btnOK.gameObject.SetActive(false);
		lblRewardAmount.gameObject.SetActive(false);
		icnGold.gameObject.SetActive(false);
		icnMoney.gameObject.SetActive(false);
	}

	public void btnCloseBox_Clicked() {
		lblIntro.gameObject.SetActive(false);

		int amount; byte type;
		// Out parameters are filled before the call returns, so the values are usable at once; the
		// N0 format shows 12345 as 12,345 with the culture's separator.
		Manager.Session.SendRequest_ShpDayRewrd(out amount, out type);

		ClosedBox.SetActive(false);
		OpenedBox.SetActive(true);

		btnOK.gameObject.SetActive(true);
		lblRewardAmount.text = string.Format("{0:N0}", amount);
		lblRewardAmount.gameObject.SetActive(true);

		// Type 0 shows the money icon and type 1 the gold icon; any other value leaves both
		// hidden, as Reset left them.
		if (type == 0) {
			icnGold.gameObject.SetActive(false);
			icnMoney.gameObject.SetActive(true);
		}
		else if (type == 1) {
			icnGold.gameObject.SetActive(true);
			icnMoney.gameObject.SetActive(false);
		}

		GUIControl.Me.UpdateGUIMoney();
		GUIControl.Me.UpdateGUIGold();
	}

	public void btnOK_Clicked() {
		GUIControl.Me.GoBack();
	}
}
