using UnityEngine;

public class GUIGoldShine : MonoBehaviour {
	public UISprite[] GoldShines;
	public AnimationCurve[] ShineCurves;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// ShineCurves must be at least as long as GoldShines, because each shine uses the curve at
		// its own index.
		for (int i = 0; i < GoldShines.Length; i ++) {
			float val = ShineCurves[i].Evaluate(Time.time);

			GoldShines[i].alpha = val;
			GoldShines[i].transform.localScale = new Vector3(val, val, val);

			// Spins at 90 degrees per second, independent of the curve.
			GoldShines[i].transform.Rotate(0, 0, Time.deltaTime * 90);
		}
	}
}
