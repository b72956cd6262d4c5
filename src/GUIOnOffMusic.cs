/*
 * Toggle for background music: on plays it at MaxMusicVolume, off stops it at zero volume.
 */
using UnityEngine;

public class GUIOnOffMusic : GUIOnOffToggle {
	
	public float MaxMusicVolume = 0.4f;

	//Music volume
	public override void SetON() {
		base.SetON();
		// The same value goes into both the current volume and BackgroundMusicMaxVolume.
		Manager.Me.BackgroundMusic.volume = Manager.Me.BackgroundMusicMaxVolume = MaxMusicVolume;
		Manager.Me.BackgroundMusic.Play();
	}
	
	public override void SetOFF() {
		base.SetOFF();
		Manager.Me.BackgroundMusic.volume = Manager.Me.BackgroundMusicMaxVolume = 0f;
		Manager.Me.BackgroundMusic.Stop();
		
	}
}
