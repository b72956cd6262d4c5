/*
 * Toggle that sets the global AudioListener volume to 1 when on and 0 when off.
 */
using UnityEngine;

public class GUIOnOffAudio : GUIOnOffToggle {

	//Toggle function
	public override void SetON() {
		base.SetON();
		AudioListener.volume = 1f;
	}
	
	public override void SetOFF() {
		base.SetOFF();
		AudioListener.volume = 0f;
	}
}
