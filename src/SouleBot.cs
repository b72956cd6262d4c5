/*
 * Drives one selectable figure in a menu scene, either the player (BotID 0) or a striker bot.
 * Setting IsSelected switches the shader effect on its materials and opens an equipment
 * subsection. While the figure is selected, Update sweeps a radar position through those
 * materials. Initialize clones an overlay widget, which the two Update...GUIInfo methods fill from
 * client data and colour the highlight to match. OnDestroy removes that clone.
 */
using UnityEngine;

public class SouleBot : MonoBehaviour
{
    public int BotID;
    public float RadarEffectSpeed = 1f;
    public string SpecialAbility;
    public string Description1;
    public string Description2;
    public GameObject[] HumanModelRenderers;
    public Transform CameraTrans;
    public Vector3 HeadOffset;
    public Vector3 ChestOffset;
    /// <summary>
    /// These materials carry the _Effect, _Position and _HighLightColor shader properties that this
    /// component writes.
    /// </summary>
    public Material[] MyMaterials;
    public Color ActiveColor;
    public Color DeactiveColor;
    public Color UpgradingColor;
    public Color HealingColor;
    private Color EffectColor;
    private GUISouleBotOverlayEffect GuiBotOverlayEffect;
    /// <summary>
    /// Radar sweep position, which Update keeps between -0.5 and 0.5.
    /// </summary>
    private float RadarEffectPosition;

