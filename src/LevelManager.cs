/*
 * Registers the level as a static instance, hides its bonus point markers, and swaps between
 * build-time and attack-time object sets as the component is enabled and disabled. On disable it
 * also passes the level's attack field of view to the ironsights component.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    internal Transform[] BonusPoints;
    public float AttackCamFOV = 50;

    public Vector2 MinMaxY;
    public BuildTimeCamera BuildCamera;
    public LineOfSight LOSPlane;

    public GameObject BonusPointsParent;
    public AudioClip AmbientAudioClip;
    public AudioClip BackgroundMusicClip;

    public GameObject[] AttackTimeOnlyObjects;
    public GameObject[] BuildtTimeOnlyObjects;

    public static LevelManager Me=null;

	void Awake()
    {
        Me = this;

        BonusPoints = BonusPointsParent.GetComponentsInChildren<Transform>();

        // GetComponentsInChildren puts the parent's own Transform first, so starting at 1 skips
        // it. Every other entry must have a MeshRenderer.
        for (int z = 1; z < BonusPoints.Length; z++)
        {
            BonusPoints[z].GetComponent<MeshRenderer>().enabled = false;
        }
	}

    void OnEnable()
    {
        // Enabling hides the attack-only objects and shows the build-only ones, and OnDisable
        // reverses both. Null entries are skipped.
        foreach (GameObject g in AttackTimeOnlyObjects)
        {
            if (g != null)
                g.SetActive(false);
        }

        foreach (GameObject g in BuildtTimeOnlyObjects)
        {
            if (g != null)
                g.SetActive(true);
        }
    }

    void OnDisable()
    {
        foreach (GameObject g in AttackTimeOnlyObjects)
        {
            if (g != null)
                g.SetActive(true);
        }

        foreach (GameObject g in BuildtTimeOnlyObjects)
        {
            if (g != null)
                g.SetActive(false);
        }

        // The field of view is handed over only when Manager.Me exists.
        if (Manager.Me != null)
            Manager.Me.IronsightsComponent.defaultFov = AttackCamFOV;
    }
}
