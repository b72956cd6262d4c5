/*
 * Pulses selection arrows in and out. Start records each arrow's position and assigns the
 * directions left, right, down and up by index. Update moves every arrow along its direction by
 * SizeMultiplier times the curve value at scaled time.
 */
using UnityEngine;

public class GUITowerSelectionArrows : MonoBehaviour 
{
    public Transform[] Arrows;

    public float SizeMultiplier;
    public float TimeMultiplier;
    public AnimationCurve AnimCurve;

    /// <summary>
    /// Both arrays hold four entries, matching the four directions, so Arrows must have no more
    /// than four elements.
    /// </summary>
    private Vector3[] InitPoses = new Vector3[4];
    private Vector3[] Directions = new Vector3[4];

	// Use this for initialization
	void Start () 
    {
        for (int i = 0; i < Arrows.Length; i++)
            InitPoses[i] = Arrows[i].localPosition;

        Directions[0] = new Vector3(-1, 0, 0);
        Directions[1] = new Vector3(1, 0, 0);
        Directions[2] = new Vector3(0, -1, 0);
        Directions[3] = new Vector3(0, 1, 0);
	}
	
	// Update is called once per frame
	void Update () 
    {
        float offset = SizeMultiplier * AnimCurve.Evaluate(Time.time * TimeMultiplier);

        for (int i = 0; i < Arrows.Length; i++)
            Arrows[i].localPosition = InitPoses[i] + offset * Directions[i];
	}
}
