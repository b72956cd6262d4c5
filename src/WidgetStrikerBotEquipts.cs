/*
 * Shows one striker bot's rank, weapon and kevlar levels and drives their upgrade buttons.
 * UpdateGUIInfo reads the texts and bot id from widgetData and has the session update the bot's
 * condition. It then sets icons, the lock state and button visibility from the client's striker
 * record and the bot database. The three upgrade handlers share one pattern. When Ready, they
 * check the next level against MaxUpgradeRegionLevels and its region before opening the upgrade
 * popup. When Healing they show a toast, and when the matching upgrade is running they open the
 * hurry popup. They re-render afterwards. Update slides the right container with ShowPercent and
 * re-renders when UpdateOnSecond is set.
 */
using UnityEngine;

public class WidgetStrikerBotEquipts : MenuWidget
{
	[Header ("LOCK")]
	public GameObject	ObjLock;
	public string LockString;
	public UILabel lblLockLevel;
	
	[Header ("Name & Description")]
	public UILabel lblBotName;
	public UILabel lblSpecialAbility;
	public UILabel lblDescription1;
	public UILabel lblDescription2;
	
	[Header ("Rank")]
	public UIButton btnRank;
	public UIButton btnBuy;
	public UISprite icnRankBig;
	public UILabel lblRankLevel;
	public UISprite icnRankLevel;
	public string strRankUpgradeTitle;
	public string strLastBotRankLevel;
	public string strLastBotRankLevelOfAll;
	public string strHurryRankMessageTitle;
	public string strHurryRankMessageContent;

	[Header ("Weapon")]
	public UIButton btnWeapon;
	public UISprite icnWeaponBig;
	public UILabel lbWeaponLevel;
	public UISprite icnWeaponLevel;
	public string strWeaponUpgradeTitle;
	public string strLastBotWeaponLevel;
	public string strLastBotWeaponLevelOfAll;
	public string strHurryWeaponMessageTitle;
	public string strHurryWeaponMessageContent;
	
	[Header ("Kevlar")]
	public UIButton btnKevlar;
	public UISprite icnKevlarBig;
	public UILabel lblKevlarLevel;
	public UISprite icnKevlarLevel;
	public string strKevlarUpgradeTitle;
	public string strLastBotKevlarLevel;
	public string strLastBotKevlarLevelOfAll;
	public string strHurryKevlarMessageTitle;
	public string strHurryKevlarMessageContent;

	[Header ("Upgrade")]
	public UIButton btnHurray;
	public GUIUpgradeBotEffect upgradeEffect;
	public UILabel lblUpgradeGoldAmount;

	[Header ("Health")]
	public string strHealthMustBeRestoredFirst;
	public string strHurryTherapyMessageTitle;
	public string strHurryTherapyMessageContent;
	
	/// <summary>
	/// The right panel and its starting left-anchor offset, captured in Start and used by Update to
	/// slide the panel.
	/// </summary>
	private UIWidget 	RightContainer;
	private int InitValueRight;
	
	/// <summary>
	/// Bot id from widgetData[3]. Client Strikers are indexed by BotID - 1 while
	/// Database.StrikerBots uses BotID itself, so bot 1 is Strikers[0] and StrikerBots[1].
	/// </summary>
	internal int BotID;

	void Start ()
	{
		RightContainer = transform.FindChild("Right Container").GetComponent<UIWidget> ();
		InitValueRight = RightContainer.leftAnchor.absolute;
	}

