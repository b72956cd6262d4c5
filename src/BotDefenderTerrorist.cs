/*
 * A defender bot that hides behind a shield and fights the player and the active strikers during a
 * strike. Reset works out once which striker covers can see its head. The FSM then calls the AI_
 * methods, which set EngagedChar, the animator flags and IsRevealed, while LateUpdate turns the
 * body toward EngagedChar. Bot shots at it arrive through TakeHit, which passes them to the shield
 * while it is hidden, and its death updates the strike HUD's counts, loot and all-killed star.
 */
using System.Collections.Generic;
using ServerClientCommon;
using UnityEngine;

/// <summary>
/// The terrorist behind a DefendTower. Its PlayMaker FSM drives it through the AI_ methods:
/// AI_SelectEnemy sends "EnemyFound" or "NoEnemy"; AI_Unhide reveals it (then wait UnhideDuration);
/// AI_Shooting fires one bullet (each RateOfFire) and sends "FinishedShooting" or "OutOfAmmo";
/// AI_Reloading (after ReloadDuration) sends "FinishedReloading"; AI_Hide takes cover again
/// (then wait HideDuration, and IncoverDuration in cover) before the next AI_SelectEnemy.
/// </summary>
public class BotDefenderTerrorist : BotBody
{
    [Header("Defender -------------------------------------------------")]
    public DefendShield Shield;
    public float TurnSpeed = 5f;

    internal bool IsRevealed;
    internal List<StrikerCover> ShootableCovers = new List<StrikerCover>();
    internal GUIDefenderHealth HealthBar;

    private bool LastHitHead;

    public override void Reset(float hitPoints, int weaponNo, float damage, float accuracy, int skinNo, bool isArbi)
    {
        base.Reset(hitPoints, weaponNo, damage, accuracy, skinNo, isArbi);

        IsRevealed = false;
        LastHitHead = false;
        AnimatorComponent.SetBool(UnhideHash, false);

        // Cleared first so that repeated resets do not pile up duplicates; a cover is kept when
        // the line from its unhidden position to this head is clear.
        ShootableCovers.Clear();
        foreach (StrikerCover cover in StrikeCoverManager.Me.AllCovers)
        {
            if (InSight(cover.UnhiddenTrans.position, Head.position))
                ShootableCovers.Add(cover);
        }
    }

    /// <summary>
    /// Nothing on the line-of-sight layer between the two points (the target's own body excluded).
    /// </summary>
    static bool InSight(Vector3 from, Vector3 to)
    {
        RaycastHit hitInfo;
        // The ray stops 0.5 short of the target point, so a collider right at the target does not
        // block it; for points 10 apart, only the first 9.5 are tested.
        return !Physics.Raycast(new Ray(from, to - from), out hitInfo, (to - from).magnitude - 0.5f, Manager.Me.LayerLOS.value);
    }

    /// <summary>
    /// A shot at this defender: while it hides behind its intact shield the shield takes it.
    /// </summary>
    public void TakeHit(float damage, bool headShot, Character shooter, Transform shooterTrans, Vector3 hitPosition)
    {
        // The shield takes the shot only while the defender is hidden and the shield is still
        // active; the direction passed runs from the hit point back toward the shooter.
        if (!IsRevealed && Shield.gameObject.activeInHierarchy)
            Shield.ApplyDamage(damage, hitPosition, shooterTrans.position - hitPosition);
        else
            ApplyDamage(damage, headShot, shooter, shooterTrans, hitPosition, BotBodyPart.BodyMaterial.Flesh);
    }

    #region AI

    public void AI_SelectEnemy()
    {
        if (IsDead)
            return;

        Character target = null;
        if (Manager.GameMode == Manager.GameMODE.Strike)
        {
            // nearest starts at the weapon range squared, so only enemies inside range qualify,
            // and each closer visible one replaces the last: the nearest living enemy in sight
            // wins.
            float nearest = Weapon.Range * Weapon.Range;
            List<Character> enemies = new List<Character>();
            enemies.Add(PlayerAssets.Me.FPSPlayerComponent);
            foreach (BotStriker striker in Manager.StrikerBots)
            {
                if (striker.gameObject.activeInHierarchy)
                    enemies.Add(striker);
            }
            foreach (Character enemy in enemies)
            {
                float dist = (enemy.Head.position - Head.position).sqrMagnitude;
                if (!enemy.IsDead && dist < nearest && InSight(Head.position, enemy.Head.position))
                {
                    target = enemy;
                    nearest = dist;
                }
            }
        }

        EngagedChar = target;
        // Outside strike mode target stays null, so the FSM is still sent NoEnemy.
        PlayMaker.Fsm.Event(target != null ? "EnemyFound" : "NoEnemy");
    }

