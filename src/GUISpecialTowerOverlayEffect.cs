/*
 * Keeps an overlay over a special tower on screen and spins two circles whose speed and opacity
 * rise while the overlay is selected. Assigning a non-null tower activates the overlay. LateUpdate
 * projects the tower's TargetPosition through the build camera and pins the widget's anchors to
 * that screen position. It then eases the spin toward the speed that Selected sets.
 */
using UnityEngine;

public class GUISpecialTowerOverlayEffect : MonoBehaviour
{
	public UILabel lblName;
	public UISprite CircleIn;
	public UISprite CircleOut;
	public UISprite CircleStatic;
	public GameObject Arrows;
	public float InitRotSpeedDeactive;
	public float InitRotSpeedActive;

	private UIWidget Widget;

	private float DesRotSpeed;
	private float RotSpeed;

	public SpecialTower MyTower {
		get { return _MyTower; }
		set {
			_MyTower = value;
			if (value != null) {
				gameObject.SetActive (true);
			}
		}
	}
	private SpecialTower _MyTower;
	public bool Selected {
		set {
			Arrows.SetActive (value);
			
			if(value){
				DesRotSpeed = InitRotSpeedActive;
			}else{
				DesRotSpeed = InitRotSpeedDeactive;
			}
		}
	}

	void Awake ()
	{
		Widget = GetComponent<UIWidget> ();
		DesRotSpeed = InitRotSpeedDeactive;
	}

	void LateUpdate ()
	{
		LevelManager LM = LevelManager.Me;
		if (_MyTower == null || LM == null)
			return;
		Vector3 MyPos = LM.BuildCamera.GetComponent<Camera> ().WorldToScreenPoint (_MyTower.TargetPosition);
		// Both horizontal anchors get the same screen fraction, and the vertical pair below does
		// the same, so the widget is centred on the projected point.
		Widget.rightAnchor.relative = Widget.leftAnchor.relative = MyPos.x / Screen.width;
		Widget.topAnchor.relative = Widget.bottomAnchor.relative = MyPos.y / Screen.height;
		Widget.UpdateAnchors ();

		float dt = Time.smoothDeltaTime;
		// Each frame RotSpeed closes dt of its gap to the target speed, an exponential ease at a
		// rate of one per second.
		RotSpeed += dt * 1 * (DesRotSpeed - RotSpeed);
		CircleIn.transform.Rotate (0, 0, RotSpeed * dt, Space.World);
		// The outer circle spins the opposite way at twice the speed.
		CircleOut.transform.Rotate (0, 0, -RotSpeed * dt * 2, Space.World);
		// Opacity grows with speed above the idle value. With an idle speed of 20 and an active
		// speed of 100, reaching 100 gives (100 - 20) / 100 = 0.8.
		CircleOut.alpha = CircleIn.alpha = (RotSpeed - InitRotSpeedDeactive) / InitRotSpeedActive;
	}

}
