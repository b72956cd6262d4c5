// Stands in for Realistic FPS Prefab (Azuline Studios), as modified by the project: WeaponBehavior, one weapon of the player, set up from the game's weapon table
using System;
using ServerClientCommon;
using UnityEngine;

public class WeaponBehavior : MonoBehaviour
{
    public float range = 150f;
    public float reloadTime = 1.5f;

    public int ammo;
    public int bulletsLeft;

    internal int weaponNumber;
    internal int bulletsPerClip;
    internal float damage;
    internal float fireRate;

    private float NextFireTime;
    private float ReloadEndTime;

    /// <summary>
    /// Damage, fire rate, clip and ammo from the game's tables and the player's weapon.
    /// </summary>
    public void LoadDataFromServer()
    {
        ClientWeapon weapon = Manager.Client.Weapons[weaponNumber - 1];
        Database.WeaponData data = Database.Weapons[weaponNumber];

        damage = data.Prop1[weapon.Level];
        fireRate = 60f / data.Prop2[weapon.Level];
        bulletsPerClip = data.MinAmmoPerBuy;

        int total = (int)Math.Min(weapon.Ammo, (uint)int.MaxValue);
        bulletsLeft = Math.Min(total, bulletsPerClip);
        ammo = total - bulletsLeft;
        NextFireTime = 0;
        ReloadEndTime = 0;
    }

    void Update()
    {
        InputControl input = PlayerAssets.Me.InputComponent;
        if (Manager.GameMode == Manager.GameMODE.Strike)
        {
            if (input.reloadPress)
            {
                input.reloadPress = false;
                Reload();
            }

            if (ReloadEndTime > 0 && Time.time >= ReloadEndTime)
            {
                int count = Math.Min(bulletsPerClip - bulletsLeft, ammo);
                bulletsLeft += count;
                ammo -= count;
                ReloadEndTime = 0;
            }

            if (input.fireHold && ReloadEndTime == 0 && Time.time >= NextFireTime)
                Fire();
        }

        WidgetStrike hud = GUIControl.Me.StrikeHUD;
        hud.lblAmmo.text = bulletsLeft.ToString();
        hud.lblAmmoRemaining.text = ammo.ToString();
        hud.prgAmmo.value = (float)bulletsLeft / bulletsPerClip;
    }

    void Reload()
    {
        if (ReloadEndTime > 0 || ammo <= 0 || bulletsLeft == bulletsPerClip)
            return;

        ReloadEndTime = Time.time + reloadTime;
    }

    /// <summary>
    /// One shot along the crosshair: it hits the defender part it is on, and the crosshair flashes the hit or the kill
    /// (an empty clip reloads instead).
    /// </summary>
    void Fire()
    {
        if (bulletsLeft <= 0)
        {
            Reload();
            return;
        }

        bulletsLeft--;
        NextFireTime = Time.time + fireRate;

        BotDefenderTerrorist defender;
        float distance;
        BotBodyPart part = PlayerAssets.Me.WeaponsComponent.AimedPart(out defender, out distance);
        if (part == null)
            return;

        Transform camera = PlayerAssets.Me.FPSCamera.transform;
        defender.TakeHit(damage * part.DamageMultiplier, part.IsHead, PlayerAssets.Me.FPSPlayerComponent, camera,
            camera.position + camera.forward * distance);

        GUICrossHair crossHair = PlayerAssets.Me.WeaponsComponent.CrossHair;
        crossHair.HitCrossHairAlpha = 1;
        if (defender.IsDead)
            crossHair.KillCrossHairAlpha = 1;
    }
}
