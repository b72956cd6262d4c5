/*
 * Animated frame around a mission. Setting Percent from 0 to 1 fades the widget in, slides the
 * four edge markers inward, grows the frame's height and unwinds its rotation. MyWidget is cached
 * in Start, so Percent must not be set before Start has run.
 */
using UnityEngine;

public class GUIMissionIndicator : MonoBehaviour {

	//Hierarchy
	public UISprite LeftIndic;
	public UISprite RightIndic;
	public UISprite BottomIndic;
	public UISprite TopIndic;
	public UIWidget IndicContainer;
	public UISprite Frame;
	UIWidget MyWidget;

	//Components
	public int IndicFar = 400;
	public int IndicMargin = 70;
	public int Rotation = 60;
	public int FramSize = 160;


	//Properties
	public float Percent {
		set {
			MyWidget.alpha = value;
			// With the defaults, 0 gives -400 and 400, 0.5 gives -235 and 235, and 1 gives -70 and
			// 70.
			float posofset = IndicFar * (value - 1) - IndicMargin * value;
			float negofset = IndicFar * (1 - value) + IndicMargin * value;
			LeftIndic.transform.localPosition = new Vector3 (posofset, 0, 0);
			BottomIndic.transform.localPosition = new Vector3 (0, posofset, 0);
			RightIndic.transform.localPosition = new Vector3 (negofset, 0, 0);
			TopIndic.transform.localPosition = new Vector3 (0, negofset, 0);
			Frame.width = FramSize;
			// Height goes from 20 up to FramSize; at 0.5 with FramSize 160 it is 0.5×140+20 = 90.
			Frame.height = (int)(value*(FramSize-20f) + 20f);
			// Rotation goes from 60 degrees at 0 down to 0 at 1.
			IndicContainer.transform.localEulerAngles = new Vector3 (0, 0, Rotation * (1 - value));
		}
	}
	//Methods
	void Start () {
		MyWidget = GetComponent<UIWidget>();
	}
	
	void Update () {
		
	}
}
