using UnityEngine;

/// <summary>
/// Aiming laser of a weapon: a beam stretched along its z axis from the muzzle to the Target (the enemy's head).
/// </summary>
public class BotLaser : MonoBehaviour
{
    public Transform Target;

    void LateUpdate()
    {
        if (Target == null)
            return;

        Vector3 beam = Target.position - transform.position;
        transform.rotation = Quaternion.LookRotation(beam);
        transform.localScale = new Vector3(1, 1, beam.magnitude);
    }
}
