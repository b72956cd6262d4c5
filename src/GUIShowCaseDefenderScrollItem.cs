/*
 * Tower showcase list entry. Initialize stores the tower ID and sets the icon and name. Selecting
 * an entry deselects the others, turns on its highlight, refreshes the parent and shows the
 * matching defender skin.
 */
using UnityEngine;

public class GUIShowCaseDefenderScrollItem : MonoBehaviour {
	
	//Hierarchy
	public WidgetTowersShowcase wdgDefendersShowCase;
	public UISprite icnMain;
	public UILabel lblName;
	public UISprite sprBackHighlight;
	public UISprite icnLock;
	
	//Components
	internal ServerClientCommon.ClientTowerID TowerID;
	
	bool _IsSelected;
	
	//properties
	public bool IsSelected {
		
		set {
			if (value) {
				wdgDefendersShowCase.DeselectAll();
			}
			_IsSelected = value;
			
			sprBackHighlight.gameObject.SetActive(value);
			wdgDefendersShowCase.UpdateGUIInfo();
			// DefenderSkins counts from 0, while Database.Towers is indexed by TowerID directly.
			// Deselecting hides this skin again.
			wdgDefendersShowCase.DefenderSkins[(byte)TowerID-1].gameObject.SetActive(value);
		}
		get { return (_IsSelected); }
	}
	
	//Methods
	void Start () {
		
	}
	
	public void UpgadteGUI() {
		
	}
	
	public void Initialize(ServerClientCommon.ClientTowerID towerID) {
		TowerID = towerID;
		ServerClientCommon.Database.TowerData dbTower = ServerClientCommon.Database.Towers[(byte)TowerID];
		sprBackHighlight.gameObject.SetActive(false);
		// A tower ID of 2 gives "showcase defender 2".
		icnMain.spriteName = "showcase defender "+((int)TowerID);
		lblName.text = GUIControl.PersianFix(dbTower.Name);
		UpgadteGUI();
	}
	
	public void btnDefenderScrollItem_Clicked() {
		IsSelected = true;
	}
}
