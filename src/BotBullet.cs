using UnityEngine;

/// <summary>
/// Tracer of a bot's shot: flies forward until it hits something on the bullet layer or has gone MaxDistance.
/// The damage is applied by the shooter (BotBody.Shoot).
/// </summary>
public class BotBullet : MonoBehaviour
{
    public float Speed = 200f;
    public float MaxDistance = 100f;

    private float Travelled;

    void OnEnable()
    {
        Travelled = 0;
    }

    void Update()
    {
        float step = Speed * Time.deltaTime;
        RaycastHit hitInfo;
        if (Travelled > MaxDistance ||
            Physics.Raycast(new Ray(transform.position, transform.forward), out hitInfo, step, Manager.Me.LayerBullet.value))
        {
            gameObject.SetActive(false);
            return;
        }

        transform.position += transform.forward * step;
        Travelled += step;
    }
}
