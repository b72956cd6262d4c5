/*
 * Fills the ATM upgrade confirmation panel and sends the upgrade request. Each time the panel is
 * shown, SetData refreshes the ATM condition and shows the cost, duration, rate and capacity of
 * the next level, coloring the cost by whether the player has enough money. Confirming leaves the
 * panel and then either requests the upgrade or offers to buy gold. Finally it refreshes the
 * section that is current after going back.
 */
using UnityEngine;
using ServerClientCommon;

public class WidgetATMUpgrade : MenuWidget
{
	public UILabel lblDuration;
	public UILabel lblRate;
	public UIProgressBar prgRate;
	public UIProgressBar prgRateNext;
	public UILabel lblCapacity;
	public UIProgressBar prgCapacity;
	public UIProgressBar prgCapacityNext;
	public UILabel lblUpgrade;
	public string strNotEnoughMoney;
	public Color EnoughColor;
	public Color NotEnoughColor;
	UIWidget CenterContainer;
	int UpgradeCost;
	float MaxRate;
	float MaxCapacity;
	void Start ()
	{
		CenterContainer = transform.FindChild ("Center Container").GetComponent<UIWidget> ();
		Database.ATMData ATM = ServerClientCommon.Database.ATM;
		MaxRate = ATM.Rate [ATM.Rate.Length - 1];
		MaxCapacity = ATM.Capacity [ATM.Capacity.Length - 1];
	}
	protected override void SetData (string serializedData)
	{
		base.SetData (serializedData);
		Manager.Session.Func_ATMUpdateCondition ();
		ClientATM ATM = Manager.Client.ExtraInfo [0].ATM;
		Database.ATMData Data = ServerClientCommon.Database.ATM;
		int CurrentLevel = ATM.Level;
		// Clamped so that an ATM at the top level shows that same level as the next one, with zero
		// gains.
		int NextLevel = Mathf.Min (CurrentLevel + 1, Data.Capacity.Length - 1);
		UpgradeCost = Data.UpgradeCost [NextLevel];
		if (Manager.Client.Money >= UpgradeCost) {
			lblUpgrade.color = EnoughColor;
		} else {
			lblUpgrade.color = NotEnoughColor;
		}

		lblDuration.text = GUIControl.TimeToString (Data.UpgradeDuration[NextLevel], string.Empty);
		// Shown as the current value plus the gain, so rates of 20 and 40 give "20 + 20".
		lblRate.text = string.Format ("{0} + {1}", Data.Rate [CurrentLevel], Data.Rate [NextLevel] - Data.Rate [CurrentLevel]);
		prgRate.value = Data.Rate [CurrentLevel] / MaxRate;
		prgRateNext.value = Data.Rate [NextLevel] / MaxRate;

		
		lblCapacity.text = string.Format ("{0} + {1}", Data.Capacity [CurrentLevel], Data.Capacity [NextLevel] - Data.Capacity [CurrentLevel]);
		prgCapacity.value = Data.Capacity [CurrentLevel] / MaxCapacity;
		prgCapacityNext.value = Data.Capacity [NextLevel] / MaxCapacity;
		
		lblUpgrade.text = string.Format ("{0:N0}", UpgradeCost);
	}
	
	public void btnATMUpgradeFinal_clicked ()
	{
		// Going back first means CurrentSection below is the section being returned to.
		GUIControl.Me.GoBack ();
		if (Manager.Client.Money >= UpgradeCost) {
			Manager.Session.SendRequest_ATMUpgrade ();
		} else {
			GUIControl.Me.ShowToast (strNotEnoughMoney, 1.0f);
			GUIControl.Me.ShowPopupMessage (GUIControl.POPUP.BuyGold, "Money");
		}
		GUIControl.CurrentSection.SectionWidget.UpdateGUIInfo ();
		GUIControl.Me.UpdateGUIMoney ();
		GUIControl.Me.UpdateGUIXP (true);
	}

	void Update ()
	{
		base.Update ();
		// The centre panel fades with the show animation.
		CenterContainer.alpha = ShowPercent;
	}
}
