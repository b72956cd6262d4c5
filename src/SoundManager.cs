using UnityEngine;

/// <summary>
/// Plays the bots' gunshots on a few voices, quieter the farther the shooter is from the player.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public int Voices = 4;
    public float HalfVolumeSqrDistance = 400f;

    private AudioSource[] Sources;

    void Awake()
    {
        Sources = new AudioSource[Voices];
        for (int i = 0; i < Voices; i++)
        {
            Sources[i] = gameObject.AddComponent<AudioSource>();
            Sources[i].playOnAwake = false;
            Sources[i].loop = false;
        }
    }

    public void AddShootSound(AudioClip clip, float sqrDistanceToPlayer)
    {
        foreach (AudioSource source in Sources)
        {
            if (!source.isPlaying)
            {
                source.clip = clip;
                source.volume = HalfVolumeSqrDistance / (HalfVolumeSqrDistance + sqrDistanceToPlayer);
                source.Play();
                return;
            }
        }
    }
}
