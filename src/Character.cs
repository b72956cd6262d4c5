/*
 * Base for bots and the player. Hit points are held in SafeRAM floats, Reset sets current and
 * maximum together, and ApplyDamage subtracts damage and calls the overridable OnDead.
 */
using System;
using ServerClientCommon;
using UnityEngine;
public abstract class Character : MonoBehaviour
{
    [Header("Generic Char Objects -------------------------------------------------")]
    public Transform Head;

    internal SafeRAM.SafeFloat HitPoints = new SafeRAM.SafeFloat(0f);
    internal SafeRAM.SafeFloat MaxHitPoints = new SafeRAM.SafeFloat(0f);


    #region Properties
    /// <summary>
    /// Starts true because both fields begin at 0, and stays true until Reset gives positive hit
    /// points.
    /// </summary>
    public bool IsDead { get { return HitPoints.Value <= 0f; } }
    #endregion


    protected void Reset(float inithitPoints)
    {
        MaxHitPoints.Value = HitPoints.Value = inithitPoints;
    }
    public abstract bool IsPlayer();
    public abstract bool IsDefender();
    public abstract bool IsStriker();
    /// <summary>
    /// Apply Damage.
    /// </summary>
    public virtual void ApplyDamage(
            float damage,
            bool headShot,
            Character shooterChar,
            Transform shooterTrans,
            Vector3 hitPosition,
            BotBodyPart.BodyMaterial mat)
    {
        // Dead characters ignore hits, so OnDead fires once per death: 10 HP taking 15 damage
        // drops to -5 and triggers it.
        if (IsDead) return;

        HitPoints.Value -= damage;

        if (IsDead) OnDead();
    }
    protected virtual void OnDead()
    {
    }
}
