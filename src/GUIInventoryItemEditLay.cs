/*
 * Lets a finger drag an inventory item around. OnPress stores the finger whose touch just began.
 * Update follows only that finger, and once it has moved, shifts the item by the UI camera's touch
 * delta every frame until the press ends. Hover state changes only through HoverOver and HoverOut.
 */
using UnityEngine;

public class GUIInventoryItemEditLay : GUIInventoryItem {

	protected UIRoot mRoot;
	bool IsTouched = false;
	bool IsMoving = false;
	bool IsHovered = false;
	Vector2 AxisDelta = Vector2.zero;
	Vector2 InitTouchDeltaPos = Vector2.zero;
	Vector2 PrevTouchPos = Vector2.zero;
	int FingerID = -1;

	void Start() {
		
	}

	void Update() {
	
		if (IsTouched) {

			// If the stored finger is no longer among the touches, AxisDelta keeps its previous
			// value.
			foreach (Touch touch in Input.touches) {
				if (touch.fingerId == FingerID) {
					AxisDelta = touch.position - PrevTouchPos;
					PrevTouchPos = touch.position;
					break;
				}
			}
			if (!IsMoving) {
				// A squared threshold of 0.01 means any movement over 0.1 pixel starts the drag.
				if (AxisDelta.sqrMagnitude > 0.01f ) {
					IsMoving = true;
				}
			}
		}
		else IsMoving = false;
		
		if (IsMoving) {
			// The item moves by NGUI's current touch delta, not by AxisDelta.
			transform.localPosition += (Vector3)UICamera.currentTouch.delta;
		}
	}
	
	void OnPress(bool pressed) {
		foreach (Touch touch in Input.touches) {
			// When several touches begin in the same frame, the last one in Input.touches is the
			// one kept.
			if (touch.phase.Equals (TouchPhase.Began)) {
				FingerID = touch.fingerId;
				PrevTouchPos = touch.position;
				InitTouchDeltaPos = touch.position - new Vector2 (transform.localPosition.x, transform.localPosition.y);
			}
		}
		IsTouched = pressed;
	}
	
	public void HoverOver () {
		IsHovered = true;
	}
	public void HoverOut () {
		IsHovered = false;
	}
}
