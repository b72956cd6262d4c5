/*
 * Base tutorial panel that fades in after a delay once Show is called and fades out after Hide.
 * Timing uses unscaled real time, so the fades keep running while the game is paused. A step with
 * StopTime freezes Time.timeScale while it is shown, and disabling the panel sets timeScale back
 * to 1.
 */
using UnityEngine;

public class GUITutStep : MonoBehaviour
{
	public bool StopTime;
	UIWidget MyWidget;
	float ShowTime;
	float HideTime;
	bool IsShow;
	public virtual void Show (float delay)
	{
		MyWidget = GetComponent<UIWidget>();
		MyWidget.alpha = 0;
		ShowTime = RealTime.time + delay;
		gameObject.SetActive(true);
		IsShow = true;
	}
	public void Hide (float delay){
		HideTime = RealTime.time + delay;
		IsShow = false;
	}
	public void Start ()
	{
	}
	void OnEnable(){
		MyWidget = GetComponent<UIWidget>();
	}
	void OnDisable(){
		Time.timeScale = 1;
	}

	// Update is called once per frame
	public void Update ()
	{
		if (RealTime.time > ShowTime && IsShow) {
			// Eases alpha toward 1 by five times the remaining gap per second.
			MyWidget.alpha += RealTime.deltaTime * 5 * (1 - MyWidget.alpha);
			if(StopTime)
				Time.timeScale = 0;
		} else if (RealTime.time > HideTime && !IsShow) {
			MyWidget.alpha -= RealTime.deltaTime * 5 * MyWidget.alpha;
			// Deactivates the panel once it is nearly transparent, which triggers OnDisable and
			// resumes time.
			if (MyWidget.alpha < 0.01f)
				gameObject.SetActive(false);
		}
	}
}
