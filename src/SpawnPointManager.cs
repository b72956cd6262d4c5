/*
 * Collects every direct child transform, in hierarchy order, into SpawnPoints when the component
 * starts.
 */
using UnityEngine;

public class SpawnPointManager : MonoBehaviour
{
    public LevelManager levelManager;
    public string LevelName;
    internal Transform[] SpawnPoints;

    void Start ()
    {
        SpawnPoints = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
            SpawnPoints[i] = transform.GetChild(i);
	}
}