   public override void UpdateGUIInfo ()
   {
      base.UpdateGUIInfo ();
      // widgetData fields 0 to 2 are the ability and description texts, and field 3 is the bot id.
      lblSpecialAbility.text = widgetData[0];
      lblDescription1.text = widgetData[1];
      lblDescription2.text = widgetData[2];
      
      BotID = int.Parse (widgetData[3]);
      
      // The session updates the bot's condition first, so the checks below see its result.
      Manager.Session.Func_StrkUpdateCondition (BotID);
      
      ServerClientCommon.ClientStriker myStriker = Manager.Client.Strikers [BotID - 1];
      ServerClientCommon.Database.StrikerBotData botData = ServerClientCommon.Database.StrikerBots [BotID];
      
      lblBotName.text = GUIControl.PersianFix (botData.BotName);
		
      // Weapon Lvl
      int weaponLvl = myStriker.WeaponLvl;
      icnWeaponLevel.gameObject.SetActive (true);
      lbWeaponLevel.text = weaponLvl.ToString ();
      // The weapon sprite comes from the bot's WeaponID list indexed by weapon level, so level 2
      // with WeaponID[2] = 7 gives "weapon (7)".
      icnWeaponBig.spriteName = string.Format ("weapon ({0})", botData.WeaponID [weaponLvl]);
      
      // Kevlar Lvl
      int kevlarLvl = myStriker.KevlarLvl;
      icnKevlarLevel.gameObject.SetActive (true);
      lblKevlarLevel.text = kevlarLvl.ToString ();
      icnKevlarBig.spriteName = string.Format ("kevlar {0}", kevlarLvl);
      // The kevlar level badge is hidden at level 0 or below, while the big icon still uses
      // "kevlar 0".
      if (kevlarLvl <= 0) {
         icnKevlarLevel.gameObject.SetActive (false);
      }
      // A locked bot hides the rank and buy buttons, disables both upgrade buttons and level
      // badges, and shows lock text naming the region level at UnlockRegionLevel.
      if (myStriker.Condition == ServerClientCommon.ClientItemCondition.Locked) {
         btnRank.gameObject.SetActive (false);
			btnBuy.gameObject.SetActive(false);
         ObjLock.SetActive (true);

         icnWeaponLevel.gameObject.SetActive (false);
         icnKevlarLevel.gameObject.SetActive (false);
         btnWeapon.isEnabled = false;
         btnKevlar.isEnabled = false;
         btnHurray.gameObject.SetActive (false);
         upgradeEffect.gameObject.SetActive (false);
         lblSpecialAbility.gameObject.SetActive (true);
			lblDescription1.gameObject.SetActive (true);
			lblDescription2.gameObject.SetActive (true);
			lblLockLevel.text = string.Format (LockString, GUIControl.PersianFix (ServerClientCommon.Database.Regiondata.LevelNames[botData.UnlockRegionLevel]));
      } else {
			ObjLock.SetActive (false);
			
		   // Rank
			int rankLvl = myStriker.RankLvl;
			// With rank 0 the buy button replaces the rank button, and weapon and kevlar upgrades
			// stay disabled until the rank is above 0.
			if (rankLvl == 0) {
				btnRank.gameObject.SetActive (false);
				icnRankLevel.gameObject.SetActive(false);
				btnBuy.gameObject.SetActive(true);
				btnWeapon.isEnabled = false;
				btnKevlar .isEnabled = false;
			} else {
				btnBuy.gameObject.SetActive(false);
				btnRank.gameObject.SetActive (true);
				icnRankLevel.gameObject.SetActive(true);
				lblRankLevel.text = rankLvl.ToString ();
				icnRankBig.spriteName = string.Format ("rank {0}", rankLvl);
            
				btnWeapon.isEnabled = true;
				btnKevlar .isEnabled = true;
			}
         
         
         // Seconds left on the current timer: LastTime 1000 and CurrentTimeRough 940 give 60,
         // which TimeToGold turns into the displayed hurry cost.
         int totalRemainSeconds = myStriker.LastTime - Manager.CurrentTimeRough;
         switch (myStriker.Condition) {
         case ServerClientCommon.ClientItemCondition.Ready:
            btnHurray.gameObject.SetActive (false);
            upgradeEffect.gameObject.SetActive (false);
            lblSpecialAbility.gameObject.SetActive (true);
            lblDescription1.gameObject.SetActive (true);
            lblDescription2.gameObject.SetActive (true);
            break;
         // Every timed state shows the hurry button and hides the descriptions. The upgrade effect
         // moves onto the button being upgraded and that level badge is hidden, while Healing
         // turns the effect off again.
         case ServerClientCommon.ClientItemCondition.UpgradingRnk:
         case ServerClientCommon.ClientItemCondition.UpgradingWpn:
         case ServerClientCommon.ClientItemCondition.UpgradingKvl:
         case ServerClientCommon.ClientItemCondition.Healing:
            btnHurray.gameObject.SetActive (true);
            upgradeEffect.gameObject.SetActive (true);
            lblSpecialAbility.gameObject.SetActive (false);
            lblDescription1.gameObject.SetActive (false);
            lblDescription2.gameObject.SetActive (false);
            if (myStriker.Condition == ServerClientCommon.ClientItemCondition.UpgradingRnk) {
					icnRankLevel.gameObject.SetActive (false);
					upgradeEffect.transform.localPosition = btnRank.transform.localPosition;
            } else if (myStriker.Condition == ServerClientCommon.ClientItemCondition.UpgradingWpn) {
                icnWeaponLevel.gameObject.SetActive (false);
                upgradeEffect.transform.localPosition = btnWeapon.transform.localPosition;
            } else if (myStriker.Condition == ServerClientCommon.ClientItemCondition.UpgradingKvl) {
                icnKevlarLevel.gameObject.SetActive (false);
                upgradeEffect.transform.localPosition = btnKevlar.transform.localPosition;
            } else if (myStriker.Condition == ServerClientCommon.ClientItemCondition.Healing) {
                upgradeEffect.gameObject.SetActive (false);
            }
            lblUpgradeGoldAmount.text = string.Format ("{0:N0}", ServerClientCommon.Database.TimeToGold (totalRemainSeconds));
            break;
         // Any other condition keeps the settings made above.
         default:
            break;
         }
      }
   }
   
