/*
 * Plays the end-of-strike results screen. SetData collects the player's remaining ammo, equipment
 * counts and kevlar, the three bots' ids, levels and health, and the objective results from the
 * strike HUD. It sends these in one of two finish requests, which return the loot, the total money
 * and the trophy change, and then picks victory or defeat styling from the HUD star count.
 * OnEnable resets the visible state and stamps StartTime. Update then reveals the title, stars,
 * objectives, counters and return button one by one as real time passes each configured delay.
 */
using UnityEngine;

public class WidgetStrikeEnded : MenuWidget
{
	public GameObject	Title;
	public GUIStars Stars;
	
	public UISprite icnLeague;
	public UISprite icnLeftWing;
	public UISprite icnRightWing;
	public UILabel lblTitle;
   
	public UILabel lblLeaguePrize;
	public UILabel lblMissionLoot;
	public UILabel lblTotalMoney;
	public UILabel lblTrophyChange;
    
	public GameObject ObjectiveBomb;
	public GameObject ObjectiveSafe;
	public GameObject ObjectiveLeague;
	public GameObject BombCross;
	public GameObject BombTick;
	public GameObject SafeCross;
	public GameObject SafeTick;
	public GameObject LeagueCross;
	public GameObject LeagueTick;
 
	public string strVictory;
	public string strDefeat;
	
	public UIButton btnReturnToBase;
	public GameObject ReturnToBaseEffect;
	public UISprite sprBackBegin;
    
	public float delayTitle;
	public AnimationCurve curveTitle;
	/// <summary>
	/// Chosen in SetData from the victory or defeat clip, then played by Update when the title
	/// first appears.
	/// </summary>
	private AudioClip audTitle;
	public AudioClip audTitleVictory;
	public AudioClip audTitleDefeat;
	public AudioClip audFinish;
	public float delayStars;
	public float delayObjectvies;
	public AnimationCurve curveObjectives;
	public float intervalObjectvies;
	public float delayMissionLoot;
	public float delayLeaguePrize;
	public float delayTotalMoney;
	public float delayTrophy;
	public float delayEnableReturnToBase;
   
	public ParticleSystem ParticleBack;
	public Color colVictory;
	public Color colDefeat;
		
	private UIWidget 		MainContainer;
   
	private AudioSource MyAudioSource1;
	private AudioSource MyAudioSource2;
	private AudioSource CoinAudioSource;
    
	/// <summary>
	/// Real-time stamp taken in OnEnable. Every delay in Update is measured from it, so the reveal
	/// sequence restarts each time the widget is enabled.
	/// </summary>
	private float StartTime;
    
	/// <summary>
	/// Displayed values that Update eases toward their targets. OnEnable zeroes them so each
	/// counter animates up from 0.
	/// </summary>
	private float tempTotalMinusPrize;
	private float tempLeaguePrize;
	private float tempTotalMoney;
	private float tempTrophy;
       
	/// <summary>
	/// Snapshot fields filled in SetData and passed to the finish request.
	/// </summary>
	private uint primWeapAmmo;
	private uint secWeapAmmo;

	private short primEquiptCount;
	private short secEquiptCount;		
	
	private byte kevlarPercent;
 
	private byte fstBotID;
	private byte secBotID;
	private byte thrBotID;
	
	private byte fstBotLvl;
	private byte secBotLvl;
	private byte thrBotLvl;

	private short fstBotHealth;
	private short secBotHealth;
	private short thrBotHealth;
	
	private byte BombDiffused;
	private byte SafeBroken;
	private byte HeadShotEnemies;
	private byte KilledEnemies;
	private byte TotalEnemies;
	private byte BonusGathered;
    
	/// <summary>
	/// LootMoney, TotalMoney, Percent and TrophyChange come back from the finish request; SetData
	/// derives LeaguePrize and TotalMinusPrize from them.
	/// </summary>
	private int Percent;
	private int LeaguePrize;
	private int LootMoney;
	private int TotalMinusPrize;
	private int TotalMoney;
	private int TrophyChange;

	/// <summary>
	/// Caches the container used for fading and three AudioSources by component order: index 0
	/// plays the title clip, 1 the finish clip and 2 the coin ticking. The object therefore needs
	/// at least three AudioSource components in that order.
	/// </summary>
	private void Start ()
	{
		MainContainer = transform.FindChild("Main Container").GetComponent<UIWidget>();
				
		MyAudioSource1 = GetComponents<AudioSource>()[0];
		MyAudioSource2 = GetComponents<AudioSource>()[1];

		CoinAudioSource = GetComponents<AudioSource>()[2];
	}
	
