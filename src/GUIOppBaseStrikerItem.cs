/*
 * Selectable striker bot entry. UpdateGUIInfo reads the client's striker and its database entry,
 * asks the session to refresh its condition, then disables the item or enables it with a healing
 * or upgrading badge, name and icon. A click on a striker that isn't Ready starts the hurry action
 * in StrikerBotEquipts; a click on a Ready one flips its selection. Every click ends with a
 * refresh.
 */
using UnityEngine;

public class GUIOppBaseStrikerItem : MonoBehaviour {
	
	//Hierarchy
	public UISprite MainBack;
	public UISprite DisabledBack;
	public UILabel lblBotName;
	public UISprite icnBot;
	public UISprite icnSelect;
	public UISprite icnDeselect;
	public GUIUpgradeBotEffect upgHealing;
	public GUIUpgradeBotEffect upgUpgrading;
	/// <summary>
	/// Assigned in Start, and IsEnabled writes to it, so IsEnabled must not be set before Start.
	/// </summary>
	internal UIButton btnMain;
	
	//Components
	internal int StrikerID;
	bool _IsSelected;
	bool _IsEnabled;
	
	//Properties
	public bool IsSelected {
		get { return _IsSelected; }
		set {
			_IsSelected = value;
			icnSelect.gameObject.SetActive(value);
			icnDeselect.gameObject.SetActive(!value);
			
			if (value) {
				MainBack.alpha=1f;
			}
			else {
				// An unselected item dims its back to half alpha.
				MainBack.alpha=0.5f;
			}
		}
	}
	
	public bool IsEnabled {
		get { return _IsEnabled; }
		set { _IsEnabled = value;
			MainBack.gameObject.SetActive(value);
			DisabledBack.gameObject.SetActive(!value);
			btnMain.isEnabled = value;
			// Enabling hides both badges; UpdateGUIInfo then shows one again if the condition
			// calls for it.
			if (value) {
				upgHealing.gameObject.SetActive(false);
				upgUpgrading.gameObject.SetActive(false);
			}
		}
	}
	
	//Functions:
	void Start () {
		// Every item starts selected.
		IsSelected = true;
		btnMain = GetComponent<UIButton>();
	}
	
	public void UpdateGUIInfo() {
		// Client.Strikers counts from 0, while Database.StrikerBots is indexed by StrikerID
		// directly.
		ServerClientCommon.ClientStriker clnStriker = Manager.Client.Strikers[StrikerID-1];
		ServerClientCommon.Database.StrikerBotData dbStyriker = ServerClientCommon.Database.StrikerBots[StrikerID];
		upgHealing.gameObject.SetActive(false);
		upgUpgrading.gameObject.SetActive(false);
		Manager.Session.Func_StrkUpdateCondition(StrikerID);

		// A Ready striker with rank level 0 is disabled, just like a Locked one.
		if ((clnStriker.Condition == ServerClientCommon.ClientItemCondition.Locked) || ((clnStriker.Condition == ServerClientCommon.ClientItemCondition.Ready) && (clnStriker.RankLvl==0))) {
			IsEnabled = false;
		}
		else {
			IsEnabled = true;
			if (clnStriker.Condition == ServerClientCommon.ClientItemCondition.Healing) {
				upgHealing.gameObject.SetActive(true);
			}
			else if ((clnStriker.Condition == ServerClientCommon.ClientItemCondition.UpgradingKvl)||
			         (clnStriker.Condition == ServerClientCommon.ClientItemCondition.UpgradingRnk)||
			         (clnStriker.Condition == ServerClientCommon.ClientItemCondition.UpgradingWpn)) {
				upgUpgrading.gameObject.SetActive(true);
			}
			lblBotName.text = GUIControl.PersianFix(dbStyriker.BotName);
			icnBot.spriteName = "striker "+StrikerID.ToString();
			
		}
	}
	
	//Callbacks
	public void btnClicked() {
		ServerClientCommon.ClientStriker clnStriker = Manager.Client.Strikers[StrikerID-1];
		// Any condition other than Ready goes to the hurry flow for this bot instead of changing
		// selection.
		if(clnStriker.Condition != ServerClientCommon.ClientItemCondition.Ready){
			GUIControl.Me.StrikerBotEquipts.BotID = StrikerID;
			GUIControl.Me.StrikerBotEquipts.btnHurry_Clicked();
		}
		else{
			IsSelected = !IsSelected;
		}
		UpdateGUIInfo();
	}

	

}
