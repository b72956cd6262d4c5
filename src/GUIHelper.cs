/*
 * Removes its own GameObject as soon as Start runs.
 */
using UnityEngine;

public class GUIHelper : MonoBehaviour {

    void Start()
    {
        Destroy(gameObject);
    }
}
