/*
 * Drives the in-battle HUD. Enabling the widget resets the mission counters and lays out the zoom
 * and reload buttons for auto or manual trigger. It then schedules PrepareForBattle and
 * StartBattle through Invoke, which move the game mode from PrepareStrike to Strike. SetData
 * places minimap icons for towers, bomb, safe and bots, and shows the equipment buttons. Update
 * slides the edge containers in with ShowPercent, tints the timer, eases the money label, turns
 * the minimap around the player and plays queued bonus and money effects one at a time.
 * UpdateGUIInfo hides icons for dead or inactive units and counts BattleTime down to
 * PrepareToFinishBattle, which opens StrikeEnd a second later.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayerData;
using ServerClientCommon;

public class WidgetStrike : MenuWidget
{
	[Header("MainHud --------------------------------")]
	public UILabel lblTime;
	public UILabel lblMoney;
	public UILabel lblHealth;
	public UILabel lblArmor;
	public GUIStars Stars;
    public UISprite icnShoot;
    public UISprite icnZoom;
    public UISprite icnReload;
    /// <summary>
    /// Each Rect carries anchor offsets, not geometry: x is the left, width the right, y the bottom
    /// and height the top absolute anchor.
    /// </summary>
    public Rect ZoomAnchorAutoTrigger;
    public Rect ZoomAnchorManTrigger;
    public Rect ReloadAnchorAutoTrigger;
    public Rect ReloadAnchorManTrigger;
    public GUITowerIndicator BombIndicator;
	public GUITowerIndicator SafeIndicator;
	
	public UISprite icnWeapon;
	public UILabel lblWeaponName;
	public UILabel lblAmmo;
	public UILabel lblAmmoRemaining;
	public UISprite icnInfAmmo;
	public UIProgressBar prgAmmo;
	
	public UIButton btnEquipt1;
	public UIButton btnEquipt2;
	public UISprite icnEquipt1;
	public UISprite icnEquipt2;
	public UILabel lblEquipt1Ammo;
	public UILabel lblEquipt2Ammo;

	public AnimationCurve TimeColorAnimation;
	public float TimeAnimSpeedMltplyr;
	public float TimeAnimAmountMltplyr;
	public Color colDefaultTime;
	public Color colWarningTime;
	public Color colCriticalTime;

	
	/// <summary>
	/// Read as whole seconds; a value of 125 shows as 02:05.
	/// </summary>
	internal SafeRAM.SafeInt BattleTime=new SafeRAM.SafeInt(0);
	internal SafeRAM.SafeInt MissionMoney=new SafeRAM.SafeInt(0);
	
	internal SafeRAM.SafeInt TotalEnemies=new SafeRAM.SafeInt(0);
	internal SafeRAM.SafeInt KilledEnemies=new SafeRAM.SafeInt(0);
	internal SafeRAM.SafeInt HeadShotedEnemies=new SafeRAM.SafeInt(0);
	internal SafeRAM.SafeInt BonusGathered=new SafeRAM.SafeInt(0);
	
	
	internal bool BombDiffused=false;
	internal bool SafeBroked=false;
	internal bool AllEnemiesKilled=false;
	public enum BonusID
	{
		HeadShot,
		StarCollected,
		BombDiffused,
		SafeBroken,
		BonusGoldGathered,
	}

	/// <summary>
	/// Set once finishing starts; while true, Update fades the background music toward silence.
	/// </summary>
	bool PrepareToFinish=false;
	/// <summary>
	/// Shown money value, which eases toward MissionMoney each frame so the label counts up instead
	/// of jumping.
	/// </summary>
	float TempMissionMoney=0;


	AudioSource MyAudioSource1;
	AudioSource MyAudioSource2;
	AudioSource MoneyAudioSource;
	AudioSource BonusAudioSource;
	
	WidgetOpponentBase.OppBaseData oppBase;
	[Header("Minimap --------------------------------")]
	public UISprite icnPlayer;
	public UIWidget BaseMap;
	public UITexture BaseTexture;
	public GUIOppBaseTower SampleEnemyIcon;
	public GUIOppBaseTower SampleBombIcon;
	public GUIOppBaseTower SampleSafeIcon;
	public GUIOppBaseTower SampleBotIcon;
	/// <summary>
	/// Indexed by tower slot, the same index used for Manager.Opponent.Towers and
	/// Manager.DefendTowers.
	/// </summary>
	GUIOppBaseTower[] EnemyIcons=new GUIOppBaseTower[CONSTANTS.ClientTowersCnt];
	GUIOppBaseTower[] BotIcons=new GUIOppBaseTower[3];

	UIWidget LeftContainer;
	UIWidget RightContainer;
	UIWidget MainContainer;
	UIWidget BottomContainer;
	UIWidget TopContainer;

	/// <summary>
	/// Anchor offsets captured from the layout in Start; Update scales them by ShowPercent to slide
	/// the containers in.
	/// </summary>
	int InitValueLeft;
	int InitValueRight;
	int InitValueBottom;
	int InitValueTop;

    [Header("Progress --------------------------------")]
    public GUIStrikeProgress Progress;

    [Header("Bonus Effects --------------------------------")]
    public GUIBonusEffect SampleBonusEffect;
    public GUIMoneyEffect SampleMoneyEffect;

	class BonusEffect
	{
		public BonusID ID;
		
		public BonusEffect(BonusID id)
		{
			ID=id;
		}
	}
	
	class MoneyEffect
	{
		public SafeRAM.SafeInt Money=new SafeRAM.SafeInt(0);

		public MoneyEffect(int money)
		{
			Money.Value=money;
		}
	}
	
	/// <summary>
	/// Effects wait here until the shared sample effect is free, so rapid events play one after
	/// another instead of overwriting each other.
	/// </summary>
	Queue<BonusEffect> BonusEffects=new Queue<BonusEffect>();
	Queue<MoneyEffect> MoneyEffects=new Queue<MoneyEffect>();

    [Header("Equipments Samples --------------------------------")]
	public GameObject SampleFragGerenade;
	public GameObject SampleSmokeGerenade;
	
	void Start()
	{
		// FindChild returns null when no child has that name, and GetComponent would then throw,
		// so these child names must exist.
		LeftContainer=transform.FindChild("Left Container").GetComponent<UIWidget>();
		RightContainer=transform.FindChild("Right Container").GetComponent<UIWidget>();
		BottomContainer=transform.FindChild("Bottom Container").GetComponent<UIWidget>();
		MainContainer=transform.FindChild("Main Container").GetComponent<UIWidget>();
		TopContainer=transform.FindChild("Top Container").GetComponent<UIWidget>();
		
		InitValueLeft=LeftContainer.rightAnchor.absolute;
		InitValueRight=RightContainer.leftAnchor.absolute;
		InitValueBottom=BottomContainer.topAnchor.absolute;
		InitValueTop=TopContainer.bottomAnchor.absolute;
		
		// The samples are switched on before cloning so the clones start active, then switched off
		// below so only the clones show.
		SampleEnemyIcon.gameObject.SetActive(true);
		SampleBotIcon.gameObject.SetActive(true);
		
		for(int i=0;i<CONSTANTS.ClientTowersCnt;i++)
		{
			GameObject obj=Instantiate(SampleEnemyIcon.gameObject,SampleEnemyIcon.transform.localPosition,SampleEnemyIcon.transform.rotation) as GameObject;
			obj.transform.SetParent(SampleEnemyIcon.transform.parent);
			obj.transform.localScale=SampleEnemyIcon.transform.localScale;
			// Zero is only a start value; the real spot is set later through Position.
			obj.transform.localPosition=Vector3.zero;
			
			GUIOppBaseTower tower=obj.GetComponent<GUIOppBaseTower>();
			EnemyIcons[i]=tower;
		}
		
		for(int i=0;i<3;i++)
		{
			GameObject obj=Instantiate(SampleBotIcon.gameObject,SampleBotIcon.transform.localPosition,SampleBotIcon.transform.rotation) as GameObject;
			obj.transform.SetParent(SampleBotIcon.transform.parent);
			obj.transform.localScale=SampleBotIcon.transform.localScale;
			obj.transform.localPosition=Vector3.zero;
			
			GUIOppBaseTower tower=obj.GetComponent<GUIOppBaseTower>();
			BotIcons[i]=tower;
		}
		
		SampleEnemyIcon.gameObject.SetActive(false);
		SampleBotIcon.gameObject.SetActive(false);
		SampleFragGerenade.gameObject.SetActive(false);
		SampleSmokeGerenade.gameObject.SetActive(false);
		
		// Needs at least four AudioSource components in this order: two general sources, then the
		// money source, then the bonus source.
		MyAudioSource1=GetComponents<AudioSource>()[0];
		MyAudioSource2=GetComponents<AudioSource>()[1];
		
		MoneyAudioSource=GetComponents<AudioSource>()[2];
		BonusAudioSource=GetComponents<AudioSource>()[3];
	}

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
		
		// RegionID counts from 1, so region 1 reads OpponentBases[0].
		oppBase=GUIControl.Me.FindSection<WidgetOpponentBase>(GUIControl.SECTION.OppBase).OpponentBases[Manager.Opponent.RegionID-1];
		BaseTexture.mainTexture=oppBase.Texture;
		
		for(int tID=0;tID<CONSTANTS.ClientTowersCnt;tID++)
		{
			EnemyIcons[tID].gameObject.SetActive(false);
			ClientTower tower=Manager.Opponent.Towers[tID];
			// Empty slots (ID 0) and virtual towers keep their icon hidden.
			if(tower.ID==0 || ((tower.ExtraFlags&ClientTower.ClientTowerFlags.VirtualTower )==ClientTower.ClientTowerFlags.VirtualTower))continue;
			EnemyIcons[tID].gameObject.SetActive(true);
			// Tower positions run 0..10000 across the base image, so X = 5000 lands in the middle
			// of OppImageRect horizontally; world Z maps to the image's y.
			EnemyIcons[tID].Position=new Vector2(
				oppBase.OppImageRect.xMin+tower.Position.X/10000.0f*oppBase.OppImageRect.width,
				oppBase.OppImageRect.yMin+tower.Position.Z/10000.0f*oppBase.OppImageRect.height);
		}
		
		SampleBombIcon.gameObject.SetActive(true);
		SampleBombIcon.Position=new Vector2(
			oppBase.OppImageRect.xMin+Manager.Opponent.ExtraInfo[0].BombPos.X/10000.0f*oppBase.OppImageRect.width,
			oppBase.OppImageRect.yMin+Manager.Opponent.ExtraInfo[0].BombPos.Z/10000.0f*oppBase.OppImageRect.height);
		
		SampleSafeIcon.gameObject.SetActive(true);
		SampleSafeIcon.Position=new Vector2(
			oppBase.OppImageRect.xMin+Manager.Opponent.ExtraInfo[0].SafePos.X/10000.0f*oppBase.OppImageRect.width,
			oppBase.OppImageRect.yMin+Manager.Opponent.ExtraInfo[0].SafePos.Z/10000.0f*oppBase.OppImageRect.height);
		
		// Bot icons show only for bots that are active in the scene.
		for(int bID=0;bID<Manager.StrikerBots.Length;bID++)
		{
			BotIcons[bID].gameObject.SetActive(false);
			if(Manager.StrikerBots[bID].gameObject.activeInHierarchy)
			{
				BotIcons[bID].gameObject.SetActive(true);
			}
		}
		
		// A slot value of 0 means empty. Otherwise it is a 1-based equipment ID, so ID 3 reads
		// Equipments[2] and uses the sprite "Equipt 3".
		if(Manager.Client.ExtraInfo[0].EquiptSlot1!=0)
		{
			btnEquipt1.gameObject.SetActive(true);
			icnEquipt1.spriteName=string.Format("Equipt {0}",Manager.Client.ExtraInfo[0].EquiptSlot1);
			lblEquipt1Ammo.text=string.Format("{0:N0}",Manager.Client.Equipments[Manager.Client.ExtraInfo[0].EquiptSlot1-1].Count);
		}
		else btnEquipt1.gameObject.SetActive(false);
		
		if(Manager.Client.ExtraInfo[0].EquiptSlot2!=0)
		{
			btnEquipt2.gameObject.SetActive(true);
			icnEquipt2.spriteName=string.Format("Equipt {0}",Manager.Client.ExtraInfo[0].EquiptSlot2);
			lblEquipt2Ammo.text=string.Format("{0:N0}",Manager.Client.Equipments[Manager.Client.ExtraInfo[0].EquiptSlot2-1].Count);
		}
		else btnEquipt2.gameObject.SetActive(false);
    }

	/// <summary>
	/// Queues the visual effect and records the outcome. HeadShot only queues; BonusGathered is set
	/// to 1, not counted up.
	/// </summary>
	public void ShowBonusEffect(BonusID id)
	{
		BonusEffects.Enqueue(new BonusEffect(id));

		switch(id)
		{
		case BonusID.BombDiffused:
			BombDiffused=true;break;
		case BonusID.SafeBroken:
			SafeBroked=true;break;
		case BonusID.StarCollected:
			Stars.StarCount++;break;
		case BonusID.BonusGoldGathered:
			BonusGathered.Value=1;break;
			
		}
	}
	
	public void ShowMoneyEffect(int money)
	{
		MoneyEffects.Enqueue(new MoneyEffect(money));
	}

    void OnEnable()
    {
		// While the splash screen is up, nothing is scheduled or reset.
		if(Manager.IsOnSplashScreen)return;
        // PrepareForBattle runs 0.05 s later, and StartBattle follows 1.5 s after that.
        Invoke("PrepareForBattle", 0.05f);
		
		if(Manager.AutoTrigger)
		{
			icnShoot.gameObject.SetActive(false);

            icnZoom.leftAnchor.absolute = (int)ZoomAnchorAutoTrigger.x;
            icnZoom.rightAnchor.absolute = (int)ZoomAnchorAutoTrigger.width;
            icnZoom.bottomAnchor.absolute = (int)ZoomAnchorAutoTrigger.y;
            icnZoom.topAnchor.absolute = (int)ZoomAnchorAutoTrigger.height;

            icnReload.leftAnchor.absolute = (int)ReloadAnchorAutoTrigger.x;
            icnReload.rightAnchor.absolute = (int)ReloadAnchorAutoTrigger.width;
            icnReload.bottomAnchor.absolute = (int)ReloadAnchorAutoTrigger.y;
            icnReload.topAnchor.absolute = (int)ReloadAnchorAutoTrigger.height;
		}
		else
		{
			icnShoot.gameObject.SetActive(true);

            icnZoom.leftAnchor.absolute = (int)ZoomAnchorManTrigger.x;
            icnZoom.rightAnchor.absolute = (int)ZoomAnchorManTrigger.width;
            icnZoom.bottomAnchor.absolute = (int)ZoomAnchorManTrigger.y;
            icnZoom.topAnchor.absolute = (int)ZoomAnchorManTrigger.height;

            icnReload.leftAnchor.absolute = (int)ReloadAnchorManTrigger.x;
            icnReload.rightAnchor.absolute = (int)ReloadAnchorManTrigger.width;
            icnReload.bottomAnchor.absolute = (int)ReloadAnchorManTrigger.y;
            icnReload.topAnchor.absolute = (int)ReloadAnchorManTrigger.height;
		}

		MissionMoney.Value=0;
		Stars.StarCount=0;
		BombDiffused=false;
		SafeBroked=false;
		PrepareToFinish=false;

		TotalEnemies.Value=0;
		// Only active defend towers count as enemies.
		foreach(DefendTower enemyTower in Manager.DefendTowers)
		{
			if(enemyTower.gameObject.activeInHierarchy)TotalEnemies.Value++;
		}

		KilledEnemies.Value=0;

		HeadShotedEnemies.Value=0;

		BonusGathered.Value=0;
		AllEnemiesKilled=false;

		
		TempMissionMoney=0;
		

		lblMoney.text="0";
		lblTime.color=colDefaultTime;

		BombIndicator.gameObject.SetActive(true);
		SafeIndicator.gameObject.SetActive(true);

		// With no active enemy, a star is awarded at once and the kill condition is marked as met.
		bool noEnemy=true;
		foreach(DefendTower enemyTower in Manager.DefendTowers)
		{
			if(enemyTower.gameObject.activeInHierarchy){noEnemy=false;break;}
		}
		if(noEnemy)
		{
			TotalEnemies.Value=KilledEnemies.Value=0;
            GUIControl.Me.StrikeHUD.ShowBonusEffect(BonusID.StarCollected);
			GUIControl.Me.StrikeHUD.AllEnemiesKilled=true;
		}
    }

	void PrepareForBattle()
	{
		Manager.GameMode=Manager.GameMODE.PrepareStrike;
		PlayerAssets.Me.WeaponsComponent.SelectFirstWeapon();
		Invoke("StartBattle",1.5f);
	}

	void StartBattle()
	{
		Manager.GameMode=Manager.GameMODE.Strike;
	}
	
	public override void UpdateGUIInfo()
	{
		base.UpdateGUIInfo();

		for(int tID=0;tID<CONSTANTS.ClientTowersCnt;tID++)
		{
			// This uses the same slot index as EnemyIcons, so a tower's icon goes away once its
			// bot is dead.
			if(Manager.DefendTowers[tID].TerroristBot.IsDead)
			{
				EnemyIcons[tID].gameObject.SetActive(false);
			}
		}

		// SpecialTowers[0] backs the bomb icon and [1] the safe icon; each icon hides once its
		// object is inactive.
		if(!Manager.SpecialTowers[0].gameObject.activeInHierarchy){SampleBombIcon.gameObject.SetActive(false);}
		if(!Manager.SpecialTowers[1].gameObject.activeInHierarchy){SampleSafeIcon.gameObject.SetActive(false);}
		for(int bID=0;bID<Manager.StrikerBots.Length;bID++)
		{
			if(Manager.StrikerBots[bID].IsDead)
			{
				BotIcons[bID].gameObject.SetActive(false);
			}
		}

		// The time is formatted before the decrement, so 75 shows 01:15 on this tick.
		lblTime.text=string.Format("{0:D2}:{1:D2}",BattleTime.Value/60,BattleTime.Value%60);
		
		// The clock runs only in Strike mode and stops once three stars are held. Reaching zero
		// switches the mode to FinishedStrike, which ends the countdown, so finishing is triggered
		// once from here.
		if(Manager.GameMode==Manager.GameMODE.Strike && Stars.StarCount!=3)
		{
			BattleTime.Value--;
			if(BattleTime.Value<=0)
			{
				PrepareToFinishBattle();
			}	
		}
		
	}

	public void PrepareToFinishBattle()
	{
		// Also public, so battle logic elsewhere can end the strike early; the section change
		// waits 1 s.
		PrepareToFinish=true;
		Manager.GameMode=Manager.GameMODE.FinishedStrike;
		Invoke("FinishBattle",1);
	}

	public void FinishBattle()
	{
		GUIControl.Me.GoToSection(GUIControl.SECTION.StrikeEnd,string.Empty);
	}

	public void btnChangeWeapon_Clicked()
	{
		PlayerAssets.Me.InputComponent.selectNextPress=true;
	}
	
	public void btnZoom_Clicked()
	{
            PlayerAssets.Me.InputComponent.zoomHold = !PlayerAssets.Me.InputComponent.zoomHold;
	}
	
	public void btnCrouch_Clicked()
	{
		PlayerAssets.Me.InputComponent.crouchHold=!PlayerAssets.Me.InputComponent.crouchHold;
	}


	public void btnReload_Clicked()
	{
		PlayerAssets.Me.InputComponent.reloadPress=true;
	}

	public void btnGo_Clicked()
	{
		PlayerAssets.Me.InputComponent.teamMovePress=true;
	}

	public void btnEquipt1_Clicked()
	{
		LaunchEquipment(Manager.Client.ExtraInfo[0].EquiptSlot1);
	}

	public void btnEquipt2_Clicked()
	{
		LaunchEquipment(Manager.Client.ExtraInfo[0].EquiptSlot2);
	}
	
	void LaunchEquipment(byte equiptID)
	{
		// equiptID is 1-based into the client's Equipments but indexes Database.Equipments
		// directly. With no items left, the method returns with no effect.
		ClientEquipment equipment=Manager.Client.Equipments[equiptID-1];
		Database.EquiptData equiptData=Database.Equipments[equiptID];
		if(equipment.Count<=0)return;
		
		switch(equiptID)
		{
		case (byte)EquipmentDB.Frag__Grenade:
			Transform myTrans=PlayerAssets.Me.FPSCamera.transform;
			// The frag spawns one unit ahead of the camera, thrown forward at 20 units/s. The
			// integer overload of Random.Range gives it a spin of 10..49 on each axis.
			GameObject fg=Instantiate(SampleFragGerenade,myTrans.position+myTrans.forward,SampleFragGerenade.transform.rotation) as GameObject;
			fg.gameObject.SetActive(true);
			Rigidbody fgBody=fg.GetComponent<Rigidbody>();
			fgBody.velocity=myTrans.forward*20;
			fgBody.angularVelocity=new Vector3(UnityEngine.Random.Range(10,50),UnityEngine.Random.Range(10,50),UnityEngine.Random.Range(10,50));
			break;
		case (byte)EquipmentDB.Smoke__Gerenade:
			break;
		default:
			AndroidPlugin.LogError("Unknown Equipment");
			break;
		}
		
		// The count drops for any ID that gets past the check, not only for frag. Both labels are
		// refreshed because both slots may hold the same ID.
		Manager.Client.Equipments[equiptID-1].Count--;
		if(Manager.Client.ExtraInfo[0].EquiptSlot1!=0)lblEquipt1Ammo.text=string.Format("{0:N0}",Manager.Client.Equipments[Manager.Client.ExtraInfo[0].EquiptSlot1-1].Count);
		if(Manager.Client.ExtraInfo[0].EquiptSlot2!=0)lblEquipt2Ammo.text=string.Format("{0:N0}",Manager.Client.Equipments[Manager.Client.ExtraInfo[0].EquiptSlot2-1].Count);
	}

	void Update()
	{
		base.Update();
		
		// Each container keeps its width and slides from off-screen: with InitValueLeft 200 and
		// ShowPercent 0.5, the left anchor is -100 and the right anchor 100.
		LeftContainer.leftAnchor.absolute=(int)(InitValueLeft*(ShowPercent-1));
		LeftContainer.rightAnchor.absolute=(int)(InitValueLeft*ShowPercent);
		RightContainer.leftAnchor.absolute=(int)(InitValueRight*ShowPercent);
		RightContainer.rightAnchor.absolute=(int)(InitValueRight*(ShowPercent-1));
		
		BottomContainer.bottomAnchor.absolute=(int)(InitValueBottom*(ShowPercent-1));
		BottomContainer.topAnchor.absolute=(int)(InitValueBottom*ShowPercent);
		TopContainer.bottomAnchor.absolute=(int)(InitValueTop*ShowPercent);
		TopContainer.topAnchor.absolute=(int)(InitValueTop*(ShowPercent-1));
		
		MainContainer.alpha=ShowPercent;

		// At 10 s or less the timer pulses toward the critical color, and at 30 s or less toward
		// the warning color. The pulse strength comes from the curve at time times speed, scaled
		// by the amount multiplier. Above 30 s the color stays as last set, which OnEnable resets
		// to the default.
		if(BattleTime.Value<=10)
		{
			lblTime.color=Color.Lerp(colDefaultTime,colCriticalTime,TimeColorAnimation.Evaluate(Time.time*TimeAnimSpeedMltplyr)*TimeAnimAmountMltplyr);
		}
		else if(BattleTime.Value<=30)
		{
			lblTime.color=Color.Lerp(colDefaultTime,colWarningTime,TimeColorAnimation.Evaluate(Time.time*TimeAnimSpeedMltplyr)*TimeAnimAmountMltplyr);
		}
		
		// Everything below needs the player object and the opponent base, and oppBase stays null
		// until SetData runs.
		if(PlayerAssets.Me==null || oppBase==null)return;
		

		if(PrepareToFinish)
		{
			Manager.Me.BackgroundMusic.volume=Mathf.Lerp(Manager.Me.BackgroundMusic.volume,0,5*RealTime.deltaTime);
		}

		
		// The factor 5 times deltaTime closes part of the gap each frame, about 10% at 0.02 s. The
		// N0 format rounds the shown value.
		TempMissionMoney=Mathf.Lerp(TempMissionMoney,MissionMoney.Value,RealTime.deltaTime*5);	
		lblMoney.text=string.Format("{0:N0}",TempMissionMoney);
		
		// World x and z are normalised against this rect to 0..1, then mapped into OppImageRect,
		// like the tower positions in SetData.
		Rect mapArea=LevelManager.Me.LOSPlane.RealRect;
		
		for(int bID=0;bID<Manager.StrikerBots.Length;bID++)
		{
			if(BotIcons[bID].gameObject.activeInHierarchy)
			{
				BotIcons[bID].Position=new Vector2(
					oppBase.OppImageRect.xMin+(Manager.StrikerBots[bID].transform.position.x-mapArea.xMin)/mapArea.width*oppBase.OppImageRect.width,
					oppBase.OppImageRect.yMin+(Manager.StrikerBots[bID].transform.position.z-mapArea.yMin)/mapArea.height*oppBase.OppImageRect.height);
				
				// The yaw is negated because the icon's z rotation turns the opposite way from
				// world yaw.
				BotIcons[bID].transform.localEulerAngles=new Vector3(0,0,-Manager.StrikerBots[bID].transform.eulerAngles.y);
			}
		}
		
		
		Vector3 playerPos=PlayerAssets.Me.playerObj.transform.position;
		
		float ratioX=(playerPos.x-mapArea.xMin)/mapArea.width;
		float ratioY=(playerPos.z-mapArea.yMin)/mapArea.height;
		
		// The player's spot on the image becomes a pixel offset inside BaseMap; with a unit image
		// rect, ratios of 0.5 and a 400x400 map, it is (200,200).
		float finalX=(oppBase.OppImageRect.xMin+ratioX*oppBase.OppImageRect.width)*BaseMap.width;
		float finalY=(oppBase.OppImageRect.yMin+ratioY*oppBase.OppImageRect.height)*BaseMap.height;
		float angle=PlayerAssets.Me.playerObj.transform.localEulerAngles.y;
		
		float toRad=angle*Mathf.Deg2Rad;
		// The offset is turned by the player's yaw, and the map is moved by its negative. This
		// keeps the player's spot at the map parent's origin while the map turns with the heading;
		// at yaw 0 the map moves to (-200,-200).
		float resultX=finalX*Mathf.Cos(toRad)-finalY*Mathf.Sin(toRad);
		float resultY=finalX*Mathf.Sin(toRad)+finalY*Mathf.Cos(toRad);
		
		BaseMap.transform.localEulerAngles=new Vector3(0,0,angle);
		BaseMap.transform.localPosition=new Vector3(-resultX,-resultY,0);
		
		
		// A new effect starts only when the sample effect is idle. Money is added to MissionMoney
		// only when its effect shows, so the label rises in step with the popups.
		if(BonusEffects.Count!=0 && !SampleBonusEffect.IsActive)
        {
            SampleBonusEffect.Show(BonusEffects.Dequeue().ID);
			
			if(!BonusAudioSource.isPlaying)BonusAudioSource.Play();
		}
		
		if(MoneyEffects.Count!=0 && !SampleMoneyEffect.IsActive)
        {
			MoneyEffect money = MoneyEffects.Dequeue();
			SampleMoneyEffect.Show(money.Money.Value);
			MissionMoney.Value+=money.Money.Value;
			
			if(!MoneyAudioSource.isPlaying)MoneyAudioSource.Play();
		}

		if(UpdateOnSecond)
		{
			UpdateGUIInfo();
		}
	}
}
