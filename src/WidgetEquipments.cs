/*
 * Equipment panel whose two top containers slide with ShowPercent from anchor offsets captured in
 * Start. ShowLowAmmo shows a toast when an equipped weapon's ammo is below the database minimum
 * per purchase.
 */
using ServerClientCommon;
using UnityEngine;

public class WidgetEquipments : MenuWidget
{
    public UIWidget Top1Container;
    public UIWidget Top2Container;
    public string strPrimWeapLowAmmo;
    public string strSecWeapLowAmmo;

    #region Private Members
    private int InitValueTop1;
    private int InitValueTop2;
    #endregion Private Members

    private void Start()
    {
        InitValueTop1 = Top1Container.bottomAnchor.absolute;
        InitValueTop2 = Top2Container.bottomAnchor.absolute;
    }

    public void ShowLowAmmo()
    {
        ClientExtraInfo ei = Manager.Client.ExtraInfo[0];
        // A slot value of 0 means the slot is empty; client weapons are indexed by slot minus 1,
        // while database entries use the slot value directly.
        if (ei.WeaponSlot1 != 0)
        {
            ClientWeapon gw = Manager.Client.Weapons[ei.WeaponSlot1 - 1];
            Database.WeaponData gwdb = Database.Weapons[ei.WeaponSlot1];
            // For example, Ammo 3 with MinAmmoPerBuy 5 shows the primary-weapon toast with a
            // duration argument of 0.5.
            if (gw.Ammo < gwdb.MinAmmoPerBuy)
                GUIControl.Me.ShowToast(strPrimWeapLowAmmo, 0.5f);
        }
        if (ei.WeaponSlot2 != 0)
        {
            ClientWeapon gw = Manager.Client.Weapons[ei.WeaponSlot2 - 1];
            Database.WeaponData gwdb = Database.Weapons[ei.WeaponSlot2];
            if (gw.Ammo < gwdb.MinAmmoPerBuy)
                GUIControl.Me.ShowToast(strSecWeapLowAmmo, 0.5f);
        }
    }

    private void Update()
    {
        base.Update();
        // At ShowPercent 1 each bottom anchor is at its captured offset and each top anchor at 0;
        // at 0 both are shifted by minus the captured offset.
        Top1Container.bottomAnchor.absolute = (int)(InitValueTop1 * ShowPercent);
        Top1Container.topAnchor.absolute = (int)(InitValueTop1 * (ShowPercent - 1));
        Top2Container.bottomAnchor.absolute = (int)(InitValueTop2 * ShowPercent);
        Top2Container.topAnchor.absolute = (int)(InitValueTop2 * (ShowPercent - 1));

    }
}
