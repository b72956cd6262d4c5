/*
 * Shows arrows beside a horizontal scroll view. Both are hidden when the bar size is over 0.9,
 * meaning the content nearly fits. Otherwise the left arrow hides when the value is below 0.01 (at
 * the start) and the right arrow hides when it is above 0.99 (at the end).
 */
using UnityEngine;

public class GUIScrollViewAdditional : MonoBehaviour {


	//Hierarchy
	public UISprite LeftIndicator;
	public UISprite RightIndicator;

	UIScrollBar ScrollBar;
	
	//Methods
	void Start () {
		// `as` gives null if the horizontal scroll bar isn't a UIScrollBar.
		ScrollBar = (GetComponent<UIScrollView>().horizontalScrollBar as UIScrollBar);
	}

	void Update () {
		if (ScrollBar.barSize > 0.9f) {
			LeftIndicator.gameObject.SetActive(false);
			RightIndicator.gameObject.SetActive(false);
		}
		else {
			LeftIndicator.gameObject.SetActive(true);
			RightIndicator.gameObject.SetActive(true);
			if (ScrollBar.value < 0.01f) {
				LeftIndicator.gameObject.SetActive(false);
			}
			else if (ScrollBar.value > 0.99f) {
				RightIndicator.gameObject.SetActive(false);
			}
		}
	}
}
