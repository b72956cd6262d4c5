/*
 * Region entry in a scroll list. Initialize stores the region ID and shows its name. Selecting an
 * entry deselects the others through wdgRegions, sets its own alpha and refreshes the parent.
 * UpdateGUIInfo shows the upgrade effect, home icon or lock based on the client's region
 * condition.
 */
using UnityEngine;

public class GUIRegionsScrollItem : MonoBehaviour {

	//Hierarchy
	public WidgetRegions wdgRegions;
	public UILabel lblRegionID;
	public UISprite icnLock;
	public UISprite icnHome;
	public GUIUpgradeBotEffect effUpgrade;
	
	//Components
	internal int RegionID;
	bool _IsSelected;
	
	//properties
	public bool IsSelected {
		set {
			if (value) {
				// The parent clears the others first; this item's flag is set afterwards, so it
				// ends up true whatever DeselectAll did to it.
				wdgRegions.DeselectAll();
				GetComponent<UISprite>().alpha = 1f;
			}
			else {
				// An unselected entry dims to 0.3 alpha.
				GetComponent<UISprite>().alpha = 0.3f;
			}
			_IsSelected = value;
			wdgRegions.UpdateGUIInfo();
		}
		get { return (_IsSelected); }
	}
	
	//Methods
	public void Initialize(int regionID) {
		RegionID = regionID;
		// LevelNames is indexed by RegionID directly, while Client.Regions uses RegionID-1.
		lblRegionID.text = GUIControl.PersianFix(ServerClientCommon.Database.Regiondata.LevelNames[RegionID]); 
	}
	
	//Callbacks
	public void btnRegionScrollItem_Clicked() {
		IsSelected = true;
	}
	
	public void UpdateGUIInfo() {
		// While upgrading, the lock is hidden and the home icon is left unchanged.
		if ( Manager.Client.Regions[RegionID-1].Condition == ServerClientCommon.ClientItemCondition.Upgrading) {
			icnLock.gameObject.SetActive(false);
			effUpgrade.gameObject.SetActive(true);
		}
		else {
			effUpgrade.gameObject.SetActive(false);
			if ( Manager.Client.Regions[RegionID-1].Condition == ServerClientCommon.ClientItemCondition.Ready) {
				icnLock.gameObject.SetActive(false);
				// The home icon appears only on the player's current region.
				if (RegionID == Manager.Client.RegionID) {
					icnHome.gameObject.SetActive(true);
				}
				else {
					icnHome.gameObject.SetActive(false);
				}
			}
			else if (Manager.Client.Regions[RegionID-1].Condition == ServerClientCommon.ClientItemCondition.Locked) {
				icnLock.gameObject.SetActive(true);
				icnHome.gameObject.SetActive(false);
			}
		}
	}
}
