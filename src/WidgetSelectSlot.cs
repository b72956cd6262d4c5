/*
 * Shows the player's two weapon slots or two equipment slots, chosen by the first data field, and
 * fades its centre container by ShowPercent.
 */
using UnityEngine;

public class WidgetSelectSlot : MenuWidget
{
    public UISprite Weapon1, Weapon2, Equipt1, Equipt2;
    public UIButton btnWeapon1, btnWeapon2, btnEquipt1, btnEquipt2;

    private UIWidget CenterContainer;

    void Start()
    {
        CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // Only "Weapon" and "Equipment" change anything; any other value leaves the buttons and
        // sprites as they were. Equipment sprites are also looked up in the Weapons table, by slot
        // index.
        if (widgetData[0] == "Weapon")
        {
            btnWeapon1.gameObject.SetActive(true);
            btnWeapon2.gameObject.SetActive(true);

            btnEquipt1.gameObject.SetActive(false);
            btnEquipt2.gameObject.SetActive(false);

            Weapon1.spriteName = string.Format("weapon ({0})", ServerClientCommon.Database.Weapons[Manager.Client.ExtraInfo[0].WeaponSlot1].SpriteNo);
            Weapon2.spriteName = string.Format("weapon ({0})", ServerClientCommon.Database.Weapons[Manager.Client.ExtraInfo[0].WeaponSlot2].SpriteNo);
        }
        if (widgetData[0] == "Equipment")
        {
            btnWeapon1.gameObject.SetActive(false);
            btnWeapon2.gameObject.SetActive(false);

            btnEquipt1.gameObject.SetActive(true);
            btnEquipt2.gameObject.SetActive(true);

            Equipt1.spriteName = string.Format("equipt ({0})", ServerClientCommon.Database.Weapons[Manager.Client.ExtraInfo[0].EquiptSlot1].SpriteNo);
            Equipt2.spriteName = string.Format("equipt ({0})", ServerClientCommon.Database.Weapons[Manager.Client.ExtraInfo[0].EquiptSlot2].SpriteNo);
        }
    }

    void Update()
    {
        base.Update();

        CenterContainer.alpha = ShowPercent;
    }
}