   /// <summary>
   /// On Ready it opens the upgrade popup if allowed; on Healing it shows a toast; during a rank
   /// upgrade it opens the hurry popup. Any other state only re-renders.
   /// </summary>
   public void btnUpgradeRank_Clicked ()
   {
      ServerClientCommon.ClientStriker myStriker = Manager.Client.Strikers [BotID - 1];
      ServerClientCommon.Database.StrikerBotData botData = ServerClientCommon.Database.StrikerBots [BotID];
      if (myStriker.Condition == ServerClientCommon.ClientItemCondition.Ready) {
         // The next level is RankLvl + 1. Once it reaches MaxUpgradeRegionLevels.Length there is
         // no higher level, so a length of 5 with RankLvl 4 gives 5 and the top-level toast.
         if (myStriker.RankLvl + 1 >= botData.MaxUpgradeRegionLevels.Length) {
            GUIControl.Me.ShowToast (strLastBotRankLevelOfAll, 1);
         } else {
            // MaxUpgradeRegionLevels holds a region number per level. Regions is read at that
            // number minus 1, while LevelNames is read at the number itself. The upgrade is
            // offered only when that region is Ready.
            if (Manager.Client.Regions [botData.MaxUpgradeRegionLevels [myStriker.RankLvl + 1] - 1].Condition != ServerClientCommon.ClientItemCondition.Ready) {
					GUIControl.Me.ShowToast (string.Format (strLastBotRankLevel, GUIControl.PersianFix (ServerClientCommon.Database.Regiondata.LevelNames [botData.MaxUpgradeRegionLevels [myStriker.RankLvl + 1]])), 1);
            } else {
               // The rank popup data carries only the bot id and "Rank"; the weapon and kevlar
               // popups also pass a title field.
               GUIControl.Me.ShowPopupMessage (GUIControl.POPUP.StrikerBotUpgrade, string.Format ("{0}#{1}", BotID, "Rank"));           
            }
         } 
      }  else if (myStriker.Condition == ServerClientCommon.ClientItemCondition.Healing) {
         GUIControl.Me.ShowToast (strHealthMustBeRestoredFirst, 1);
      } else if (myStriker.Condition == ServerClientCommon.ClientItemCondition.UpgradingRnk) {
         btnHurry_Clicked ();
      }
      // Re-renders after every branch, including the ones that only show a toast.
      UpdateGUIInfo();
   }

	public void btnUpgradeWeapon_Clicked ()
	{
		ServerClientCommon.ClientStriker myStriker = Manager.Client.Strikers [BotID - 1];
		ServerClientCommon.Database.StrikerBotData botData = ServerClientCommon.Database.StrikerBots [BotID];
		if (myStriker.Condition == ServerClientCommon.ClientItemCondition.Ready) {
			// Weapon levels are checked against the same MaxUpgradeRegionLevels table as rank,
			// using WeaponLvl + 1.
			if (myStriker.WeaponLvl + 1 >= botData.MaxUpgradeRegionLevels.Length) {
				GUIControl.Me.ShowToast (strLastBotWeaponLevelOfAll, 1);
			} else {
				if (Manager.Client.Regions [botData.MaxUpgradeRegionLevels [myStriker.WeaponLvl + 1] - 1].Condition != ServerClientCommon.ClientItemCondition.Ready) {
					GUIControl.Me.ShowToast (string.Format (strLastBotWeaponLevel, GUIControl.PersianFix (ServerClientCommon.Database.Regiondata.LevelNames [botData.MaxUpgradeRegionLevels [myStriker.WeaponLvl + 1]])), 1);
				} else {
					GUIControl.Me.ShowPopupMessage (GUIControl.POPUP.StrikerBotUpgrade, string.Format ("{0}#{1}#{2}", BotID, "Weapon", strWeaponUpgradeTitle) );
				}
			}  
		} else if (myStriker.Condition == ServerClientCommon.ClientItemCondition.Healing) {
			GUIControl.Me.ShowToast (strHealthMustBeRestoredFirst, 1);
		} else if (myStriker.Condition == ServerClientCommon.ClientItemCondition.UpgradingWpn) {
			btnHurry_Clicked ();
		}
		UpdateGUIInfo ();
	}

