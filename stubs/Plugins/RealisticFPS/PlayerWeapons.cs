// Stands in for Realistic FPS Prefab (Azuline Studios), as modified by the project: PlayerWeapons, on the first-person camera: the player's weapons (one object per weapon ID) and their selection
using ServerClientCommon;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class PlayerWeapons : MonoBehaviour
{
    public WeaponBehavior SampleWeapon;
    public GUICrossHair CrossHair;

    internal GameObject[] weaponOrder;
    internal int currentWeapon;

    void Awake()
    {
        SampleWeapon.gameObject.SetActive(false);
        weaponOrder = new GameObject[Database.Weapons.Length];
        for (int i = 0; i < weaponOrder.Length; i++)
        {
            GameObject obj = Instantiate(SampleWeapon.gameObject, SampleWeapon.transform.position, SampleWeapon.transform.rotation) as GameObject;
            obj.transform.SetParent(SampleWeapon.transform.parent);
            obj.GetComponent<WeaponBehavior>().weaponNumber = i;
            weaponOrder[i] = obj;
        }
    }

    /// <summary>
    /// Loads the two slotted weapons for a new strike, none in hand.
    /// </summary>
    public void Reset()
    {
        foreach (GameObject weapon in weaponOrder)
            weapon.SetActive(false);

        ClientExtraInfo info = Manager.Client.ExtraInfo[0];
        weaponOrder[info.WeaponSlot1].GetComponent<WeaponBehavior>().LoadDataFromServer();
        weaponOrder[info.WeaponSlot2].GetComponent<WeaponBehavior>().LoadDataFromServer();
    }

    public void SelectFirstWeapon()
    {
        SelectWeapon(Manager.Client.ExtraInfo[0].WeaponSlot1);
    }

    void SelectWeapon(int weaponNo)
    {
        weaponOrder[currentWeapon].SetActive(false);
        currentWeapon = weaponNo;
        weaponOrder[currentWeapon].SetActive(true);

        WidgetStrike hud = GUIControl.Me.StrikeHUD;
        hud.lblWeaponName.text = Database.Weapons[weaponNo].Name;
        hud.icnWeapon.spriteName = string.Format("weapon ({0})", Database.Weapons[weaponNo].SpriteNo);
    }

    void Update()
    {
        InputControl input = PlayerAssets.Me.InputComponent;
        if (Manager.GameMode != Manager.GameMODE.Strike || !input.selectNextPress)
            return;

        input.selectNextPress = false;
        ClientExtraInfo info = Manager.Client.ExtraInfo[0];
        SelectWeapon(currentWeapon == info.WeaponSlot1 ? info.WeaponSlot2 : info.WeaponSlot1);
    }

    /// <summary>
    /// The nearest part of a living defender on the crosshair within the weapon's range, short of the walls.
    /// </summary>
    internal BotBodyPart AimedPart(out BotDefenderTerrorist defender, out float distance)
    {
        Transform camera = PlayerAssets.Me.FPSCamera.transform;
        distance = weaponOrder[currentWeapon].GetComponent<WeaponBehavior>().range;
        RaycastHit hitInfo;
        if (Physics.Raycast(new Ray(camera.position, camera.forward), out hitInfo, distance, Manager.Me.LayerWorldCollision.value))
            distance = (hitInfo.point - camera.position).magnitude;

        BotBodyPart aimed = null;
        defender = null;
        foreach (DefendTower tower in Manager.DefendTowers)
        {
            BotDefenderTerrorist bot = tower.TerroristBot;
            if (!tower.gameObject.activeInHierarchy || bot.IsDead)
                continue;

            foreach (BotBodyPart part in bot.BodyParts)
            {
                if (part.IsOnRay(camera.position, camera.forward, ref distance))
                {
                    aimed = part;
                    defender = bot;
                }
            }
        }
        return aimed;
    }

    internal BotBodyPart AimedPart()
    {
        BotDefenderTerrorist defender;
        float distance;
        return AimedPart(out defender, out distance);
    }
}