	/// <summary>
	/// Hides every staged element and disables the return button so Update can reveal each one
	/// again. Update's activeInHierarchy checks rely on this reset to replay the title and finish
	/// sounds.
	/// </summary>
	private void OnEnable ()
	{
		sprBackBegin.alpha = 1;
		btnReturnToBase.isEnabled = false;
		btnReturnToBase.gameObject.SetActive (false);
		
		Title.SetActive (false);
		Stars.gameObject.SetActive (false);
		ObjectiveBomb.SetActive (false);
		ObjectiveSafe.SetActive (false);
		ObjectiveLeague.SetActive (false);

		tempLeaguePrize = 0;
		tempTotalMinusPrize = 0;
		tempTotalMoney = 0;
		tempTrophy = 0;
		
		StartTime = RealTime.time;
		
		lblLeaguePrize.text = "0";
		lblMissionLoot.text = "0";
		lblTotalMoney.text = "0";
		lblTrophyChange.text = "0";
		
	}
	
	/// <summary>
	/// Reports the strike result and configures the result visuals. It must run before Update reads
	/// TotalMoney, LeaguePrize and TrophyChange.
	/// </summary>
	protected override void SetData (string serializedData)
	{
		base.SetData (serializedData);
		sprBackBegin.alpha = 1;

		// The weapon slots in ExtraInfo[0] index weaponOrder. Each weapon's count is ammo plus
		// bulletsLeft, so 60 and 12 give 72.
		WeaponBehavior primWeapon = PlayerAssets.Me.WeaponsComponent.weaponOrder[Manager.Client.ExtraInfo[0].WeaponSlot1].GetComponent<WeaponBehavior> ();
		WeaponBehavior secWeapon = PlayerAssets.Me.WeaponsComponent.weaponOrder[Manager.Client.ExtraInfo[0].WeaponSlot2].GetComponent<WeaponBehavior> ();
		primWeapAmmo = (uint)(primWeapon.ammo + primWeapon.bulletsLeft);
		secWeapAmmo = (uint)(secWeapon.ammo + secWeapon.bulletsLeft);

		ServerClientCommon.ClientExtraInfo myExtraInfo = Manager.Client.ExtraInfo[0];
		// An equipment slot of 0 means none. Otherwise the slot is a 1-based index, so slot 3
		// reads Equipments[2].
		if (myExtraInfo.EquiptSlot1 != 0) {
			primEquiptCount = Manager.Client.Equipments[myExtraInfo.EquiptSlot1 - 1].Count;
		} else
			primEquiptCount = 0;
		if (myExtraInfo.EquiptSlot2 != 0) {
			secEquiptCount = Manager.Client.Equipments[myExtraInfo.EquiptSlot2 - 1].Count;
		} else
			secEquiptCount = 0;
		
		// Scaled by 100 and truncated by the byte cast, so 0.756 becomes 75.
		kevlarPercent = (byte)(PlayerAssets.Me.FPSPlayerComponent.KevlarPercent.Value * 100);
		
		// Reads exactly three bots, so StrikerBots needs at least three entries.
		fstBotID = (byte)Manager.StrikerBots[0].BotID;
		secBotID = (byte)Manager.StrikerBots[1].BotID;
		thrBotID = (byte)Manager.StrikerBots[2].BotID;

		fstBotLvl = (byte)Manager.StrikerBots[0].BotLevel;
		secBotLvl = (byte)Manager.StrikerBots[1].BotLevel;
		thrBotLvl = (byte)Manager.StrikerBots[2].BotLevel;
		
		fstBotHealth = (short)Manager.StrikerBots[0].HitPoints.Value;
		secBotHealth = (short)Manager.StrikerBots[1].HitPoints.Value;
		thrBotHealth = (short)Manager.StrikerBots[2].HitPoints.Value;
		
		// From strike widget
		WidgetStrike widgetStrike = GUIControl.Me.StrikeHUD;
		BombDiffused = (byte)(widgetStrike.BombDiffused ? 1 : 0);
		SafeBroken = (byte)(widgetStrike.SafeBroked ? 1 : 0);
		HeadShotEnemies = (byte)widgetStrike.HeadShotedEnemies.Value;
		KilledEnemies = (byte)widgetStrike.KilledEnemies.Value;
		TotalEnemies = (byte)widgetStrike.TotalEnemies.Value;
		BonusGathered = (byte)widgetStrike.BonusGathered.Value;
		
		// A ClientID of -2 selects SendRequest_AtckSPFin, which takes the mission number instead
		// of bot levels and the bonus count and returns no trophy change, so TrophyChange is set
		// to 0. Any other id uses SendRequest_AtckMPFin.
		if (Manager.Opponent.ClientID == -2) {
			Manager.Session.SendRequest_AtckSPFin (primWeapAmmo, secWeapAmmo, primEquiptCount, secEquiptCount, kevlarPercent,
				fstBotID, secBotID, thrBotID, fstBotHealth, secBotHealth, thrBotHealth, 
				BombDiffused, SafeBroken, HeadShotEnemies, KilledEnemies, TotalEnemies, (byte)GUIControl.Me.SinglePlayerMissionInfo.MissionNo, out LootMoney, out TotalMoney);
			TrophyChange = 0;
		} else {
			Manager.Session.SendRequest_AtckMPFin (primWeapAmmo, secWeapAmmo, primEquiptCount, secEquiptCount, kevlarPercent,
				fstBotID, secBotID, thrBotID, fstBotLvl, secBotLvl, thrBotLvl, fstBotHealth, secBotHealth, thrBotHealth, 
				BombDiffused, SafeBroken, HeadShotEnemies, KilledEnemies, TotalEnemies, BonusGathered, out Percent, out LootMoney, out TotalMoney, out TrophyChange);
		}

		// The league comes from the current trophy count. Its Category picks the sprite, so
		// category 4 gives "rank 4", and its PrizeMoney is used on victory.
		int currentLeagueNo = ServerClientCommon.Database.TrophyToLeague (Manager.Client.Trophy);
		ServerClientCommon.Database.LeagueData leagueData = ServerClientCommon.Database.Leagues [currentLeagueNo];
		icnLeague.spriteName = string.Format ("rank {0}", leagueData.Category);
      
		// Fewer than 3 stars counts as defeat; 3 or more is victory.
		if (widgetStrike.Stars.StarCount < 3) {
			// Defeat
			LeaguePrize = 0;
			lblTitle.text = strDefeat;
			audTitle = audTitleDefeat;
            
			icnLeftWing.spriteName = icnRightWing.spriteName = "wing Defeat";
			ParticleBack.startColor = colDefeat;
			
			// Defeat lowers difficulty by 10% with MinDifficulty as the floor, so 1.0 becomes 0.9.
			// Victory raises it by 5% up to MaxDifficulty, so 1.0 becomes 1.05.
			Manager.Me.DynamicDifficulty = Mathf.Max (Manager.Me.DynamicDifficulty * 0.9f, Manager.Me.MinDifficulty);
		} else {	// Victory
			// With ClientID -2 no league prize is paid, even on victory.
			if (Manager.Opponent.ClientID == -2) {
				LeaguePrize = 0;
			} else {
				LeaguePrize = leagueData.PrizeMoney;
			}
			lblTitle.text = strVictory;
			audTitle = audTitleVictory;
			ParticleBack.startColor = colVictory;
            
			icnLeftWing.spriteName = icnRightWing.spriteName = "wing Victory";
			Manager.Me.DynamicDifficulty = Mathf.Min (Manager.Me.DynamicDifficulty * 1.05f, Manager.Me.MaxDifficulty);
		}
		// The mission loot shown excludes the league prize, so TotalMoney 1500 and LeaguePrize 500
		// give 1000.
		TotalMinusPrize = TotalMoney - LeaguePrize;
      
		// Each objective shows exactly one of its tick or cross. The league objective is ticked
		// only with exactly 3 stars.
		if (widgetStrike.BombDiffused) {
			BombCross.SetActive (false); 
			BombTick.SetActive (true);
		} else {
			BombCross.SetActive (true); 
			BombTick.SetActive (false);
		}
		if (widgetStrike.SafeBroked) {
			SafeCross.SetActive (false); 
			SafeTick.SetActive (true);
		} else {
			SafeCross.SetActive (true); 
			SafeTick.SetActive (false);
		}
		if (widgetStrike.Stars.StarCount == 3) {
			LeagueCross.SetActive (false); 
			LeagueTick.SetActive (true);
		} else {
			LeagueCross.SetActive (true); 
			LeagueTick.SetActive (false);
		}
   	
    
   }