    private bool _IsSelected;
    /// <summary>
    /// Every set has side effects even when the value is unchanged: true turns the effect on and
    /// navigates to the subsection again, and false turns the effect off.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return _IsSelected;
        }
        set
        {
            _IsSelected = value;
            if (_IsSelected == true)
            {
                foreach (Material EffectMaterial in MyMaterials)
                    EffectMaterial.SetFloat("_Effect", 1);

                // On the player path, slot values from ExtraInfo[0] are sent as one '#'-separated
                // string.
                if (BotID == 0)
                {
                    GUIControl.Me.GoToSubSection(GUIControl.SUBSECTION.PlayerEquipments,
                        Manager.Client.ExtraInfo[0].WeaponSlot1 + "#" +
                        Manager.Client.ExtraInfo[0].WeaponSlot2 + "#" +
                        Manager.Client.ExtraInfo[0].EquiptSlot1 + "#" +
                        Manager.Client.ExtraInfo[0].EquiptSlot2 + "#" +
                        Manager.Client.ExtraInfo[0].EquiptSlot2);
                }
                else
                {
                    // On the bot path, ability, both descriptions and the ID are joined with '#'
                    // in this order.
                    GUIControl.Me.GoToSubSection(GUIControl.SUBSECTION.BotEquipments,
                        SpecialAbility + "#" +
                        Description1 + "#" +
                        Description2 + "#" +
                        BotID);
                }
            }
            else
            {
                foreach (Material EffectMaterial in MyMaterials)
                    EffectMaterial.SetFloat("_Effect", 0);
            }
        }
    }

    public Vector3 HeadPosition
    {
        get
        {
            return transform.position + HeadOffset;
        }
    }

    public Vector3 ChestPosition
    {
        get
        {
            return transform.position + ChestOffset;
        }
    }

    /// <summary>
    /// Clones the sample overlay at the sample's position and rotation, puts it under the sample's
    /// parent, links it back to this bot and activates it. This must run before either
    /// Update...GUIInfo method, since both use GuiBotOverlayEffect.
    /// </summary>
    public void Initialize(GameObject SampleBotOverlayEffect)
    {
        GuiBotOverlayEffect = ((GameObject)Instantiate(SampleBotOverlayEffect, SampleBotOverlayEffect.transform.position, SampleBotOverlayEffect.transform.rotation)).GetComponent<GUISouleBotOverlayEffect>();
        GuiBotOverlayEffect.transform.SetParent(SampleBotOverlayEffect.transform.parent);
        // SetParent keeps the world transform by default, so the local scale is reset to 1
        // explicitly.
        GuiBotOverlayEffect.transform.localScale = new Vector3(1, 1, 1);
        GuiBotOverlayEffect.MyBot = this;
        GuiBotOverlayEffect.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (_IsSelected)
        {
            // This is a sawtooth: with speed 1 the position climbs from -0.5 to 0.5 in one second,
            // then jumps back to -0.5.
            RadarEffectPosition += RadarEffectSpeed * Time.deltaTime;
            if (RadarEffectPosition > 0.5f)
                RadarEffectPosition = -0.5f;

            foreach (Material EffectMaterial in MyMaterials)
                EffectMaterial.SetFloat("_Position", RadarEffectPosition);
        }
    }

    /// <summary>
    /// Fills the overlay for the player figure. It copies level, name and league icon from the main
    /// GUI, hides the lock, ready label and progress bar, and uses the active highlight colour.
    /// </summary>
    public void UpdateHQSectionPlayerGUIInfo()
    {
        #region Player Special
        GuiBotOverlayEffect.icnLock.gameObject.SetActive(false);
        GuiBotOverlayEffect.lblReady.gameObject.SetActive(false);
        GuiBotOverlayEffect.lblPlyrName.gameObject.SetActive(true);
        GuiBotOverlayEffect.lblPlyrLevel.gameObject.SetActive(true);
        GuiBotOverlayEffect.prgMain.gameObject.SetActive(false);
        GuiBotOverlayEffect.lblPlyrLevel.text = GUIControl.Me.lblPlayerLevel.text;
        GuiBotOverlayEffect.lblPlyrName.text = GUIControl.Me.lblPlayerName.text;
        GuiBotOverlayEffect.icnRankMain.spriteName = GUIControl.Me.icnLeague.spriteName;
        #endregion
        EffectColor = ActiveColor;
        foreach (Material EffectMaterial in MyMaterials)
            EffectMaterial.SetColor("_HighLightColor", EffectColor);
    }

    public void UpdateHQSectionBotGUIInfo()
    {
        #region Get valuse
        // Func_StrkUpdateCondition runs before the client record is read below.
        Manager.Session.Func_StrkUpdateCondition(BotID);
        // Client strikers are indexed from 0 for BotID 1, while the database table is indexed by
        // BotID directly.
        ServerClientCommon.ClientStriker ClntData = Manager.Client.Strikers[BotID - 1];
        ServerClientCommon.Database.StrikerBotData parmDBStrk = ServerClientCommon.Database.StrikerBots[BotID];
        #endregion

        #region info for bot
        GuiBotOverlayEffect.lblReady.gameObject.SetActive(false);
        GuiBotOverlayEffect.lblPlyrName.gameObject.SetActive(false);
        GuiBotOverlayEffect.lblPlyrLevel.gameObject.SetActive(false);
        // There are three display states: Locked shows only the lock, Ready shows a ready label,
        // and any other condition shows the timer and progress bar.
        if (ClntData.Condition == ServerClientCommon.ClientItemCondition.Locked)
        {
            GuiBotOverlayEffect.icnLock.gameObject.SetActive(true);
            GuiBotOverlayEffect.icnRankMain.gameObject.SetActive(false);
            GuiBotOverlayEffect.prgMain.gameObject.SetActive(false);
        }
        else
        {
            GuiBotOverlayEffect.icnLock.gameObject.SetActive(false);
            GuiBotOverlayEffect.icnRankMain.gameObject.SetActive(true);
            if (ClntData.Condition == ServerClientCommon.ClientItemCondition.Ready)
            {
                GuiBotOverlayEffect.lblReady.gameObject.SetActive(true);
                GuiBotOverlayEffect.prgMain.gameObject.SetActive(false);
                // A rank level of 0 selects the ready-to-buy text instead of the plain ready text.
                if (ClntData.RankLvl == 0)
                    GuiBotOverlayEffect.lblReady.text = GuiBotOverlayEffect.strReadyToBuy;
                else
                    GuiBotOverlayEffect.lblReady.text = GuiBotOverlayEffect.strReady;
            }
            else
            {
                int RemainingTime = (ClntData.LastTime - Manager.CurrentTimeRough);
                GuiBotOverlayEffect.prgMain.gameObject.SetActive(true);
                GuiBotOverlayEffect.lblTime.text = GUIControl.TimeToString(RemainingTime, "تمام");
                if (ClntData.Condition == ServerClientCommon.ClientItemCondition.Healing)
                {
                    GuiBotOverlayEffect.lblCondition.text = GuiBotOverlayEffect.strHealing;
                    // Progress is the elapsed share of the duration; for example, 30 remaining out
                    // of 120 gives 1 - 30/120 = 0.75.
                    GuiBotOverlayEffect.prgMain.value = 1 - ((float)RemainingTime / Manager.Session.Func_StrkCurrentTherapy(BotID));
                }
                else
                {
                    switch (ClntData.Condition)
                    {
                        case ServerClientCommon.ClientItemCondition.UpgradingRnk:
                            GuiBotOverlayEffect.lblCondition.text = GuiBotOverlayEffect.strUpgradingRank;
                            // Upgrade durations are read at the current level minus one; for
                            // example, RankLvl 3 reads UpDurR[2].
                            GuiBotOverlayEffect.prgMain.value = 1 - ((float)RemainingTime / parmDBStrk.UpDurR[ClntData.RankLvl - 1]);
                            break;
                        case ServerClientCommon.ClientItemCondition.UpgradingWpn:
                            GuiBotOverlayEffect.lblCondition.text = GuiBotOverlayEffect.strUpgradingWeapon;
                            GuiBotOverlayEffect.prgMain.value = 1 - ((float)RemainingTime / parmDBStrk.UpDurW[ClntData.WeaponLvl - 1]);
                            break;
                        case ServerClientCommon.ClientItemCondition.UpgradingKvl:
                            GuiBotOverlayEffect.lblCondition.text = GuiBotOverlayEffect.strUpgradingKevlar;
                            GuiBotOverlayEffect.prgMain.value = 1 - ((float)RemainingTime / parmDBStrk.UpDurK[ClntData.KevlarLvl - 1]);
                            break;
                    }
                }
            }

            // The rank sprite name is built from the level; for example, RankLvl 2 gives "rank 2".
            GuiBotOverlayEffect.icnRankMain.spriteName = "rank " + ClntData.RankLvl;

        }
        #endregion

        EffectColor = ActiveColor;
        // The highlight colour follows the condition: Ready uses active, the three upgrades use
        // upgrading, Healing uses healing, and Locked or any other condition uses deactive.
        switch (Manager.Client.Strikers[BotID - 1].Condition)
        {
            case ServerClientCommon.ClientItemCondition.Ready:
                EffectColor = ActiveColor;
                break;
            case ServerClientCommon.ClientItemCondition.UpgradingRnk:
            case ServerClientCommon.ClientItemCondition.UpgradingWpn:
            case ServerClientCommon.ClientItemCondition.UpgradingKvl:
                EffectColor = UpgradingColor;
                break;
            case ServerClientCommon.ClientItemCondition.Locked:
                EffectColor = DeactiveColor;
                break;
            case ServerClientCommon.ClientItemCondition.Healing:
                EffectColor = HealingColor;
                break;
            default:
                EffectColor = DeactiveColor;
                break;
        }
        foreach (Material EffectMaterial in MyMaterials)
            EffectMaterial.SetColor("_HighLightColor", EffectColor);
    }

    /// <summary>
    /// The overlay clone lives outside this object, so it is destroyed here; the null check covers
    /// bots that never ran Initialize.
    /// </summary>
    void OnDestroy()
    {
        if (GuiBotOverlayEffect != null)
            Destroy(GuiBotOverlayEffect.gameObject);
    }
}
