/*
 * Runs the small daily-reward widget. UpdateGuiInfo either marks the reward as ready or prints the
 * time left as hh:mm:ss. While the ready label is active, Update pulses its colour and wobbles the
 * box icon. A click opens the daily reward popup only once the finish time has passed.
 */
using UnityEngine;

public class GUIDailyRewardSmall : MonoBehaviour {
	public UISprite icnBox;
	public UILabel lblRewardTime;
	public UILabel lblRewardIsReady;

	public AnimationCurve ClosedBoxScaleCurve;
	public AnimationCurve ClosedBoxRotCurve;

	public float AnimSpeedMltplyr;
	public float AnimScaleAmountMltplyr;
	public float AnimRotAmountMltplyr;

	public Color colDefault;
	public Color colWarning;
	public AnimationCurve WarningCurve;
	public float WarningSpeedMltplyr;

	// Use this for initialization
	void Start () {
	}

	void Update()
	{
		if (lblRewardIsReady.gameObject.activeInHierarchy)
		{
			lblRewardIsReady.color = Color.Lerp(colDefault, colWarning, WarningCurve.Evaluate(Time.time * WarningSpeedMltplyr));
			icnBox.transform.localScale = new Vector3(1, 1, 1) * ClosedBoxScaleCurve.Evaluate(Time.time * AnimSpeedMltplyr) * AnimScaleAmountMltplyr;
			icnBox.transform.localEulerAngles = new Vector3(0, 0, ClosedBoxRotCurve.Evaluate(Time.time * AnimSpeedMltplyr) * AnimRotAmountMltplyr);
		}
	}
	
	public void UpdateGuiInfo() {
		// Gives the seconds left until the first ExtraInfo entry's reward time, so ExtraInfo must
		// hold at least one entry; zero or less means the reward is ready.
		int remTm = Manager.Client.ExtraInfo[0].RewardFinishTime - Manager.CurrentTimeRough;

		if (remTm <= 0)
		{
			lblRewardIsReady.gameObject.SetActive(true);
			lblRewardTime.gameObject.SetActive(false);
		}
		else
		{
			lblRewardIsReady.gameObject.SetActive(false);
			lblRewardTime.gameObject.SetActive(true);
			
			// For 3725 seconds: 1 hour, (3725 - 3600) / 60 = 2 minutes, then 5 seconds, shown as
			// 01:02:05.
			int hours = remTm / 3600;
			int minutes = (remTm - hours * 3600) / 60;
			int seconds = remTm - hours * 3600 - minutes * 60;
			
			lblRewardTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
		}
	}

	public void btnMain_Clicked() {
		if (Manager.Client.ExtraInfo[0].RewardFinishTime - Manager.CurrentTimeRough <= 0)
			GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.DailyRewardPopup, string.Empty);
	}
}
