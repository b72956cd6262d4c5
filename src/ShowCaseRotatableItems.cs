using UnityEngine;

public class ShowCaseRotatableItems : MonoBehaviour
{
    public AnimationCurve RotationCurve;
    public float SpeedMultiplyer;
    public float AmountMultiplyer;
    public float Angle;

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Adds degrees per second; Angle keeps growing and its starting value comes from the
        // inspector.
        Angle += SpeedMultiplyer * Time.deltaTime;

        transform.localEulerAngles = new Vector3(0, Angle, 0);
	}
}
