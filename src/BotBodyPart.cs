using UnityEngine;

/// <summary>
/// A hit zone of a bot (head, chest...). The player's shots are tested against the zones of the defenders.
/// </summary>
public class BotBodyPart : MonoBehaviour
{
    public enum BodyMaterial { Flesh }

    public bool IsHead;
    public float Radius = 0.3f;
    public float DamageMultiplier = 1f;

    /// <summary>
    /// Is this zone on the ray nearer than distance? If so, distance becomes the distance to it.
    /// </summary>
    public bool IsOnRay(Vector3 origin, Vector3 direction, ref float distance)
    {
        Vector3 toPart = transform.position - origin;
        float along = Vector3.Dot(toPart, direction);
        if (along <= 0 || along >= distance)
            return false;

        if ((origin + direction * along - transform.position).sqrMagnitude > Radius * Radius)
            return false;

        distance = along;
        return true;
    }
}
