/*
 * Runs the top bar of the menus. Update refreshes the energy display every half second: the fill
 * ratio, the full label or a countdown, and a flash effect when the fill changes. The buttons go
 * back or open the buy-gold, fill-energy and change-name popups.
 */
using UnityEngine;

public class GUITop : MonoBehaviour {

    public UISprite prgEnergy;
    public UILabel lblEnergyRemainingTime;
    public UILabel lblFull;
    public GameObject EnergyEffect;

    public string strBuyEnegryTitle;
    public string strBuyEnegryContent;

    private float Timer;
    
    private float PrevEnergyFillAmount;
    /// <summary>
    /// Set again on each OnEnable, so the first noticeable fill change after showing the bar plays
    /// no effect.
    /// </summary>
    private bool JustEnabled = true;

	// Use this for initialization
	void Start () {
	    
	}
    void OnEnable()
    {
        JustEnabled = true;
    }

    void UpdateGUIInfo()
    {
        PrevEnergyFillAmount = prgEnergy.fillAmount;

        int enrg = Manager.Session.Func_EnergyCurrentAmount();
        int cacpt = ServerClientCommon.Database.EnergyCapacity(Manager.Client.XP);

        prgEnergy.fillAmount = (float)enrg / (float)cacpt;
    
        // Only fill changes larger than 1% count; the first one after enabling only clears
        // JustEnabled.
        if(Mathf.Abs(PrevEnergyFillAmount - prgEnergy.fillAmount) > 0.01f)
            if (JustEnabled)
                JustEnabled = false;
            else
                EnergyEffect.SetActive(true);

        if (enrg == cacpt)
        {

            lblFull.gameObject.SetActive(true);
            lblEnergyRemainingTime.gameObject.SetActive(false);

        }

        else
        {
            lblFull.gameObject.SetActive(false);
            lblEnergyRemainingTime.gameObject.SetActive(true);
            // Shows the time left in the current energy unit. With EnergyRecharge 300, enrg 2, and
            // 700 time units since EnergyTime, the current unit has 700 - 600 = 100 elapsed, so
            // 300 - 100 = 200 is shown.
            lblEnergyRemainingTime.text = GUIControl.TimeToStringEn(ServerClientCommon.Database.EnergyRecharge - (Manager.CurrentTimeRough - Manager.Client.ExtraInfo[0].EnergyTime - enrg * ServerClientCommon.Database.EnergyRecharge), string.Empty);
        }
    }

    public void btnBack_Clicked()
    {
        GUIControl.Me.GoBack();
    }

    public void btnPlus_Clicked()
    {
        GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Gold");
    }
    public void btnMoney_Clicked()
    {
        GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Money");
    }
    public void btnEnergy_Clicked()
    {
        int enrg = Manager.Session.Func_EnergyCurrentAmount();
        int cacpt = ServerClientCommon.Database.EnergyCapacity(Manager.Client.XP);

        // The fill offer, with its cost as text, opens only while energy is below capacity.
        if (enrg < cacpt)
            GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.FillEnergy, string.Format("{0}", ServerClientCommon.Database.FillEnergyCost));
    }

    public void btnChangeName_Clicked()
    {
        GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.ChangeName, string.Empty);
    }

    // Update is called once per frame
	void Update () {
	    // Timer starts at 0, so the first frame refreshes at once, then again every 0.5 seconds of
	    // scaled time.
	    if(Timer <= 0)
        {
            Timer = 0.5f;

            UpdateGUIInfo();
        }

        Timer -= Time.deltaTime;
	}
}
