/*
 * Shows the player's two equipped weapons, two equipment items and kevlar percent from
 * ExtraInfo[0], and opens the matching shop section when one is tapped. A slot value of 0 means
 * empty. Database tables are indexed by the slot value, while the player's Weapons and Equipments
 * lists use slot − 1. Update slides the right panel in with ShowPercent.
 */
using UnityEngine;

using ServerClientCommon;

public class WidgetPlayerEquipts : MenuWidget
{
    public UISprite icnPrmWeapon;
    public UISprite icnSecWeapon;
    public UILabel lblPrimWeapAmmo;
    public UILabel lblSecWeapAmmo;
    public UISprite icnPrimInfAmmo;
    public UISprite icnSecInfAmmo;

    public UISprite icnPrmEquipt;
    public UISprite icnSecEquipt;
    public UILabel lblPrimEquiptAmmo;
    public UILabel lblSecEquiptAmmo;

    public UILabel lblKevlarPercent;

    private UIWidget RightContainer;
    private int InitValueRight;

    private void Start()
    {
        RightContainer = transform.FindChild("Right Container").GetComponent<UIWidget>();
        // Captured once so Update can slide the panel by scaling this offset with ShowPercent.
        InitValueRight = RightContainer.leftAnchor.absolute;
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        ClientExtraInfo info = Manager.Client.ExtraInfo[0];
        // Icons are looked up even for empty slots, using entry 0 of each table.
        icnPrmWeapon.spriteName = string.Format("weapon ({0})", Database.Weapons[info.WeaponSlot1].SpriteNo);
        icnSecWeapon.spriteName = string.Format("weapon ({0})", Database.Weapons[info.WeaponSlot2].SpriteNo);
        icnPrmEquipt.spriteName = string.Format("equipt ({0})", Database.Equipments[info.EquiptSlot1].SpriteNo);
        icnSecEquipt.spriteName = string.Format("equipt ({0})", Database.Equipments[info.EquiptSlot2].SpriteNo);

        if (info.WeaponSlot1 != 0)
        {
            uint amm1 = Manager.Client.Weapons[info.WeaponSlot1 - 1].Ammo;
            // Ammo above 1,000,000 is treated as unlimited and shown with an icon instead of a
            // number.
            if (amm1 > 1000000u)
            {
                icnPrimInfAmmo.gameObject.SetActive(true);
                lblPrimWeapAmmo.gameObject.SetActive(false);
            }
            else
            {
                icnPrimInfAmmo.gameObject.SetActive(false);
                lblPrimWeapAmmo.gameObject.SetActive(true);
                lblPrimWeapAmmo.text = string.Format("{0:N0}", amm1);
            }
        }
        else
        {
            // An empty slot clears the text but does not reactivate the label, so it stays hidden
            // if a previous weapon showed the unlimited icon.
            icnPrimInfAmmo.gameObject.SetActive(false);
            lblPrimWeapAmmo.text = string.Empty;
        }

        if (info.WeaponSlot2 != 0)
        {
            uint amm2 = Manager.Client.Weapons[info.WeaponSlot2 - 1].Ammo;
            if (amm2 > 1000000u)
            {
                icnSecInfAmmo.gameObject.SetActive(true);
                lblSecWeapAmmo.gameObject.SetActive(false);
            }
            else
            {
                icnSecInfAmmo.gameObject.SetActive(false);
                lblSecWeapAmmo.gameObject.SetActive(true);
                lblSecWeapAmmo.text = string.Format("{0:N0}", amm2);
            }
        }
        else
        {
            icnSecInfAmmo.gameObject.SetActive(false);
            lblSecWeapAmmo.text = string.Empty;
        }

        if (info.EquiptSlot1 != 0)
            lblPrimEquiptAmmo.text = string.Format("X {0:N0}", (int)Manager.Client.Equipments[info.EquiptSlot1 - 1].Count);
        else
            lblPrimEquiptAmmo.text = string.Empty;
        if (info.EquiptSlot2 != 0)
            lblSecEquiptAmmo.text = string.Format("X {0:N0}", (int)Manager.Client.Equipments[info.EquiptSlot2 - 1].Count);
        else
            lblSecEquiptAmmo.text = string.Empty;

        lblKevlarPercent.text = string.Format("{0:N0}%", Manager.Client.ExtraInfo[0].KevlarPercent);
    }

    public void btnPrmWeapon_Clicked()
    {
        GotoCategory(Database.Weapons[Manager.Client.ExtraInfo[0].WeaponSlot1].Category, Manager.Client.ExtraInfo[0].WeaponSlot1);
    }

    public void btnSecWeapon_Clicked()
    {
        GotoCategory(Database.Weapons[Manager.Client.ExtraInfo[0].WeaponSlot2].Category, Manager.Client.ExtraInfo[0].WeaponSlot2);
    }

    public void btnPrimEquipt_Clicked()
    {
        GotoCategory(Database.WeaponCat.OthEquipt, Manager.Client.ExtraInfo[0].EquiptSlot1);
    }

    public void btnSecEquipt_Clicked()
    {
        GotoCategory(Database.WeaponCat.OthEquipt, Manager.Client.ExtraInfo[0].EquiptSlot2);
    }

    public void btnKevlar_Clicked()
    {
        // Kevlar opens the equipment section with the Kevlar item id.
        GotoCategory(Database.WeaponCat.OthEquipt, (int)EquiptID.Kevlar);
    }

    /// <summary>
    /// Maps a weapon category to its shop section and passes the item as "#id", for example "#12".
    /// Any category not listed falls back to Equipments.
    /// </summary>
    private void GotoCategory(Database.WeaponCat category, int id)
    {
        GUIControl.SECTION catSec = GUIControl.SECTION.Equipments;
        switch (category)
        {
            case Database.WeaponCat.Pistols:
                catSec = GUIControl.SECTION.Pistol;
                break;
            case Database.WeaponCat.Rifles:
                catSec = GUIControl.SECTION.Rifle;
                break;
            case Database.WeaponCat.Shotguns:
                catSec = GUIControl.SECTION.ShotGun;
                break;
            case Database.WeaponCat.Snipers:
                catSec = GUIControl.SECTION.Sniper;
                break;
            case Database.WeaponCat.MachGuns:
                catSec = GUIControl.SECTION.MachineGun;
                break;
            case Database.WeaponCat.OthEquipt:
                catSec = GUIControl.SECTION.Equipts;
                break;
        }
        GUIControl.Me.GoToSection(catSec, ("#" + id.ToString()));
    }

    private void Update()
    {
        base.Update();
        // At ShowPercent 1 the left offset equals the initial value and the right offset is 0. At
        // 0 both shift by the full initial value.
        RightContainer.leftAnchor.absolute = (int)(InitValueRight * ShowPercent);
        RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));
    }
}
