using UnityEngine;

/// <summary>
/// Ground marker shown where the team was ordered to move; it hides itself after Duration, so the next order replays it.
/// </summary>
public class TeamMoveEffect : MonoBehaviour
{
    public float Duration = 1f;

    private float StartTime;

    void OnEnable()
    {
        StartTime = Time.time;
    }

    void Update()
    {
        if (Time.time - StartTime > Duration)
            gameObject.SetActive(false);
    }
}
