/*
 * A grenade that explodes ExplodeDelay whole seconds after it starts. It damages each living
 * defender tower's bot within range, with distance falloff, then plays the explosion effect and
 * destroys itself.
 */
using ServerClientCommon;
using UnityEngine;

public class FragGerenade : MonoBehaviour
{
    public AnimationCurve DamageCurve;
    public int ExplodeDelay;
    public GameObject ExplosionEffect;

    void Start()
    {
        Invoke("Explode", ExplodeDelay);
    }

    void Explode()
    {
        int eqNo = (int)PlayerData.EquipmentDB.Frag__Grenade;
        // Damage and radius come from the grenade's equipment entry at the client's owned level.
        // The client list is indexed one lower than the database.
        float Damage = Database.Equipments[eqNo].Prop1[Manager.Client.Equipments[eqNo - 1].Level];
        float Radius = Database.Equipments[eqNo].Prop2[Manager.Client.Equipments[eqNo - 1].Level];
        // The radius is squared so it can be compared with sqrMagnitude: radius 5 gives 25, and a
        // tower 3 away (9) takes Damage times the curve at 0.36.
        Radius *= Radius;

        Vector3 gerenadePos = transform.position;

        foreach (DefendTower tower in Manager.DefendTowers)
        {
            if (tower.gameObject.activeInHierarchy && !tower.TerroristBot.IsDead)
            {
                float dist = (tower.transform.position - gerenadePos).sqrMagnitude;

                if (dist < Radius)
                {
                    tower.TerroristBot.ApplyDamage(Damage * DamageCurve.Evaluate(dist / Radius),
                        false, null, PlayerAssets.Me.FPSCamera.transform, tower.transform.position, BotBodyPart.BodyMaterial.Flesh);
                }
            }
        }

        ExplosionEffect.transform.position = gerenadePos;
        // Switching it off first restarts the effect if it is still playing.
        ExplosionEffect.SetActive(false);
        ExplosionEffect.SetActive(true);

        Destroy(gameObject);
    }
}
