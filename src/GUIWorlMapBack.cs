using UnityEngine;


public class GUIWorlMapBack : MonoBehaviour
{
    UITexture MyTexture;
    float U;

	// Use this for initialization
	void Start () 
    {
        MyTexture = GetComponent<UITexture>();
    }

    void OnEnable()
    {
        // The scroll restarts from 0 on each enable.
        U = 0;
    }

    // Update is called once per frame
    void Update()
    {
        MyTexture.uvRect = new Rect(U, 0, 1, 1);

        // Scrolls 0.004 of the width per second, a full width every 250 s.
        U -= Time.deltaTime * 0.004f;
    }
}
