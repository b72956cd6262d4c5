/*
 * Spins a waiting indicator in steps of RotAmount degrees every IntervalTime seconds, using a
 * coroutine started each time the object is enabled.
 */
using UnityEngine;
using System.Collections;

public class GUIWaiting : MonoBehaviour 
{
    public float IntervalTime = 0.5f;
    public float RotAmount = 45;

	// Use this for initialization
	void Start () 
    {
	
	}

    void OnEnable()
    {
        // The coroutine is started by its name string, so renaming Timer stops the spinning
        // without a compile error.
        StartCoroutine("Timer");
    }

    IEnumerator Timer()
    {
        while (true)
        {
            transform.Rotate(0, 0, RotAmount);
            yield return new WaitForSeconds(IntervalTime);
        }
    }
}
