/*
 * Shows one tower slot in the inventory and moves that tower out of the inventory when the player
 * taps it or drags up from it. Setting TowerID switches the slot between an enabled look (icon and
 * localized title taken from the tower database) and a disabled look with the button turned off.
 * Setting TowerCount shows or hides an "X{n}" label. Both paths use TowerNo to find which defend
 * tower to take out.
 */
using UnityEngine;

public class GUIInventoryItem : MonoBehaviour {
	

	//Hierarchy
	public UISprite icnTower;
	public UISprite icnBackMain;
	public UISprite icnBackDiabled;
	public UILabel lblTitle;
	public UILabel lblCount;
	public UIButton btnItem;

	bool IsPressed = false;
	Vector3 InitPos;
	
	//Properties
	public ServerClientCommon.ClientTowerID TowerID {
		get { return _TowerID; }
		set { _TowerID = value;
			// None shows the disabled background and turns the button off, so a click can't run;
			// any other ID must be a valid index into Database.Towers.
			if (TowerID==ServerClientCommon.ClientTowerID.None) {
				icnBackMain.gameObject.SetActive(false);
				icnBackDiabled.gameObject.SetActive(true);
				btnItem.isEnabled=false;
			}
			else {
				btnItem.isEnabled=true;
				icnBackMain.gameObject.SetActive(true);
				icnBackDiabled.gameObject.SetActive(false);
				icnTower.spriteName = "editLay defender "+((int)TowerID).ToString();
				lblTitle.text = GUIControl.PersianFix(ServerClientCommon.Database.Towers[(int)TowerID].Name);
			}
		}
	}
	ServerClientCommon.ClientTowerID _TowerID;

	public int TowerCount {
		get { return _TowerCount; }
		set { _TowerCount = value;
			// Zero hides the label instead of showing "X0"; a count of 3 shows "X3".
			if (TowerCount==0) lblCount.gameObject.SetActive(false);
			else {
				lblCount.gameObject.SetActive(true);
				lblCount.text = string.Format("X{0}", _TowerCount);
			}
		}
	}
	int _TowerCount;

	//Methods
	public int TowerNo() {
		// Returns the index of the first client tower with this ID that has the VirtualTower flag,
		// or -1 if there is none; callers use the result directly as an index into
		// Manager.DefendTowers.
		for (int i=0; i<Manager.Client.Towers.Length; i ++) {
			ServerClientCommon.ClientTower tower = Manager.Client.Towers[i];
			if (tower.ID==TowerID && (tower.ExtraFlags&ServerClientCommon.ClientTower.ClientTowerFlags.VirtualTower)==ServerClientCommon.ClientTower.ClientTowerFlags.VirtualTower) {
				return (i);
			}
		}
		return (-1);
	}
	
	//Callbacks
	public void btnItem_Clicked() {
		Manager.DefendTowers[TowerNo()].MoveOutOfInventory();
		GUIControl.Me.Inventory.Refresh();
	}

	void Update() {
		if (IsPressed) {
			// Only vertical movement counts: on a screen 1080 pixels high, the pointer must rise
			// more than 108 pixels above where the press began.
			if ((Input.mousePosition - InitPos).y > Screen.height*0.1f) {
				int TowerNum = TowerNo();
				Manager.DefendTowers[TowerNum].MoveOutOfInventory();
				Manager.DefendTowers[TowerNum].IsMoving = true;
				GUIControl.Me.FreeTouch.DoPressEvent(true);
				// Clearing the flag makes the drag-out happen only once per press.
				IsPressed = false;
			}
		}
	}
	void OnPress (bool pressed)
	{
		IsPressed = pressed;
		// OnPress runs on both press and release, so the start point is recorded again each time.
		InitPos = Input.mousePosition;
		GUIControl.Me.FreeTouch.DoPressEvent(false);

	}
}
