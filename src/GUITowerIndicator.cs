/*
 * Places an edge marker for the special tower chosen by IndicatorType, projecting its target
 * position through the player's camera after each frame's updates. The marker hides itself once
 * that tower is inactive. When the tower is off the sides or behind, the marker brightens and
 * shows a flash aimed from the screen centre.
 */
using UnityEngine;

public class GUITowerIndicator : MonoBehaviour {
	public SpecialTower.SpecialTowerID IndicatorType;

	private UISprite icnMain;
	private UISprite icnFlash;
	private UILabel lblMain;

	private GUIOppBaseTower Effect;

	public float MinHeightFraction = 0.4f;
    private float DistanceMltplyr = 0.5f;

	void Awake() {
		icnMain = GetComponent<UISprite>();
		icnFlash = transform.FindChild("Flash").GetComponent<UISprite>();
		lblMain = transform.FindChild("Label Main").GetComponent<UILabel>();
		Effect = GetComponent<GUIOppBaseTower>(); 
	}

	void LateUpdate() {
		if (!Manager.SpecialTowers[(int)IndicatorType].gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
			return;
		}
        Vector3 ScreenPos = PlayerAssets.Me.FPSCamera.WorldToScreenPoint(Manager.SpecialTowers[(int)IndicatorType].TargetPosition);

		bool FlashShow = false;

		float WorldSign = ScreenPos.z < 0 ? -1 : 1;

		// A point behind the camera has negative z; flipping the whole vector makes z positive and
		// negates x and y.
		ScreenPos *= WorldSign;

		// Clamps to 4% and 96% of the width; on a 1000 px screen, x stays between 40 and 960.
		if (ScreenPos.x < 0.04f * Screen.width) {
			ScreenPos = new Vector3(0.04f * Screen.width, ScreenPos.y, ScreenPos.z);
			FlashShow = true;
		}
		else if (ScreenPos.x > 0.96f * Screen.width) {
			ScreenPos = new Vector3(0.96f * Screen.width, ScreenPos.y, ScreenPos.z);
			FlashShow = true;
		}
		else if (WorldSign < 0)
		{
			// Behind the player but within the width, the marker keeps its last placement.
			return;
		}
		if (WorldSign < 0 && ScreenPos.y < MinHeightFraction * Screen.height) {
			ScreenPos = new Vector3(ScreenPos.x, MinHeightFraction * Screen.height, ScreenPos.z);
			FlashShow = true;
		}
		if (FlashShow)
			icnMain.alpha = 1;
		else
			icnMain.alpha = 0.4f;

		Effect.ShowEffect(FlashShow);

		// Equal left and right, and equal top and bottom, relative anchors pin the marker to one
		// point given as a screen fraction.
		icnMain.leftAnchor.relative = icnMain.rightAnchor.relative = ScreenPos.x / Screen.width;
		icnMain.topAnchor.relative = icnMain.bottomAnchor.relative = ScreenPos.y / Screen.height;

		icnFlash.gameObject.SetActive(false);
		if (FlashShow) {
			icnFlash.gameObject.SetActive(true);

			float RotationAmount = 0;

			if (ScreenPos.z < 0)
				RotationAmount += 180;

			// 57.297 converts the Atan2 radians to degrees.
			icnFlash.transform.localEulerAngles = new Vector3(0, 0, RotationAmount + 57.297f * Mathf.Atan2(ScreenPos.y - Screen.height / 2f, ScreenPos.x - Screen.width / 2f));
		}
	}
}
