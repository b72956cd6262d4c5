/*
 * Runs the client's lifecycle from one persistent scene object. It opens a UDP session to the game
 * server, then logs in or registers with stored credentials, then builds tower and striker-bot
 * objects from sample templates. It also switches between the player's own base and an opponent's
 * base. Datagrams arrive on a socket callback and are handed to the static Session, while
 * Session.Process runs on a 0.2 s repeating timer on the main thread. LoadMainBase or
 * LoadOpponentBase starts a scene load; Update polls it for the current GUI section and calls
 * MainBaseLoadingIsDone or OppBaseLoadingIsDone when it finishes, which set GameMode and place
 * towers.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

using ServerClientCommon;
using System.Net.Sockets;
using System.Net;

using Soomla;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Manager : MonoBehaviour
{
	/// <summary>
	/// Static instance, assigned in Awake, so it is only valid once this component has awoken.
	/// </summary>
	public static Manager Me;
	
	[Header("MUST BE OFF BEFORE RELEASE")]
	public bool DeleteAll;
	public bool DebugMode;
	public bool HideTutorial;
	public ATTACK_MODE AttackWhome;
	[Header("Manual Recovery")]
	public bool ManualRecovery;
	[Header("Manual Entry")]
	public bool ManualEntry;
	/// <summary>
	/// Used only when DebugMode and ManualEntry are both on; it then replaces the stored client ID
	/// before login.
	/// </summary>
	public int ManualID;
	public int ManualCode;
	[Header("Server")]
	public bool LocalServer;
	public bool TestServer;
	public string TestServerAddress = "127.0.0.1";

	[System.NonSerialized]
	public static bool SuspeciousUser = false;

	[Header("Network -----------------------------")]
	public string ServerAddress = "127.0.0.1";
	/// <summary>
	/// Passed to CRC16.MakeTable in ConnectToServer, so the table is built before the session sends
	/// or receives anything.
	/// </summary>
	public ushort Polynomial = 40961;
	/// <summary>
	/// Seconds between pings, and also the delay before the first ping, as both InvokeRepeating
	/// arguments use it.
	/// </summary>
	public float PingTime = 120;

	private bool CoolDownFinished;
	private float TouchCooldownTimer;
	/// <summary>
	/// Added to the current real time in Awake to set TouchCooldownTimer.
	/// </summary>
	public float TouchCooldownDuration = 600;

	public static GameClient Client;
	public static GameClient[] EmbedClients;
	public static GameClient Opponent;
	private UdpClient UdpManager;
	private IPEndPoint ServerIP;
	public static ServerClientCommon.GameSession Session;
	/// <summary>
	/// Guards ProcessTimer_Tick. If Session.Process throws, the flag stays false and every later
	/// tick skips processing.
	/// </summary>
	bool LastProcessIsFinished = true;

	public static bool IsOnSplashScreen = true;
	public static int ServerClientTimeDifference = 0;
	[Header("Game ------------------------------")]
	public GameObject[] DontDestroyList;
	/// <summary>
	/// Seconds from CONSTANTS.BeginingOfTime to local now, plus the server offset, minus 5. For
	/// example, 1000 s elapsed with an offset of 30 gives 1025.
	/// </summary>
	public static int CurrentTimeRough { get { return (int)((System.DateTime.Now - CONSTANTS.BeginingOfTime).TotalSeconds) + ServerClientTimeDifference - 5; } }
	public static GameMODE GameMode = GameMODE.Build;
	public static bool UsrChangedRegion = false;
	public GUITutorial Tutotial;
	/// <summary>
	/// Each asset's text becomes one GameClient in EmbedClients, at the same index, via
	/// LoadEmbedClient.
	/// </summary>
	public TextAsset[] EmbedClientTextAssets;
	public float MinDifficulty = 0.8f;
	public float MaxDifficulty = 1.5f;
	internal float DynamicDifficulty = 1f;
	internal float BackgroundMusicMaxVolume;
	public float AmbientMaxVolume = 0.1f;
	internal AudioSource AmbientAudio;
	internal AudioSource BackgroundMusic;

	[Header("Performance -----------------------")]
	internal static float FPS = 50;

	[Header("BuildTime -------------------------")]
	public DefendTower SampleDefendTower;
	public SpecialTower SampleSpecialTower;
	public SpecialForceCurrencyEvents CurrencyEvents;
	public static DefendTower[] DefendTowers;
	public static SpecialTower[] SpecialTowers;
	public AudioClip MenuMusicClip;
	public AudioClip OppBaseMusicClip;

	[Header("Strike ----------------------------")]
	public PlayerAssets PlayerAssetsComponent;
	public Ironsights IronsightsComponent;
	public GameObject StrikeTeamParent;
	public BotStriker SampleStrikerBot;
	public BonusGold BonusGoldItem;
	public static BotStriker[] StrikerBots;
	/// <summary>
	/// Holds three entries, one per bot in StrikerBots. OppBaseLoadingIsDone indexes StrikerBots by
	/// this array's length, so both lengths must match.
	/// </summary>
	public static int[] StrikerTeamID = new int[3];
	public static ClientBuildingPos AttackPointPos;
	public static bool AutoTrigger = true;

	[Header("GUI -------------------------------")]
	public GameObject SampleTowerOverlayEffect;
	public GameObject SampleDefenderHealth;
	public GameObject SampleSpecialTowerOverlayEffect;
	public GameObject SampleSouleBotOverlayEffect;
	/// <summary>
	/// Divisor for the packet share of splash progress. With LoadPacketsWeight and AsyncOpsWeight
	/// summing to 1, the bar tops out at 1.
	/// </summary>
	public int LoadPacketCnt = 10;
	public float LoadPacketsWeight = 0.5f;
	public float AsyncOpsWeight = 0.5f;
	[NonSerialized]
	public bool AllDataGatheredFromServer;
	AsyncOperation AsyncOpLevel;
	AsyncOperation AsyncOpSoule;
	internal int LoadPacketNo;
	public float GUIVolume = 0.8f;

	[Header("Layers-----------------------------")]
	public LayerMask LayerDefault;
	public LayerMask LayerWorldCollision;
	public LayerMask LayerLOS;
	public LayerMask LayerTeamMove;
	public LayerMask LayerAutoTrigger;
	public LayerMask LayerPlayer;
	public LayerMask LayerShowcaseObjects;
	public LayerMask LayerNeuteralObjects;
	public LayerMask LayerDefendTeamBuildTime;
	public LayerMask LayerDefendTeamAttackTime;
	public LayerMask LayerStrikeTeamBuildTime;
	public LayerMask LayerStrikeTeamAttackTime;
	public LayerMask LayerBullet;
	public LayerMask RifleMask;
	public LayerMask SniperMask;

	[Header("Dictionary ------------------------")]
	public string DicError;
	public string DicInfo;
	public string DicWarning;

	public string DicAccountLocked;
	public string DicNoActiveSession;
	public string DicNewVersionAvailable;
	public string DicNoInternetConnection;
	public string DicNoServerConnection;
	public string DicOutOfSync;
	public string DicServerIsDown;
	public string DicServerIsUpgrading;
	public string DicWhereAreYou;
	public string DicUnknownProblem;

	public enum GameMODE
	{
		Build,
		PrepareStrike,
		Strike,
		FinishedStrike,
		Reply,
	}
	public enum ATTACK_MODE
	{
		Opponent,
		Self,
		Tutorial,
	}

	/// <summary>
	/// Sets the singleton before anything else, so components can reach it.
	/// </summary>
	void Awake()
	{
		Me = this;
		PlayerAssetsComponent.Initialize();
		// These objects survive single-mode scene loads, which LoadMainBase and LoadOpponentBase
		// both perform.
		foreach (var item in DontDestroyList)
			DontDestroyOnLoad(item);

		StrikeTeamParent.SetActive(false);
		// Creates two looping sources on this object, so ambient sound and music can play, stop
		// and swap clips independently.
		AmbientAudio = gameObject.AddComponent<AudioSource>();
		BackgroundMusic = gameObject.AddComponent<AudioSource>();
		AmbientAudio.playOnAwake = false;
		AmbientAudio.volume = AmbientMaxVolume;
		AmbientAudio.loop = true;
		BackgroundMusic.playOnAwake = false;
		BackgroundMusic.loop = true;
		BackgroundMusic.clip = MenuMusicClip;
		TouchCooldownTimer = RealTime.time + TouchCooldownDuration;
	}
	// Use this for initialization
	void Start()
	{

		NGUITools.soundVolume = GUIVolume;

		try
		{
			// On a connection error the method returns here. Ping, login, the tutorial reset, the
			// tower and bot pools and the embedded clients are then all skipped, and the static
			// arrays stay null.
			ConnectToServer(Polynomial);
		}
		catch (Exception ex)
		{
			AndroidPlugin.LogError(ex.Message);
			return;
		}
		InvokeRepeating("PingRoutine", PingTime, PingTime);
		// The stored ID and code are text, and int.Parse throws if either is not a plain integer.
		string clientID_txt = KeyValueStorage.GetValue("ClntID");
		string clientCode_txt = KeyValueStorage.GetValue("ClntCD");
		if (DebugMode && ManualEntry)
		{
			clientID_txt = ManualID.ToString();
			clientCode_txt = ManualCode.ToString();
		}
		if (!string.IsNullOrEmpty(clientID_txt))
		{
			Client.ClientID = int.Parse(clientID_txt);
		}
		else
		{
			// A missing stored ID marks a new client, which makes the branch below send a
			// registration request instead of a login.
			Client.ClientID = -1;//new client
		}
		// With no stored code, ClientCode keeps whatever value the new GameClient holds.
		if (!string.IsNullOrEmpty(clientCode_txt))
		{
			Client.ClientCode = int.Parse(clientCode_txt);
		}

		if (Client.ClientID == -1)
		{
			Session.SendRequest_UsrNew();
		}
		else
		{
			Session.SendRequest_UsrLogin();
		}

		Tutotial.gameObject.SetActive(false);
		foreach (var item in Tutotial.Steps)
		{
			item.gameObject.SetActive(false);
		}

		//invoke is better for responsibility
		InvokeRepeating("ProcessTimer_Tick", 00.2f, 00.2f);

		// The sample objects are templates only: they are hidden, and clones are parented under
		// the same parent as the sample.
		SampleDefendTower.gameObject.SetActive(false);
		SampleDefenderHealth.gameObject.SetActive(false);
		// There is one DefendTower per slot in Client.Towers, and slot i is passed to Initialize
		// so each object maps to the same index.
		DefendTowers = new DefendTower[Client.Towers.Length];
		for (int i = 0; i < DefendTowers.Length; i++)
		{
			GameObject obj = (Instantiate(SampleDefendTower.gameObject, Vector3.zero, Quaternion.identity) as GameObject);
			DefendTower tower = obj.GetComponent<DefendTower>();
			tower.transform.SetParent(SampleDefendTower.transform.parent);
			tower.Initialize(SampleTowerOverlayEffect, SampleDefenderHealth, i);
			DefendTowers[i] = tower;
		}

		SampleSpecialTower.gameObject.SetActive(false);
		// There are two special towers. MainBaseLoadingIsDone treats index 0 as the one with bomb
		// defaults and key "b#", and index 1 as the one with safe defaults and key "s#".
		SpecialTowers = new SpecialTower[2];
		for (int i = 0; i < SpecialTowers.Length; i++)
		{
			GameObject obj = (Instantiate(SampleSpecialTower.gameObject, Vector3.zero, Quaternion.identity) as GameObject);
			SpecialTower tower = obj.GetComponent<SpecialTower>();
			tower.transform.SetParent(SampleSpecialTower.transform.parent);
			tower.Initialize(SampleSpecialTowerOverlayEffect, (SpecialTower.SpecialTowerID)i);
			SpecialTowers[i] = tower;
		}

		SampleStrikerBot.gameObject.SetActive(false);
		StrikerBots = new BotStriker[3];
		for (int i = 0; i < StrikerBots.Length; i++)
		{
			GameObject obj = (Instantiate(SampleStrikerBot.gameObject, Vector3.zero, Quaternion.identity) as GameObject);
			BotStriker bot = obj.GetComponent<BotStriker>();
			bot.transform.SetParent(SampleStrikerBot.transform.parent);
			bot.Initialize(i);
			StrikerBots[i] = bot;
		}

		// Runs last in Start, after the server request has been sent, so EmbedClients is filled
		// only when the connection succeeded.
		LoadEmbedClients();
	}

	/// <summary>
	/// Replaces Client and Opponent with fresh objects, so any data held in them beforehand is
	/// lost.
	/// </summary>
	private void ConnectToServer(ushort polynomial)
	{
		Client = new GameClient();
		Client.AllocateAdditionalInfo();
		Opponent = new GameClient();
		Opponent.AllocateAdditionalInfo();
		CRC16.MakeTable(polynomial);
		UdpManager = new UdpClient();

		if(TestServer)
		{
			ServerIP = new IPEndPoint(IPAddress.Parse(TestServerAddress), CONSTANTS.Port);
		}
		else
		{
			ServerIP = new IPEndPoint(IPAddress.Parse(ServerAddress), CONSTANTS.Port);
		}
		// Connect fixes the default remote endpoint for the socket. BeginReceive then starts the
		// receive loop that DataRecieved keeps going.
		UdpManager.Connect(ServerIP);
		UdpManager.BeginReceive(DataRecieved, UdpManager);
		Session = new GameSession(UdpManager, 100);
		// The session wraps the same socket and is opened for the local Client.
		Session.Open(Client, -1);
	}
	private void DisconnectFromServer()
	{
		// After the socket closes, the null check in DataRecieved ends the receive loop without
		// starting another receive.
		UdpManager.Close();
	}

	private void PingRoutine()
	{
		Session.SendRequest_Ping();
	}

	/// <summary>
	/// Runs as an asynchronous socket callback rather than from Unity's frame loop. Each call hands
	/// one datagram to the session and then starts the next receive, so the loop keeps itself
	/// going.
	/// </summary>
	private void DataRecieved(IAsyncResult res)
	{
		if (res.AsyncState == UdpManager)
		{
			// Only a placeholder. EndReceive overwrites it with the sender's address.
			IPEndPoint RecieveIPEndPoiunt = new IPEndPoint(IPAddress.Any, CONSTANTS.Port);
			if (UdpManager.Client == null)
				return;
			try
			{
				byte[] RcvBuffer = UdpManager.EndReceive(res, ref RecieveIPEndPoiunt);
				Session.BufferRcvCommand(RcvBuffer);
			}
			catch (Exception ex)
			{
				// Errors from one datagram are logged and swallowed, so the receive below still
				// starts again.
				UnityEngine.Debug.LogError(ex.Message);
			}
		}
		// Starts the next receive even when the callback state is not this socket.
		UdpManager.BeginReceive(DataRecieved, UdpManager);
	}
	/// <summary>
	/// Called every 0.2 s on the main thread. It does nothing until a Session exists and is active.
	/// </summary>
	private void ProcessTimer_Tick()
	{
		if (LastProcessIsFinished)
		{
			if (Session == null || !Session.Active)
				return;
			LastProcessIsFinished = false;
			Session.Process();
			LastProcessIsFinished = true;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Progress polling depends on which GUI section is showing, and nothing runs while no
		// section is set.
		if (GUIControl.CurrentSection == null)
			return;

		switch (GUIControl.CurrentSection.Section)
		{
			case GUIControl.SECTION.SplashScreen:
				// All four conditions must hold, and the game must have run for more than 2
				// seconds, before the splash hands over to the main base.
				if (AllDataGatheredFromServer && AsyncOpLevel != null && AsyncOpLevel.isDone && AsyncOpSoule != null && AsyncOpSoule.isDone && Time.time > 2)
				{
					IsOnSplashScreen = false;
					MainBaseLoadingIsDone();
				}
				else
				{
					float percent_async_Level = 0;
					if (AsyncOpLevel != null)
						percent_async_Level = AsyncOpLevel.progress;
					float percent_async_Soule = 0;
					if (AsyncOpSoule != null)
						percent_async_Soule = AsyncOpSoule.progress;
					// For example, 5 of 10 packets at weight 0.5 gives 0.25. Level and Soule
					// progress of 0.9 and 0.5 average to 0.7, and at weight 0.5 give 0.35, for a
					// total of 0.6.
					float percent = ((float)LoadPacketNo / LoadPacketCnt) * LoadPacketsWeight +
									(percent_async_Level + percent_async_Soule) / 2 * AsyncOpsWeight ;
					GUIControl.Me.SplashScreen.SetPercent(percent);
				}
				break;
			case GUIControl.SECTION.Regions:
			// The region screen and the main-base loading screen share this handling.
			// MainBaseLoadingIsDone clears AsyncOpLevel, so this branch fires only once per load.
			case GUIControl.SECTION.LoadMainBase:
				if (AsyncOpLevel != null && AsyncOpSoule != null)
				{
					if (AsyncOpLevel.isDone && AsyncOpSoule.isDone)
					{
						MainBaseLoadingIsDone();
					}
					else
					{
						GUIControl.Me.LoadMainBaseScreen.SetPercent((AsyncOpLevel.progress + AsyncOpSoule.progress) / 2);
					}
				}
				break;
			case GUIControl.SECTION.LoadOpponentBase:
				if (AsyncOpLevel != null)
				{
					if (AsyncOpLevel.isDone)
					{
						OppBaseLoadingIsDone();
					}
					else
					{
						GUIControl.Me.LoadOppBaseScreen.SetPercent(AsyncOpLevel.progress);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Replaces the whole EmbedClients array, one entry per text asset.
	/// </summary>
	public void LoadEmbedClients()
	{
		EmbedClients = new GameClient[EmbedClientTextAssets.Length];
		for (int i = 0; i < EmbedClientTextAssets.Length; i++)
		{
			EmbedClients[i] = new GameClient();
			Serialize.LoadEmbedClientFromASCII(EmbedClients[i], EmbedClientTextAssets[i].text);
		}
	}

	/// <summary>
	/// Checks a preset base against the local player's Trophy band and returns false, changing
	/// nothing, if its count of real towers differs from the band's count. On a match it randomises
	/// tower levels in place within the band's range and returns true. For example, Trophy 620
	/// needs 6 towers and gives rifles and shotguns level 2 to 3, and pistols level 1 to 2.
	/// </summary>
	public bool EstimateEmbedClient(GameClient embedClient)
	{
		int minAttack = Client.Trophy;
		int towerCount = 0;
		int minRifleLevel = 1, maxRifleLevel = 1;
		int minShotgunLevel = 1, maxShotgunLevel = 1;
		int minPistolLevel = 1, maxPistolLevel = 1;
		int minSniperLevel = 1, maxSniperLevel = 1;
		int minMinigunLevel = 1, maxMinigunLevel = 1;
		// Bands step through trophy ranges, mostly 50 wide. Any negative value falls into the
		// first band, and 1150 or more falls into the last, where each minimum equals its maximum.
		if (minAttack < 100)
		{

			maxRifleLevel = 1;
			maxShotgunLevel = 1;
			towerCount = 3;
		}
		else if (minAttack < 200)
		{
			maxRifleLevel = 1;
			maxShotgunLevel = 2;
			towerCount = 3;
		}
		else if (minAttack < 250)
		{
			maxRifleLevel = 1;
			maxShotgunLevel = 2;
			towerCount = 4;
		}
		else if (minAttack < 300)
		{
			maxRifleLevel = 2;
			maxShotgunLevel = 2;
			towerCount = 4;
		}
		else if (minAttack < 350)
		{
			maxRifleLevel = 2;
			maxShotgunLevel = 2;
			towerCount = 5;
		}
		else if (minAttack < 400)
		{
			maxRifleLevel = 2;
			maxShotgunLevel = 3;
			towerCount = 5;
		}
		else if (minAttack < 450)
		{
			maxRifleLevel = 3;
			maxShotgunLevel = 3;
			towerCount = 5;
		}
		else if (minAttack < 500)
		{
			minShotgunLevel = 2;
			maxRifleLevel = 3;
			maxShotgunLevel = 3;
			towerCount = 5;
		}
		else if (minAttack < 550)
		{
			minShotgunLevel = 2;
			maxRifleLevel = 3;
			maxShotgunLevel = 3;
			maxPistolLevel = 1;
			towerCount = 6;
		}
		else if (minAttack < 600)
		{
			minRifleLevel = 2;
			minShotgunLevel = 2;
			maxRifleLevel = 3;
			maxShotgunLevel = 3;
			maxPistolLevel = 2;
			towerCount = 6;
		}
		else if (minAttack < 650)
		{
			minRifleLevel = 2;
			minShotgunLevel = 2;
			maxRifleLevel = 3;
			maxShotgunLevel = 3;
			maxPistolLevel = 2;
			towerCount = 6;
		}
		else if (minAttack < 700)
		{
			minRifleLevel = 2;
			minShotgunLevel = 2;
			maxRifleLevel = 3;
			maxShotgunLevel = 4;
			maxPistolLevel = 2;
			towerCount = 6;
		}
		else if (minAttack < 750)
		{
			minRifleLevel = 2;
			minShotgunLevel = 2;
			maxRifleLevel = 4;
			maxShotgunLevel = 4;
			maxPistolLevel = 2;
			towerCount = 6;
		}
		else if (minAttack < 800)
		{
			minRifleLevel = 2;
			minShotgunLevel = 2;
			maxRifleLevel = 4;
			maxShotgunLevel = 4;
			maxPistolLevel = 2;
			towerCount = 7;
		}
		else if (minAttack < 850)
		{
			minRifleLevel = 2;
			minShotgunLevel = 2;
			maxRifleLevel = 4;
			maxShotgunLevel = 4;
			maxPistolLevel = 3;
			towerCount = 7;
		}
		else if (minAttack < 900)
		{
			minRifleLevel = 2;
			minShotgunLevel = 2;
			minPistolLevel = 2;
			maxRifleLevel = 4;
			maxShotgunLevel = 4;
			maxPistolLevel = 3;
			towerCount = 7;
		}
		else if (minAttack < 950)
		{
			minRifleLevel = 2;
			minShotgunLevel = 2;
			minPistolLevel = 2;
			maxRifleLevel = 4;
			maxShotgunLevel = 4;
			maxPistolLevel = 3;
			towerCount = 8;
		}
		else if (minAttack < 1000)
		{
			minRifleLevel = 2;
			minShotgunLevel = 2;
			minPistolLevel = 2;
			maxRifleLevel = 5;
			maxShotgunLevel = 4;
			maxPistolLevel = 3;
			towerCount = 8;
		}
		else if (minAttack < 1050)
		{
			minRifleLevel = 3;
			minShotgunLevel = 2;
			minPistolLevel = 2;
			maxRifleLevel = 5;
			maxShotgunLevel = 4;
			maxPistolLevel = 3;
			towerCount = 8;
		}
		else if (minAttack < 1100)
		{
			minRifleLevel = 3;
			minShotgunLevel = 2;
			minPistolLevel = 3;
			maxRifleLevel = 5;
			maxShotgunLevel = 4;
			maxPistolLevel = 3;
			towerCount = 8;
		}
		else if (minAttack < 1150)
		{
			minRifleLevel = 3;
			minShotgunLevel = 3;
			minPistolLevel = 3;
			maxRifleLevel = 5;
			maxShotgunLevel = 4;
			maxPistolLevel = 3;
			towerCount = 8;
		}
		else
		{
			minRifleLevel = 5;
			minShotgunLevel = 4;
			minPistolLevel = 3;
			maxRifleLevel = 5;
			maxShotgunLevel = 4;
			maxPistolLevel = 3;
			towerCount = 8;
		}

		// Counts only slots that hold a tower with a level above zero.
		int true_towerCount = 0;
		foreach (var tower in embedClient.Towers)
		{
			if (tower.ID != ClientTowerID.NoTower && tower.Level > 0)
				true_towerCount++;
		}
		if (true_towerCount != towerCount)
			return false;

		// Random.Range with int arguments excludes its upper bound, so each maximum gets +1.
		// Sniper and Minigun keep both bounds at 1, so they always get level 1.
		for (int i = 0; i < embedClient.Towers.Length; i++)
		{
			if (embedClient.Towers[i].ID == ClientTowerID.Rifle)
				embedClient.Towers[i].Level = (byte)UnityEngine.Random.Range(minRifleLevel, maxRifleLevel + 1);
			else if (embedClient.Towers[i].ID == ClientTowerID.Shotgun)
				embedClient.Towers[i].Level = (byte)UnityEngine.Random.Range(minShotgunLevel, maxShotgunLevel + 1);
			else if (embedClient.Towers[i].ID == ClientTowerID.Pistol)
				embedClient.Towers[i].Level = (byte)UnityEngine.Random.Range(minPistolLevel, maxPistolLevel + 1);
			else if (embedClient.Towers[i].ID == ClientTowerID.Sniper)
				embedClient.Towers[i].Level = (byte)UnityEngine.Random.Range(minSniperLevel, maxSniperLevel + 1);
			else if (embedClient.Towers[i].ID == ClientTowerID.Minigun)
				embedClient.Towers[i].Level = (byte)UnityEngine.Random.Range(minMinigunLevel, maxMinigunLevel + 1);
		}
		return true;
	}

	/// <summary>
	/// Loads Soule in single mode, which unloads the current scenes, and then adds the region level
	/// scene on top. For example, RegionID 2 loads "Level2". Update picks up both operations.
	/// </summary>
	public void LoadMainBase()
	{
		AsyncOpSoule = SceneManager.LoadSceneAsync("Soule");
		AsyncOpLevel = SceneManager.LoadSceneAsync(String.Format("Level{0}", Client.RegionID), LoadSceneMode.Additive);
		Resources.UnloadUnusedAssets();
	}
	/// <summary>
	/// Only the opponent's level scene is loaded, in single mode, so it replaces the loaded scenes;
	/// Update waits on AsyncOpLevel alone.
	/// </summary>
	public void LoadOpponentBase()
	{
		AsyncOpLevel = SceneManager.LoadSceneAsync(String.Format("Level{0}", Opponent.RegionID));
		Resources.UnloadUnusedAssets();
	}

	void MainBaseLoadingIsDone()
	{
		if (!HideTutorial)
			Tutotial.Continue(true);
		int attackerID = -1;
		// Holds the attacker ID of the last defence log already shown, so the popup appears once
		// per new attack.
		string attackerID_txt = KeyValueStorage.GetValue("LateDefLogID");
		if (!string.IsNullOrEmpty(attackerID_txt))
		{
			attackerID = int.Parse(attackerID_txt);
		}
		// Reads DefenceLogs[0], so the array needs at least one entry. An attacker ID of -1 shows
		// nothing.
		if (attackerID != Client.DefenceLogs[0].AttackerClientID && Client.DefenceLogs[0].AttackerClientID != -1)
		{
			GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.DefendLogPopup, string.Empty);
			KeyValueStorage.SetValue("LateDefLogID", Client.DefenceLogs[0].AttackerClientID.ToString());
		}

		GameMode = GameMODE.Build;
		RenderSettings.fog = true;
		GUIControl.Me.TopWidget.gameObject.SetActive(true);
		LevelManager.Me.gameObject.SetActive(true);
		StrikeCoverManager.Me.gameObject.SetActive(false);
		StrikeTeamParent.gameObject.SetActive(false);
		BonusGoldItem.gameObject.SetActive(false);

		// After a region change, saved layouts are read back from key-value storage. A tower key
		// "t#region#index" holds X#Y#Z#rotation#flags. For example, "10#0#-4#2#1" places the tower
		// at (10,0,-4), turned 2 rotation units. Values that fail to parse throw.
		if (UsrChangedRegion)
		{
			for (int i = 0; i < DefendTowers.Length; i++)
			{
				string strLoc = KeyValueStorage.GetValue(string.Format("t#{0}#{1}", Client.RegionID, i));
				if (!string.IsNullOrEmpty(strLoc))
				{
					string[] arrloc = strLoc.Split('#');
					ClientBuildingPos loc;
					loc.X = short.Parse(arrloc[0]);
					loc.Y = short.Parse(arrloc[1]);
					loc.Z = short.Parse(arrloc[2]);
					DefendTowers[i].GridToPosition(loc);
					DefendTowers[i].transform.localEulerAngles = new Vector3(0, byte.Parse(arrloc[3]) * DefendTower.RotationUnit, 0);
					Client.Towers[i].Rotation = byte.Parse(arrloc[3]);
					Client.Towers[i].ExtraFlags = (ClientBuildingExtraFlags)(byte.Parse(arrloc[4]));
				}
			}
			string strLoc1 = KeyValueStorage.GetValue(string.Format("b#{0}", Client.RegionID));
			if (!string.IsNullOrEmpty(strLoc1))
			{
				string[] arrloc = strLoc1.Split('#');
				ClientBuildingPos loc;
				loc.X = short.Parse(arrloc[0]);
				loc.Y = short.Parse(arrloc[1]);
				loc.Z = short.Parse(arrloc[2]);
				SpecialTowers[0].GridToPosition(loc);
			}
			string strLoc2 = KeyValueStorage.GetValue(string.Format("s#{0}", Client.RegionID));
			if (!string.IsNullOrEmpty(strLoc2))
			{
				string[] arrloc = strLoc2.Split('#');
				ClientBuildingPos loc;
				loc.X = short.Parse(arrloc[0]);
				loc.Y = short.Parse(arrloc[1]);
				loc.Z = short.Parse(arrloc[2]);
				SpecialTowers[1].GridToPosition(loc);
			}


			UsrChangedRegion = false;
			// The flag is cleared before the server is told about the new region.
			Session.SendRequest_RgnChng(Client.RegionID);
		}

		// Server data is applied to every tower before positions are checked. The checks below
		// then move invalid towers into inventory and put special towers back at the region
		// defaults.
		for (int i = 0; i < DefendTowers.Length; i++)
		{
			DefendTowers[i].LoadDataFromServer(GameMODE.Build);
		}
		for (int i = 0; i < SpecialTowers.Length; i++)
		{
			SpecialTowers[i].LoadDataFromServer(GameMODE.Build);
		}

		bool somethingChanged = false;
		for (int i = 0; i < DefendTowers.Length; i++)
		{
			if (!DefendTowers[i].IsPositionCorrect)
			{
				DefendTowers[i].MoveToInventory();
				somethingChanged = true;
			}
		}
		if (!SpecialTowers[0].IsPositionCorrect)
		{
			ClientBuildingPos loc;
			loc.X = ServerClientCommon.Database.Regiondata.DefaultBombX[(int)Client.RegionID];
			loc.Y = ServerClientCommon.Database.Regiondata.DefaultBombY[(int)Client.RegionID];
			loc.Z = ServerClientCommon.Database.Regiondata.DefaultBombZ[(int)Client.RegionID];
			SpecialTowers[0].GridToPosition(loc);
			somethingChanged = true;
		}
		if (!SpecialTowers[1].IsPositionCorrect)
		{
			ClientBuildingPos loc;
			loc.X = ServerClientCommon.Database.Regiondata.DefaultSafeX[(int)Client.RegionID];
			loc.Y = ServerClientCommon.Database.Regiondata.DefaultSafeY[(int)Client.RegionID];
			loc.Z = ServerClientCommon.Database.Regiondata.DefaultSafeZ[(int)Client.RegionID];
			SpecialTowers[1].GridToPosition(loc);
			somethingChanged = true;
		}
		// A correction sends the region-change request again. After a region change that also
		// needed correction, it is sent twice.
		if (somethingChanged)
		{
			Session.SendRequest_RgnChng(Client.RegionID);
		}

		SouleManager.Me.Player.Initialize(SampleSouleBotOverlayEffect);
		foreach (var item in SouleManager.Me.SouleBots)
		{
			item.Initialize(SampleSouleBotOverlayEffect);
		}

		// Clearing this stops Update from calling this method again on later frames.
		AsyncOpLevel = null;
		GUIControl.Me.LoadMainBaseScreen.SetPercent(100);
		// An opponent ID of -2 leads to the attack-init section instead of Home.
		if (Opponent.ClientID == -2)
		{
			GUIControl.Me.GoToSection(GUIControl.SECTION.AttackInit);
		}
		else
		{
			GUIControl.Me.GoToSection(GUIControl.SECTION.Home);
		}

		AmbientAudio.Stop();
		// Music is only started when it is not already playing, so returning to the base keeps the
		// current track running.
		if (!BackgroundMusic.isPlaying)
		{
			BackgroundMusic.clip = MenuMusicClip;
			BackgroundMusic.volume = BackgroundMusicMaxVolume;
			BackgroundMusic.Play();
		}
		if (GooglePlayManager.Me != null && GooglePlayManager.Me.SyncMeAfterEnterTheGame)
		{
			GUIControl.Me.GooglePlaySync.SyncPlayerData();
			GooglePlayManager.Me.SyncMeAfterEnterTheGame = false;
		}
	}
	/// <summary>
	/// Switches to the attack setup on the opponent's level: the build-time UI and LevelManager are
	/// hidden, and the strike team and covers are shown. Towers are loaded in Strike mode. Special
	/// towers fall back to the opponent region's defaults, and, unlike the main base, nothing is
	/// sent to the server.
	/// </summary>
	void OppBaseLoadingIsDone()
	{
		if (!HideTutorial)
			Tutotial.Continue(false);
		AndroidPlugin.Log(DynamicDifficulty.ToString());
		GameMode = GameMODE.PrepareStrike;
		RenderSettings.fog = false;
		GUIControl.Me.TopWidget.gameObject.SetActive(false);
		LevelManager.Me.gameObject.SetActive(false);
		StrikeTeamParent.gameObject.SetActive(true);
		StrikeCoverManager.Me.gameObject.SetActive(true);
		// Random.Range(0, 11) returns one of 11 integers, so bonus gold appears about 1 time in
		// 11, and never when the opponent ID is -2.
		if (Opponent.ClientID != -2 && UnityEngine.Random.Range(0, 11) == 3)
		{
			BonusGoldItem.gameObject.SetActive(true);
			BonusGoldItem.Reset();
			BonusGoldItem.transform.position = LevelManager.Me.BonusPoints[UnityEngine.Random.Range(0, LevelManager.Me.BonusPoints.Length)].transform.position;
		}
		else
		{
			BonusGoldItem.gameObject.SetActive(false);
		}

		// The player starts at the world position of the chosen attack point grid cell.
		PlayerAssets.Me.playerObj.transform.position = DefendTower.GridToWorld(AttackPointPos);

		StrikeCoverManager.Me.ResetCovers();

		for (int i = 0; i < DefendTowers.Length; i++)
		{
			DefendTowers[i].LoadDataFromServer(GameMODE.Strike);
		}
		for (int i = 0; i < SpecialTowers.Length; i++)
		{
			SpecialTowers[i].LoadDataFromServer(GameMODE.Strike);
		}
		if (!SpecialTowers[0].IsPositionCorrect)
		{
			ClientBuildingPos loc;
			loc.X = ServerClientCommon.Database.Regiondata.DefaultBombX[(int)Opponent.RegionID];
			loc.Y = ServerClientCommon.Database.Regiondata.DefaultBombY[(int)Opponent.RegionID];
			loc.Z = ServerClientCommon.Database.Regiondata.DefaultBombZ[(int)Opponent.RegionID];
			SpecialTowers[0].GridToPosition(loc);
		}
		if (!SpecialTowers[1].IsPositionCorrect)
		{
			ClientBuildingPos loc;
			loc.X = ServerClientCommon.Database.Regiondata.DefaultSafeX[(int)Opponent.RegionID];
			loc.Y = ServerClientCommon.Database.Regiondata.DefaultSafeY[(int)Opponent.RegionID];
			loc.Z = ServerClientCommon.Database.Regiondata.DefaultSafeZ[(int)Opponent.RegionID];
			SpecialTowers[1].GridToPosition(loc);
		}
		// Each of the three bots is reset with the team ID at its index.
		for (int i = 0; i < StrikerTeamID.Length; i++)
		{
			StrikerBots[i].Reset(StrikerTeamID[i]);
		}

		AsyncOpLevel = null;
		GUIControl.Me.LoadOppBaseScreen.SetPercent(100);
		GUIControl.Me.GoToSection(GUIControl.SECTION.StrikeBegin);

		PlayerAssets.Me.FPSPlayerComponent.LoadDataFromServer();
		PlayerAssets.Me.WeaponsComponent.Reset();
		AmbientAudio.Stop();
		// Both sources are stopped before their clips are swapped to the level's ambient and music
		// clips, and then restarted at their maximum volumes.
		BackgroundMusic.Stop();
		AmbientAudio.clip = LevelManager.Me.AmbientAudioClip;
		BackgroundMusic.clip = LevelManager.Me.BackgroundMusicClip;
		AmbientAudio.Play();
		AmbientAudio.volume = AmbientMaxVolume;
		BackgroundMusic.Play();
		BackgroundMusic.volume = BackgroundMusicMaxVolume;
	}
}
