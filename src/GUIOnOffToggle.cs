/*
 * Base on/off switch. It swaps its child "On" and "Off" objects, calls the SetON and SetOFF hooks
 * that subclasses override, and saves 0 or 1 under PrefName in PlayerPrefs. Awake restores the
 * saved state.
 */
using UnityEngine;

public class GUIOnOffToggle : MonoBehaviour {
	
	public string PrefName;

	GameObject SprOn;
	GameObject SprOff;
	
	public int InitialCond = 1; // 0 for OFF and 1 for ON

	int _Toggle = 1;

	//Methods:
	void Awake() {
		SprOn = transform.FindChild("On").gameObject;
		SprOff = transform.FindChild("Off").gameObject;
		
		if (PlayerPrefs.HasKey(PrefName)) {
			InitialCond = PlayerPrefs.GetInt(PrefName);
		}
		
		
		if (InitialCond==0) {
			// _Toggle starts at 1, so one Toggle() turns it off and saves that. The on branch only
			// calls SetON, without changing sprites or prefs.
			Toggle();
		}
		else {

			SetON();
		}
	}

	public void Toggle() {
		// 1 - x turns 1 into 0 and 0 into 1.
		_Toggle = 1 - _Toggle;
		bool IsOn = (_Toggle==1) ? true : false;
		SprOn.SetActive(IsOn);
		SprOff.SetActive(!IsOn);
		if (IsOn) {
			SetON();
		}
		else {
			SetOFF();
		}
		PlayerPrefs.SetInt(PrefName, _Toggle);
	}
	
	public virtual void SetON() {}

	public virtual void SetOFF() {}
}
