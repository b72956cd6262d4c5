/*
 * Shows a striker bot's 3D model and its attack, accuracy, health and therapy as numbers and bars.
 * SetData moves the bot's renderers to the showcase layer and places cam3DModel at the bot's
 * camera transform. btnOK_Clicked moves the renderers to the team-build layer before going back.
 */
using UnityEngine;

public class WidgetStrikerBotInfo : MenuWidget
{
   public Camera cam3DModel;
   public UILabel lblTitle;
   public UILabel lblAttack;
   public UIProgressBar prgAttack;
   public UILabel lblAccuracy;
   public UIProgressBar prgAccuracy;
   public UILabel lblHealth;
   public UIProgressBar prgHealth;
   public UILabel lblTherapy;
   public UIProgressBar prgTherapy;
   
	private UIWidget 	CenterContainer;
   
	void Start ()
	{
		CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget> ();
	}
	
   /// <summary>
   /// Set from widgetData[0] in SetData and -1 until then. Strikers and SouleBots are indexed by
   /// BotID - 1, the database by BotID.
   /// </summary>
   private int BotID = -1;
   protected override void SetData (string serializedData)
   {
      base.SetData (serializedData);
      
      BotID = int.Parse (widgetData[0]);
      lblTitle.text = widgetData[1];
      
      // Picks the lowest set bit of the mask: OR-ing in 1 << idx leaves the mask unchanged only
      // when that bit is already set, so mask 8 gives layer 3.
      for (int idx = 0; idx < 32; idx ++) {
         if (Manager.Me.LayerShowcaseObjects == (Manager.Me.LayerShowcaseObjects | 1 << idx)) {
            foreach (GameObject objRend in SouleManager.Me.SouleBots [BotID - 1].HumanModelRenderers) {
               objRend.layer = idx;
            }
            break;
         }
      }
      cam3DModel.transform.position = SouleManager.Me.SouleBots [BotID - 1].CameraTrans.position;
      cam3DModel.transform.rotation = SouleManager.Me.SouleBots [BotID - 1].CameraTrans.rotation;
      
      ServerClientCommon.ClientStriker myStriker = Manager.Client.Strikers	[BotID - 1];
      ServerClientCommon.Database.StrikerBotData botData = ServerClientCommon.Database.StrikerBots [BotID];
      
      
      float currentAttack = Manager.Session.Func_StrkCurrentAttack (BotID);
      float currentAccuracy = Manager.Session.Func_StrkCurrentAccuracy (BotID);
      float currentHealth = Manager.Session.Func_StrkCurrentHealth (BotID);
      float currentTherapy = Manager.Session.Func_StrkCurrentTherapy (BotID);
      float maxAttack = Manager.Session.Func_StrkMaxAttack (BotID);
      float maxAccuracy = Manager.Session.Func_StrkMaxAccuracy (BotID);
      float maxHealth = Manager.Session.Func_StrkMaxHealth (BotID);
      float maxTherapy = Manager.Session.Func_StrkMaxTherapy (BotID);
      
      lblAttack.text = string.Format ("{0}", currentAttack);
      // Each bar is current over max, so attack 30 of 60 fills half.
      prgAttack.value = currentAttack / maxAttack;
      
      lblAccuracy.text = string.Format ("{0}", currentAccuracy);
      prgAccuracy.value = currentAccuracy / maxAccuracy;
      
      lblHealth.text = string.Format ("{0}", currentHealth);
      prgHealth.value = currentHealth / maxHealth;
      
      lblTherapy.text = string.Format ("{0}", currentTherapy);
      prgTherapy.value = currentTherapy / maxTherapy;
   }
    
   public void btnOK_Clicked ()
   {
      // The same lowest-bit search on LayerStrikeTeamBuildTime returns the model to that layer
      // before leaving.
      for (int idx = 0; idx < 32; idx ++) {
         if (Manager.Me.LayerStrikeTeamBuildTime == (Manager.Me.LayerStrikeTeamBuildTime | 1 << idx)) {
            foreach (GameObject objRend in SouleManager.Me.SouleBots [BotID - 1].HumanModelRenderers) {
               objRend.layer = idx;
            }
            break;
         }
      }
      GUIControl.Me.GoBack ();
   }
   
   void Update ()
	{   
		base.Update ();
		// The center container fades with ShowPercent.
		CenterContainer.alpha = ShowPercent;
	}
}
