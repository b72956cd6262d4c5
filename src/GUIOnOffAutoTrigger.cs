/*
 * Toggle whose on/off state is copied into Manager.AutoTrigger.
 */
using UnityEngine;

public class GUIOnOffAutoTrigger : GUIOnOffToggle {

	public override void SetON() {
		base.SetON();
		Manager.AutoTrigger = true;
	}
	
	public override void SetOFF() {
		base.SetOFF();
		Manager.AutoTrigger = false;
	}
}