   // Update is called once per frame
   private void Update ()
   {
      // Container opacity follows the base widget's ShowPercent every frame, even before the
      // splash-screen return.
      base.Update ();
		MainContainer.alpha = ShowPercent;

		if (Manager.IsOnSplashScreen) {
			return;
		}

      Manager.Me.BackgroundMusic.Stop ();

      WidgetStrike widgetStrike = GUIControl.Me.StrikeHUD;
      
      // Seconds elapsed since OnEnable. Each block below starts once this exceeds its delay and
      // then runs every frame after.
      float time = RealTime.time - StartTime;
      if (time > delayTitle) {
         // Title scale follows curveTitle from the moment its delay passes. The sound plays only
         // on the frame the title is first activated.
         Title.transform.localScale = new Vector3 (1, 1, 1) * curveTitle.Evaluate (time - delayTitle);
            
         if (!Title.activeInHierarchy) {
            MyAudioSource1.clip = audTitle;
            MyAudioSource1.Play ();
            Title.SetActive (true);
         }
      }
      if (time > delayStars) {
         Stars.gameObject.SetActive (true);
         // The star count is copied from the HUD every frame once the stars are shown.
         Stars.StarCount = widgetStrike.Stars.StarCount;
      }
      // Objectives appear staggered. With delayObjectvies 2 and intervalObjectvies 0.3, the bomb,
      // safe and league entries start at 2, 2.3 and 2.6 seconds, each scaled by curveObjectives
      // from its own start.
      if (time > delayObjectvies) {
         ObjectiveBomb.transform.localScale = new Vector3 (1, 1, 1) * curveObjectives.Evaluate (time - delayObjectvies);
         ObjectiveBomb.SetActive (true);
      }
      if (time > delayObjectvies + intervalObjectvies) {
         ObjectiveSafe.transform.localScale = new Vector3 (1, 1, 1) * curveObjectives.Evaluate (time - delayObjectvies - intervalObjectvies);
         ObjectiveSafe.SetActive (true);
      }
      if (time > delayObjectvies + 2 * intervalObjectvies) {
         ObjectiveLeague.transform.localScale = new Vector3 (1, 1, 1) * curveObjectives.Evaluate (time - delayObjectvies - 2 * intervalObjectvies);
         ObjectiveLeague.SetActive (true);
      }
      if (time > delayMissionLoot) {
         // The coin sound starts while the gap to the target exceeds 10 and the source is idle.
         if (TotalMinusPrize - tempTotalMinusPrize > 10 && !CoinAudioSource.isPlaying) {
            CoinAudioSource.Play ();
         }
         // Mathf.Lerp with 15 * deltaTime closes a fixed share of the remaining gap each frame. At
         // 60 fps that share is about 25%, so 0 toward 1000 shows 250, then 437, then 578. A frame
         // longer than 1/15 s clamps t to 1 and jumps straight to the target.
         tempTotalMinusPrize = Mathf.Lerp (tempTotalMinusPrize, TotalMinusPrize, 15 * RealTime.deltaTime);
         lblMissionLoot.text = string.Format ("{0:N0}", tempTotalMinusPrize);
      }
      if (time > delayLeaguePrize) {
         if (LeaguePrize - tempLeaguePrize > 10 && !CoinAudioSource.isPlaying) {
            CoinAudioSource.Play ();
         }
         tempLeaguePrize = Mathf.Lerp (tempLeaguePrize, LeaguePrize, 15 * RealTime.deltaTime);
         lblLeaguePrize.text = string.Format ("{0:N0}", tempLeaguePrize);
      }
      if (time > delayTotalMoney) {
         if (TotalMoney - tempTotalMoney > 10 && !CoinAudioSource.isPlaying) {
            CoinAudioSource.Play ();
         }
         tempTotalMoney = Mathf.Lerp (tempTotalMoney, TotalMoney, 15 * RealTime.deltaTime);
         lblTotalMoney.text = string.Format ("{0:N0}", tempTotalMoney);
      }
      // The trophy counter eases at rate 5, three times slower than the money counters, and uses a
      // gap above 1 for the coin sound.
      if (time > delayTrophy) {
         if (TrophyChange - tempTrophy > 1 && !CoinAudioSource.isPlaying) {
            CoinAudioSource.Play ();
         }
         tempTrophy = Mathf.Lerp (tempTrophy, TrophyChange, 5 * RealTime.deltaTime);
            
         lblTrophyChange.text = string.Empty;
         // Only positive changes get an explicit plus; negative values carry their own minus sign
         // from the N0 format.
         if (TrophyChange > 0) {
            lblTrophyChange.text = "+";
         }
         lblTrophyChange.text += string.Format ("{0:N0}", tempTrophy);
      }
      // The finish sound, effect and button fire once, because the button stays active after this
      // frame until OnEnable hides it again.
      if (time > delayEnableReturnToBase) {
         if (!btnReturnToBase.gameObject.activeInHierarchy) {
            MyAudioSource2.clip = audFinish;
            MyAudioSource2.Play ();
            
            // Turning the effect off and then on runs its disable and enable handlers again, which
            // restarts it.
            ReturnToBaseEffect.SetActive (false);
            ReturnToBaseEffect.SetActive (true);
            
            btnReturnToBase.gameObject.SetActive (true);
            btnReturnToBase.isEnabled = true;
				
         }
      }
   }
   
	/// <summary>
	/// Returns to the main base section with no extra data.
	/// </summary>
	public void GoHome_Clicked ()
	{
		GUIControl.Me.GoToSection (GUIControl.SECTION.LoadMainBase, string.Empty);
	}
}
