/*
 * "Attack here" marker. Its circles shrink from MaxRadius, growing more opaque as they shrink,
 * then start again at full size. Start spaces them out evenly. Position reads and writes anchor
 * relatives, and z is stored separately.
 */
using UnityEngine;

public class GUIOppBaseAttackHere : MonoBehaviour {
	
	//Hierarchy
	public AnimationCurve Curve;
	public UISprite[] Circles;
	public float MinRadius;
	public float MaxRadius;
	public float CircleSpeed;
	
	float[] CircleSizes;
	UISprite IconMain;
	float Y;
	
	//Properties
	public Vector3 Position {
		get {
			return new Vector3(IconMain.leftAnchor.relative, IconMain.bottomAnchor.relative, Y);
		}
		set {
			// Giving the left and right anchors (and the bottom and top) the same relative value
			// pins the icon to one point of its parent.
			IconMain.leftAnchor.relative = IconMain.rightAnchor.relative = value.x;
			IconMain.bottomAnchor.relative = IconMain.topAnchor.relative = value.y;
			Y = value.z;
		}
	}
	
	
	void Start () {
		IconMain = GetComponent<UISprite>();
		
		CircleSizes = new float[Circles.Length];
		for (int i=0; i<CircleSizes.Length; i++) {
			// With 4 circles and MaxRadius 100, the start sizes are 0, 25, 50 and 75.
			CircleSizes[i] = i*MaxRadius/CircleSizes.Length;
			Circles[i].width = Circles[i].height = (int)CircleSizes[i];
			Circles[i].alpha = 0;
		}
	}
	
	// This is called every update
	void Update () {
		for (int i=0; i<CircleSizes.Length; i++) {
			CircleSizes[i] -= CircleSpeed*Time.deltaTime;
			// Once a circle shrinks to 1 or less, it jumps back to MaxRadius.
			if(CircleSizes[i]<=1) CircleSizes[i] = MaxRadius;
			Circles[i].width = Circles[i].height = (int)CircleSizes[i];
			// A size of 25 out of 100 gives an alpha of 0.75.
			Circles[i].alpha = 1-CircleSizes[i]/MaxRadius;
		}
	}
}