    public void AI_Unhide()
    {
        if (IsDead || EngagedChar == null)
            return;

        IsRevealed = true;
        AnimatorComponent.SetBool(UnhideHash, true);
        // The burst size is drawn once per unhide, and Shoot counts it down.
        BurstBullets = Weapon.BurstBulletsRND;
        Weapon.ShowLaser(true, EngagedChar.Head);
    }

    public void AI_Shooting()
    {
        if (IsDead)
            return;

        if (EngagedChar == null || EngagedChar.IsDead || Manager.GameMode != Manager.GameMODE.Strike)
        {
            AnimatorComponent.SetBool(ShootingHash, false);
            PlayMaker.Fsm.Event("FinishedShooting");
            return;
        }

        // Ammo is checked before firing, so a burst can end early; the reload flag set here is
        // cleared by AI_Reloading.
        if (Weapon.OutOfAmmo)
        {
            AnimatorComponent.SetBool(ShootingHash, false);
            AnimatorComponent.SetBool(ReloadHash, true);
            PlayMaker.Fsm.Event("OutOfAmmo");
            return;
        }

        AnimatorComponent.SetBool(ShootingHash, true);
        Shoot();

        // Shoot lowers BurstBullets by one, so with a burst of 3 the third call ends the burst.
        if (BurstBullets <= 0)
        {
            AnimatorComponent.SetBool(ShootingHash, false);
            PlayMaker.Fsm.Event("FinishedShooting");
        }
    }

    public void AI_Reloading()
    {
        if (IsDead)
            return;

        Weapon.Reload();
        AnimatorComponent.SetBool(ReloadHash, false);
        PlayMaker.Fsm.Event("FinishedReloading");
    }

    public void AI_Hide()
    {
        if (IsDead)
            return;

        IsRevealed = false;
        AnimatorComponent.SetBool(UnhideHash, false);
        AnimatorComponent.SetBool(ShootingHash, false);
        Weapon.ShowLaser(false, null);
    }

    #endregion

    void LateUpdate()
    {
        if (IsDead || EngagedChar == null)
            return;

        // face the target
        Vector3 toTarget = EngagedChar.transform.position - transform.position;
        // Flattened to the ground plane so the body turns only about the vertical axis; a target
        // nearer than 0.1 (0.01 squared) leaves the rotation unchanged.
        toTarget = new Vector3(toTarget.x, 0, toTarget.z);
        if (toTarget.sqrMagnitude > 0.01f)
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(toTarget), TurnSpeed * Time.deltaTime);
    }

    #region Overriden functions

    public override void ApplyDamage(float damage, bool headShot, Character shooterChar, Transform shooterTrans, Vector3 hitPosition, BotBodyPart.BodyMaterial mat)
    {
        if (IsDead)
            return;

        // The head flag is kept for OnDead's headshot count; the health bar gets a fraction
        // clamped at 0, so 30 of 120 points shows 0.25.
        LastHitHead = headShot;
        base.ApplyDamage(damage, headShot, shooterChar, shooterTrans, hitPosition, mat);
        HealthBar.SetHealth(Mathf.Max(HitPoints.Value, 0f) / MaxHitPoints.Value);
    }

    protected override void OnDead()
    {
        base.OnDead();
        IsRevealed = false;

        WidgetStrike hud = GUIControl.Me.StrikeHUD;
        hud.KilledEnemies.Value++;
        if (LastHitHead)
        {
            hud.HeadShotedEnemies.Value++;
            hud.ShowBonusEffect(WidgetStrike.BonusID.HeadShot);
        }

        // the defenders together are worth a third of the loot, as the bomb and the safe each are
        hud.ShowMoneyEffect((int)(Manager.Opponent.Money * Database.LootPercent / (3 * hud.TotalEnemies.Value)));

        // Any active tower whose terrorist still lives returns here, so only the last defender's
        // death gives the star and sets AllEnemiesKilled.
        foreach (DefendTower tower in Manager.DefendTowers)
        {
            if (tower.gameObject.activeInHierarchy && !tower.TerroristBot.IsDead)
                return;
        }
        hud.ShowBonusEffect(WidgetStrike.BonusID.StarCollected);
        hud.AllEnemiesKilled = true;
    }

    public override bool IsPlayer()
    {
        return false;
    }

    public override bool IsDefender()
    {
        return true;
    }

    public override bool IsStriker()
    {
        return false;
    }

    #endregion
}
