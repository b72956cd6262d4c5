/*
 * Drives the ATM panel, showing the stored amount, rate and capacity of the player's ATM and
 * handling the collect and upgrade buttons. UpdateGUIInfo first asks the session to refresh the
 * ATM condition. It then fills either the ready layout, with collect enabled and an amount bar, or
 * the upgrading layout, with the remaining time and its gold cost. The base MenuWidget calls it
 * before a show, and Update calls it again once per second while ShowPercent slides the two
 * containers in from the sides. The button handlers also refresh the condition before reading the
 * ATM.
 */
using UnityEngine;
using ServerClientCommon;

public class WidgetATM : MenuWidget
{
	public UILabel lblLevel;
	public UILabel lblCurrentAmount;
	public UILabel lblRate;
	public UILabel lblCapacity;
	public UIProgressBar prgCurrentAmount;
	public UIProgressBar prgRate;
	public UIProgressBar prgRateNext;
	public UIProgressBar prgCapacity;
	public UIProgressBar prgCapacityNext;
	public UIButton btnCollect;
	public UILabel lblUpgrade;
	public UILabel lblHurryTime;
	public UILabel lblHurry;
	public UILabel lblHurryGoldAmnt;
	public UISprite icnGoldHurry;
	public string strHurryMessageTitle;
	public string strHurryMessageContent;
	public string strLastATMLevel;
	public string strLastATMLevelOfAll;
	UIWidget LeftContainer;
	UIWidget RightContainer;
	int InitValueLeft;
	int InitValueRight;
	float MaxRate;
	float MaxCapacity;
	void Start ()
	{
		// Containers are found by child name. The startup values of the left container's right
		// anchor and the right container's left anchor serve as the full slide distances.
		LeftContainer = transform.FindChild ("Left Container").GetComponent<UIWidget> ();
		RightContainer = transform.FindChild ("Right Container").GetComponent<UIWidget> ();
		InitValueLeft = LeftContainer.rightAnchor.absolute;
		InitValueRight = RightContainer.leftAnchor.absolute;
		Database.ATMData ATM = ServerClientCommon.Database.ATM;
		// The last table entries serve as maxima, so each bar shows a level as a fraction of the
		// top level.
		MaxRate = ATM.Rate [ATM.Rate.Length - 1];
		MaxCapacity = ATM.Capacity [ATM.Capacity.Length - 1];
	}

	public override void UpdateGUIInfo ()
	{
		base.UpdateGUIInfo ();
		Manager.Session.Func_ATMUpdateCondition ();
		ClientATM ATM = Manager.Client.ExtraInfo [0].ATM;
		Database.ATMData Data = ServerClientCommon.Database.ATM;
		if (ATM.Condition == ClientItemCondition.Ready) {
			btnCollect.isEnabled = true;
			lblUpgrade.gameObject.SetActive (true);
			prgCurrentAmount.gameObject.SetActive (true);
			lblHurryTime.gameObject.SetActive (false);
			lblHurry.gameObject.SetActive (false);
			lblHurryGoldAmnt.gameObject.SetActive (false);
			icnGoldHurry.gameObject.SetActive (false);
			int Capacity = Data.Capacity[ATM.Level];
			int CurrentAmount = Manager.Session.Func_ATMCurrentAmount ();
			lblCurrentAmount.text = CurrentAmount.ToString ();
			// The cast to float lets the bar fill gradually: 250 stored out of a capacity of 1000
			// gives 0.25.
			prgCurrentAmount.value = (float)CurrentAmount / Capacity;
			lblLevel.text = GUIControl.PersianFix (string.Format ("سطح {0}", ATM.Level));
		} else if (ATM.Condition == ClientItemCondition.Upgrading) {
			btnCollect.isEnabled = false;
			// Remaining upgrade seconds, taken as the ATM's LastTime minus the current rough time.
			int UpgradeTime = Manager.Client.ExtraInfo [0].ATM.LastTime - Manager.CurrentTimeRough;
			lblUpgrade.gameObject.SetActive (false);
			prgCurrentAmount.gameObject.SetActive (false);
			lblHurryTime.gameObject.SetActive (true);
			lblHurry.gameObject.SetActive (true);
			lblHurryGoldAmnt.gameObject.SetActive (true);
			icnGoldHurry.gameObject.SetActive (true);
			lblHurryTime.text = GUIControl.TimeToString (UpgradeTime, string.Empty);
			lblHurryGoldAmnt.text = ServerClientCommon.Database.TimeToGold (UpgradeTime).ToString ();
			lblLevel.text = GUIControl.PersianFix (string.Format ("ارتقا به سطح {0}", ATM.Level));
		}


		// Clamped to the last level index, so at the top level the current and next bars match.
		// With a rate table of {10, 20, 40} at level 1, NextLevel is 2, prgRate is 0.5 and
		// prgRateNext is 1.0.
		int NextLevel = ATM.Level >= Data.Capacity.Length - 1 ? ATM.Level : ATM.Level + 1;

		lblRate.text = Data.Rate [ATM.Level].ToString ();
		prgRate.value = Data.Rate[ATM.Level] / MaxRate;
		prgRateNext.value = Data.Rate[NextLevel] / MaxRate;
		lblCapacity.text = Data.Capacity [ATM.Level].ToString ();
		prgCapacity.value = Data.Capacity [ATM.Level] / MaxCapacity;
		prgCapacityNext.value = Data.Capacity [NextLevel] / MaxCapacity;
		
	}

