/*
 * Tracks a defender's shield health and which level's graphics are shown. Reset reactivates the
 * shield, takes its health from the tower data for the tower's level and shows that level.
 * ApplyDamage subtracts damage and places an impact effect. At zero health it notifies the
 * defender's PlayMaker FSM, swaps to the destroyed graphics and hides this object.
 */
using ServerClientCommon;
using System;
using UnityEngine;


public class DefendShield : MonoBehaviour
{
    #region Variables
    [Serializable]
    public class DefenderShieldLevel
    {
        public string Name;
        public GameObject ShieldOK;
        public GameObject ShieldDestroyed;
        public GameObject ImpactEffect;
        public GameObject DestroyEffect;

        #region methods
        public void RestoreGraphics(bool active)
        {
            ShieldOK.SetActive(active);
            ShieldDestroyed.SetActive(false);
        }
        public void Destroy()
        {
            ShieldOK.SetActive(false);
            ShieldDestroyed.SetActive(true);
            DestroyEffect.SetActive(true);
        }
        #endregion
    }

    public BotDefenderTerrorist MyDefender;
    public DefenderShieldLevel[] ShieldLevels;

    internal float Hitpoint;

    private int level;
    #endregion

    #region Properties

    public int SetLevel
    {
        set
        {
            // Values below 1 are clamped to 1, so level n shows ShieldLevels[n-1] and all other
            // levels are hidden.
            level = Mathf.Max(value, 1);
            for (int i = 0; i < ShieldLevels.Length; i++)
                ShieldLevels[i].RestoreGraphics(false);

            ShieldLevels[level - 1].RestoreGraphics(true);
        }
    }

    public bool IsDestroyed { get { return Hitpoint <= 0f; } }

    #endregion

    #region methods

    public void Reset( Database.TowerData dbTower, ClientTower tower)
    {
        gameObject.SetActive(true);
        Hitpoint = dbTower.Healths[tower.Level];
        SetLevel = tower.Level;
    }
    public void ApplyDamage(float damage, Vector3 pos, Vector3 normal)
    {
        if (IsDestroyed) return;

        Hitpoint -= damage;

        GameObject impactEffect = ShieldLevels[level - 1].ImpactEffect;
        // Each level has a single impact effect that is reused only when idle, so hits that land
        // while it plays get no new effect.
        if (!impactEffect.activeInHierarchy)
        {
            impactEffect.transform.position = pos;
            impactEffect.transform.rotation = Quaternion.LookRotation(normal);
            impactEffect.gameObject.SetActive(true);
        }

        if (IsDestroyed) // Destroyed!
        {
            // On destruction the defender is sent the SelectEnemy event and given short hide,
            // unhide and in-cover durations.
            MyDefender.PlayMaker.Fsm.Event("SelectEnemy");

            MyDefender.PlayMaker.FsmVariables.GetFsmFloat("HideDuration").Value = 0.2f;
            MyDefender.PlayMaker.FsmVariables.GetFsmFloat("UnhideDuration").Value = 0.5f;
            MyDefender.PlayMaker.FsmVariables.GetFsmFloat("IncoverDuration").Value = 0.2f;

            ShieldLevels[level - 1].Destroy();

            gameObject.SetActive(false);
        }
    }
    #endregion
}
