/*
 * When current energy equals the capacity for the player's XP, the full glow pulses with the
 * curve; otherwise the fill glow pulses at half speed. The other glow is kept invisible.
 */
using UnityEngine;

public class GUIEnergy : MonoBehaviour {
	public AnimationCurve curve;
	public float SpeedMltplyr;
	public float AmountMltplyr;
	public UISprite sprGlowFull;
	public UISprite sprGlowFill;

	void Update() {
	if (Manager.Session.Func_EnergyCurrentAmount () == ServerClientCommon.Database.EnergyCapacity (Manager.Client.XP)) {
		sprGlowFull.alpha = curve.Evaluate (Time.time * SpeedMltplyr) * AmountMltplyr;
		sprGlowFill.alpha = 0;
		} else {
		sprGlowFill.alpha = curve.Evaluate (Time.time * SpeedMltplyr * 0.5f) * AmountMltplyr;
		sprGlowFull.alpha = 0;
		}
	}
}