	public void btnUpgradeKevlar_Clicked ()
	{
		ServerClientCommon.ClientStriker myStriker = Manager.Client.Strikers [BotID - 1];
		ServerClientCommon.Database.StrikerBotData botData = ServerClientCommon.Database.StrikerBots [BotID];
		if (myStriker.Condition == ServerClientCommon.ClientItemCondition.Ready) {
			// Kevlar follows the weapon pattern with KevlarLvl + 1 and its own toast strings.
			if (myStriker.KevlarLvl + 1 >= botData.MaxUpgradeRegionLevels.Length) {
				GUIControl.Me.ShowToast (strLastBotKevlarLevelOfAll, 1);
			} else {
				if (Manager.Client.Regions [botData.MaxUpgradeRegionLevels [myStriker.KevlarLvl + 1] - 1].Condition != ServerClientCommon.ClientItemCondition.Ready) {
					GUIControl.Me.ShowToast (string.Format (strLastBotKevlarLevel, GUIControl.PersianFix (ServerClientCommon.Database.Regiondata.LevelNames [botData.MaxUpgradeRegionLevels [myStriker.KevlarLvl + 1]])), 1);
				} else {
					GUIControl.Me.ShowPopupMessage (GUIControl.POPUP.StrikerBotUpgrade, string.Format ("{0}#{1}#{2}", BotID, "Kevlar", strKevlarUpgradeTitle));
				}
			} 
		} else if (myStriker.Condition == ServerClientCommon.ClientItemCondition.Healing) {
			GUIControl.Me.ShowToast (strHealthMustBeRestoredFirst, 1);
		} else if (myStriker.Condition == ServerClientCommon.ClientItemCondition.UpgradingKvl) {
			btnHurry_Clicked ();
		}
		UpdateGUIInfo ();
	}

	/// <summary>
	/// Builds the SureToSpendGold popup for whichever timer is running. For a condition outside the
	/// four listed, the title and content stay empty but the popup still opens.
	/// </summary>
	public void btnHurry_Clicked ()
   {
      ServerClientCommon.ClientStriker myStriker = Manager.Client.Strikers [BotID - 1];
      
      string messageTitle = string.Empty;
      string messageContent = string.Empty;
      switch (myStriker.Condition) {
         case ServerClientCommon.ClientItemCondition.UpgradingRnk:
            messageTitle = strHurryRankMessageTitle;
            messageContent = strHurryRankMessageContent;
            break;
         case ServerClientCommon.ClientItemCondition.UpgradingWpn:
            messageTitle = strHurryWeaponMessageTitle;
            messageContent = strHurryWeaponMessageContent;
            break;
         case ServerClientCommon.ClientItemCondition.UpgradingKvl:
            messageTitle = strHurryKevlarMessageTitle;
            messageContent = strHurryKevlarMessageContent;
            break;
         case ServerClientCommon.ClientItemCondition.Healing:
            messageTitle = strHurryTherapyMessageTitle;
            messageContent = strHurryTherapyMessageContent;
            break;
      }     
      int totalRemainSeconds = myStriker.LastTime - Manager.CurrentTimeRough;
      // The popup data is five '#'-separated fields: title, content, the gold cost of the
      // remaining seconds, the action tag "StrikerBotHurry" and the bot id.
      GUIControl.Me.ShowPopupMessage (GUIControl.POPUP.SureToSpendGold, 
                                      string.Format ("{0}#{1}#{2}#{3}#{4}", 
                                                     messageTitle, 
                                                     messageContent, 
                                                     ServerClientCommon.Database.TimeToGold (totalRemainSeconds), 
                                                     "StrikerBotHurry",
                                                     BotID));
      // Re-renders only while the widget is active in the hierarchy; the upgrade handlers that
      // call this method re-render again afterwards.
      if (gameObject.activeInHierarchy) {
         UpdateGUIInfo ();
      }
   }
   
   /// <summary>
   /// Passes the bot id and then the displayed name, the order in which
   /// WidgetStrikerBotInfo.SetData reads widgetData.
   /// </summary>
   public void btnShowBotInfo_Clicked ()
   {
      GUIControl.Me.ShowPopupMessage (GUIControl.POPUP.StrikerBotInfo, 
                                      string.Format ("{0}#{1}", BotID, lblBotName.text));
   }
   
   // Update is called once per frame
   void Update ()
   {
      base.Update ();
		// Slides the panel while keeping its width. With InitValueRight 400 and ShowPercent 0.5
		// the anchors are 200 and -200, and at 1 they are 400 and 0, so right minus left stays
		// -400 apart from int truncation.
		RightContainer.leftAnchor.absolute = (int)(InitValueRight * ShowPercent);
		RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));

		// When the base UpdateOnSecond flag is set, re-renders so the hurry cost follows the
		// shrinking remaining time.
		if (UpdateOnSecond) {
         UpdateGUIInfo ();
      }
   }
}
