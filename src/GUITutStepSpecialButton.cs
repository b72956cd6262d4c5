using UnityEngine;

public class GUITutStepSpecialButton : GUITutStep
{	// Use this for initialization
	void Start ()
	{
		base.Start ();
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Adds no behaviour; fading and time stopping come from the base step.
		base.Update ();
	}
}
