/*
 * Fades and spins two splash sprites. Each alpha follows the curve scaled by AlphaMultiplayer, and
 * the sprites rotate in opposite directions at one degree per second.
 */
using UnityEngine;

public class GUIUpgradeIcon : MonoBehaviour
{
    public AnimationCurve Curve;
    public UISprite Splash1;
    public UISprite Splash2;
    public float AlphaMultiplayer = 1;
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        Splash1.alpha = Curve.Evaluate(Time.time) * AlphaMultiplayer;
        Splash1.transform.Rotate(0, 0, Time.deltaTime, Space.World);

        // Sampling the curve two seconds ahead puts Splash2's fade out of phase with Splash1.
        Splash2.alpha = Curve.Evaluate(Time.time + 2) * AlphaMultiplayer;
        Splash2.transform.Rotate(0, 0, -Time.deltaTime, Space.World);
	}
}
