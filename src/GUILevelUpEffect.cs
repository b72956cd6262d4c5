/*
 * Level-up popup. Show fills in the level and the health for the level worked out from client XP,
 * marks a start time and activates the object. Update then drives the glow alpha, main alpha and
 * main scale from three curves sampled at the elapsed time, and switches on the particle effect
 * once EffectStartTime has passed.
 */
using UnityEngine;

public class GUILevelUpEffect : MonoBehaviour {

	//Hierarchy
	public UISprite icnGlow;
	public UISprite icnMain;
	public UILabel lblLevel;
	public UILabel lblHealth;
	public AnimationCurve GlowCurve;
	public AnimationCurve AlphaCurve;
	public AnimationCurve ScaleCurve;
	public float SpeedMltplyr;
	public float AmountMltplyr;
	public float EffectStartTime;
	public GameObject effParticle;

	float StartTime;

	//Methodes
	public void Show() {
		effParticle.SetActive(false);
		// Update reads the same RealTime clock, so elapsed time counts from this call.
		StartTime = RealTime.time;
		gameObject.SetActive(true);
		lblLevel.text = GUIControl.Me.lblPlayerLevel.text;
		// "{0:N0}" adds digit grouping and no decimals, so 12500 shows as 12,500 in a culture that
		// uses commas.
		lblHealth.text = string.Format("{0:N0}", ServerClientCommon.Database.PlayerHealth(ServerClientCommon.Database.XPtoLevel(Manager.Client.XP)));
	}

	void Update() {
		float CurTime = RealTime.time;
		// The particle effect stays off for the first EffectStartTime seconds after Show.
		if (CurTime-StartTime > EffectStartTime) {
			effParticle.SetActive(true);
		}
		
		// The curves are sampled at elapsed time × SpeedMltplyr; with SpeedMltplyr 2, half a
		// second in samples each curve at 1.
		icnGlow.alpha = GlowCurve.Evaluate((CurTime-StartTime)*SpeedMltplyr) * AmountMltplyr;
		icnMain.alpha = AlphaCurve.Evaluate((CurTime-StartTime)*SpeedMltplyr) * AmountMltplyr;
		icnMain.transform.localScale = new Vector3 (1, 1, 1) * ScaleCurve.Evaluate((CurTime-StartTime)*SpeedMltplyr) * AmountMltplyr;
	}

	public void btnOK_Clicked() {
		gameObject.SetActive(false);
	}
}