	public void btnATMCollect_clicked ()
	{
		Manager.Session.Func_ATMUpdateCondition ();
		// The display is zeroed immediately rather than after the collect response.
		lblCurrentAmount.text = "0";
		prgCurrentAmount.value = 0f;
		Manager.Session.SendRequest_ATMCollect ();
		GUIControl.Me.UpdateGUIMoney ();
	}
	
	public void btnATMUpgrade_clicked ()
	{
		Manager.Session.Func_ATMUpdateCondition ();
		ClientATM ATM = Manager.Client.ExtraInfo [0].ATM;
		Database.ATMData Data = ServerClientCommon.Database.ATM;
		if (ATM.Condition == ClientItemCondition.Ready) {
			// Past the last entry of MaxUpgradeRegionLevels there is no further ATM level to
			// unlock.
			if (ATM.Level + 1 >= Data.MaxUpgradeRegionLevels.Length)
				GUIControl.Me.ShowToast (strLastATMLevelOfAll, 1.0f);
			else if (Manager.Client.Regions [Data.MaxUpgradeRegionLevels [ATM.Level + 1] - 1].Condition != ClientItemCondition.Ready) {
				GUIControl.Me.ShowToast (string.Format (strLastATMLevel, GUIControl.PersianFix (Database.Regiondata.LevelNames [Data.MaxUpgradeRegionLevels [ATM.Level + 1]])), 1.0f);
			} else
				GUIControl.Me.ShowPopupMessage (GUIControl.POPUP.ATMUpgrade, string.Empty);
		} else if (Manager.Client.ExtraInfo [0].ATM.Condition == ClientItemCondition.Upgrading) {
			int UpgradeTime = Manager.Client.ExtraInfo [0].ATM.LastTime - Manager.CurrentTimeRough;

			// Popup data is '#'-joined as title, content, gold cost and action key, matching the
			// '#' split in SetData.
			GUIControl.Me.ShowPopupMessage (GUIControl.POPUP.SureToSpendGold,
			                                string.Format ("{0}#{1}#{2}#{3}",
			               strHurryMessageTitle,
			               strHurryMessageContent,
			               ServerClientCommon.Database.TimeToGold (UpgradeTime),
			               "ATMHurry"));
		}
		UpdateGUIInfo ();
	}

	void Update ()
	{
		base.Update ();
		// At a ShowPercent of 1, the left container spans 0 to InitValueLeft; at 0, it is shifted
		// left by that width. With InitValueLeft at 400 and ShowPercent at 0.5, its anchors are
		// -200 and 200. The right container mirrors this.
		LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1));
		LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * (ShowPercent));
		RightContainer.leftAnchor.absolute = (int)(InitValueRight * (ShowPercent));
		RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));

		// Refreshes once per second so the stored amount and the upgrade timer stay current.
		if (UpdateOnSecond == true)
			UpdateGUIInfo ();
	}

}
