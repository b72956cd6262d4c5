/*
 * League-up popup. Show finds the league for the client's trophy count, sets the "rank <Category>"
 * icon and the localized league name, restarts the timer and activates the object. Update animates
 * the glow alpha, main alpha and main scale from curves on elapsed real time, and starts the
 * particle effect after EffectStartTime. OK hides the popup.
 */
using UnityEngine;

public class GUIRankUpEffect : MonoBehaviour {

	//Hierarchy
	public UISprite icnGlow;
	public UISprite icnMain;
	public UISprite icnRank;
	public UILabel lblMainName;
	public AnimationCurve GlowCurve;
	public AnimationCurve AlphaCurve;
	public AnimationCurve ScaleCurve;
	public float SpeedMltplyr;
	public float AmountMltplyr;
	public float EffectStartTime;
	public GameObject effParticle;
	
	float StartTime;
	
	public void Show() {
		ServerClientCommon.Database.LeagueData dbLeague = ServerClientCommon.Database.Leagues
			[ServerClientCommon.Database.TrophyToLeague(Manager.Client.Trophy)];
		icnRank.spriteName = "rank " + dbLeague.Category;
		lblMainName.text = GUIControl.PersianFix(dbLeague.Name);
		effParticle.SetActive(false);
		// Update measures elapsed time from this value, so each Show replays the animation from
		// the start.
		StartTime = RealTime.time;
		gameObject.SetActive(true);
	}
	
	void Update() {
		float CurTime = RealTime.time;
		// The particle effect stays off for the first EffectStartTime seconds.
		if (CurTime-StartTime > EffectStartTime) {
			effParticle.SetActive(true);
		}

		icnGlow.alpha = GlowCurve.Evaluate((CurTime-StartTime)*SpeedMltplyr) * AmountMltplyr;
		icnMain.alpha = AlphaCurve.Evaluate((CurTime-StartTime)*SpeedMltplyr) * AmountMltplyr;
		// Scale is the same on all three axes, taken from ScaleCurve × AmountMltplyr.
		icnMain.transform.localScale = new Vector3 (1, 1, 1) * ScaleCurve.Evaluate((CurTime-StartTime)*SpeedMltplyr) * AmountMltplyr;
	}
	
	public void btnOK_Clicked() {
		gameObject.SetActive(false);
	}
}
