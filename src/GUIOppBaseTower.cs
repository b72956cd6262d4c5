/*
 * Tower marker on the opponent's base map. TowerID picks the sprite, Position sets the anchor
 * relatives, and Update grows the circles from MinRadius to MaxRadius while fading them out, then
 * starts them again. ShowEffect only switches the circles' renderers on or off; their sizes keep
 * updating.
 */
using UnityEngine;

public class GUIOppBaseTower : MonoBehaviour {

	//Hierarchy
	public UILabel lblLevel;
	public UISprite[] Circles;
	public float MinRadius;
	public float MaxRadius;
	public float CircleSpeed;

	float[] CircleSizes;
	UISprite IconMain;

	//Properties
	public ServerClientCommon.ClientTowerID TowerID {
		set {
			// A tower ID of 5 selects "opp tower 5". This property can only be set, not read.
			IconMain.spriteName = "opp tower "+((int)value).ToString();
		}
	}
	
	public Vector2 Position {
		get {
			return new Vector2(IconMain.leftAnchor.relative, IconMain.bottomAnchor.relative);
		}
		set {
			IconMain.leftAnchor.relative = IconMain.rightAnchor.relative = value.x;
			IconMain.bottomAnchor.relative = IconMain.topAnchor.relative = value.y;
		}
	}

	public void ShowEffect(bool show) {
		for (int i=0; i<Circles.Length; i++) {
			Circles[i].enabled = show;
		}
	}


	void Start () {
		IconMain = GetComponent<UISprite>();
		
		CircleSizes = new float[Circles.Length];
		for (int i=0; i<CircleSizes.Length; i++) {
			// With 4 circles, MinRadius 20 and MaxRadius 100, the start sizes are 20, 40, 60 and
			// 80.
			CircleSizes[i] = i*(MaxRadius-MinRadius)/CircleSizes.Length + MinRadius;
		}
	}

	// This is called every update
	void Update () {
		for (int i=0; i<CircleSizes.Length; i++) {
			CircleSizes[i] += CircleSpeed*Time.deltaTime;
			// A circle that reaches MaxRadius jumps back to MinRadius.
			if(CircleSizes[i]>=MaxRadius) CircleSizes[i] = MinRadius;
			Circles[i].width = Circles[i].height = (int)CircleSizes[i];
			// Alpha is 1 at MinRadius and 0 at MaxRadius; in the example above, a size of 60 gives
			// 0.5.
			Circles[i].alpha = 1-(CircleSizes[i]-MinRadius)/(MaxRadius-MinRadius);
		}
	}
}
