/*
 * Hit activates the first idle effect from a fixed pool, passes it the hit source and sometimes
 * plays a pain sound. Each frame, the blood overlay is shown below half health and given the
 * health fraction.
 */
using UnityEngine;

public class GUIHitmanager : MonoBehaviour
{
    public GUIHitEffect[] HitEffects;
    public GUIBloodMain BloodMain;

    public AudioClip[] painSounds;
    private AudioSource aSource;

    public void Hit(Vector3 hitSourcePos)
    {
        foreach (GUIHitEffect HitEffect in HitEffects)
        {
            if (!HitEffect.gameObject.activeInHierarchy)
            {
                HitEffect.gameObject.SetActive(true);
                // Integer Random.Range excludes the upper bound, so 5 comes up one time in ten,
                // and a sound that is already playing is never cut off.
                if (!aSource.isPlaying && Random.Range(0, 10) == 5)
                {
                    aSource.clip = painSounds[Random.Range(0, painSounds.Length)];
                    aSource.Play();
                }

                HitEffect.Hit(hitSourcePos);
                // Only one effect is used per hit; if every effect is already active, the hit
                // shows nothing.
                break;
            }
        }
    }

    void Awake()
    {
        foreach (GUIHitEffect HitEffect in HitEffects)
            HitEffect.gameObject.SetActive(true);

        foreach (GUIHitEffect HitEffect in HitEffects)
            HitEffect.gameObject.SetActive(false);

        aSource = gameObject.AddComponent<AudioSource>();
        aSource.loop = false;
        aSource.Stop();
    }

    void OnEnable()
    {
        foreach (GUIHitEffect HitEffect in HitEffects)
            HitEffect.gameObject.SetActive(false);

        aSource.Stop();
    }

    void Update()
    {
        FPSPlayer player = PlayerAssets.Me.FPSPlayerComponent;
        // For example, 40 of 100 points gives 0.4, which is below 0.5, so the blood shows with
        // healthFraction 0.4.
        float HitFraction = player.HitPoints.Value / player.MaxHitPoints.Value;
        if (HitFraction < 0.5f)
        {
            BloodMain.gameObject.SetActive(true);
            BloodMain.healthFraction = HitFraction;
        }
        else
        {
            BloodMain.gameObject.SetActive(false);
        }
    }
}
