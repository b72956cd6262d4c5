/*
 * One entry in the defence log list, linked to Manager.Client.DefenceLogs through MessageID. The
 * revenge button checks energy and then asks the session to attack the logged attacker.
 * UpdateTimeOnly refreshes just the "time since attack" label.
 */
using UnityEngine;
using ServerClientCommon;

public class GUIMessageLog : MonoBehaviour {

	//Hierarchy
	public UIButton btnRevenge;
	public GUIWaiting waiting;
	public UILabel lblOppName;
	public UISprite icnOppRank;
	public UILabel lblOppLevel;
	public UILabel lblTrophy;
	public UILabel lblMoneyChange;
	public UILabel lblLogMessage;
	public GUIStars Stars;
	public UISprite grad1, grad2;
	public UISprite icnBot1, icnBot2, icnBot3;
	public UISprite icnBotRank1, icnBotRank2, icnBotRank3;
	public UILabel lblTime;

	//Global Variables
	public string strSucess;
	public string strFail;
	public string strAttackTime;

	//Components
	public int MessageID;

	//Functions:
	void Start () {
	
	}
	
	public void btnRevenge_Clicked() {
		
		int EnergyAmount = Manager.Session.Func_EnergyCurrentAmount();
		// With no energy left, control goes to the top widget's energy button handler and no
		// request is sent.
		if (EnergyAmount <= 0) {
			GUIControl.Me.TopWidget.btnEnergy_Clicked();
			return;
		}
		WidgetAttackSearch wdgAtkSrch = GUIControl.Me.FindSection<WidgetAttackSearch>(
			GUIControl.SECTION.AttackSearch);
		// The log index is sent as a byte, so it only fits indexes up to 255.
		Manager.Session.SendRequest_AtckSpcfOpp(Manager.Client.DefenceLogs[MessageID-1].AttackerClientID, 
		                                        (byte)(MessageID-1));
		// Disabling the button stops a second revenge request from this entry.
		btnRevenge.isEnabled=false;
	}

	public void UpdateTimeOnly() {
		// Elapsed time is the rough current time minus the attack time, formatted by TimeToString
		// and placed into strAttackTime.
		lblTime.text = string.Format(strAttackTime, GUIControl.TimeToString(Manager.CurrentTimeRough - Manager.Client.DefenceLogs[MessageID-1].AttackTime));
	}
}
