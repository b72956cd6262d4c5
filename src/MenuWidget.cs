/*
 * Queues show and hide requests for a menu panel and plays them one at a time as a 0..1
 * ShowPercent that subclasses use to animate their layout. Show and Hide add entries to the queue,
 * and Update works on the front entry each frame. Before a show it calls SetData and
 * UpdateGUIInfo, and once the queue is empty with the panel hidden it deactivates the GameObject.
 * A one-second timer raises UpdateOnSecond for a single frame so subclasses can refresh live
 * values. Subclasses declare their own Update and call base.Update so the queue keeps advancing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuWidget : MonoBehaviour
{
	public AnimationCurve ShowCurve;
	public AnimationCurve HideCurve;
	[Range(0 , 1)]
	public float ShowPercent = 1.0f;
	public bool HideBottom;
	public float AnimationTimeMultiplyer = 1.0f;
	protected bool LastStateIsShow = true;
	private float SecondTimer;
	protected bool UpdateOnSecond;
	protected string[] widgetData;
	bool DataWasSet;
	protected class SHOW
	{
		public bool Show;
		public float Delay;
		public string Data;
		public SHOW(bool show, float delay, string data){
			Show = show;
			Delay = delay;
			Data = data;
		}
	}
	protected Queue<SHOW> ShowQueue = new Queue<SHOW> ();
	protected bool IsShowing;

	public virtual void Show (float delay, string serializedData)
	{
		// Repeated show requests collapse: if the newest queued entry is already a show, this
		// request and its data are dropped.
		if (ShowQueue.Count > 0 && ShowQueue.Last().Show == true){
			return;
		}
		// The delay is stored as an absolute real-time start, and the show curve is sampled
		// relative to that moment.
		ShowQueue.Enqueue (new SHOW (true, RealTime.time + delay, serializedData));
		gameObject.SetActive (true);
	}

	public virtual void Hide ()
	{
		if (ShowQueue.Count > 0 && ShowQueue.Last().Show == false)
			return;
		ShowQueue.Enqueue (new SHOW (false, RealTime.time, string.Empty));
	}

	// parse client serialized data
	protected virtual void SetData (string serializedData)
	{
		// Fields are '#'-separated, so "a#b#c" gives three entries.
		widgetData = serializedData.Split ('#');

		DataWasSet = true;
	}

	// If you want to update GUI even if parent class didnt invoke for you
	// Useful for last second wait changes.
	public virtual void UpdateGUIInfo ()
	{
	}
	private bool PrevStat = true;
	public void Update ()
	{
		if (ShowQueue.Count > 0) {
			SHOW s = ShowQueue.Peek ();
			if (s.Show == true) {
				// Data is applied when coming out of a hide, or when the panel is already fully
				// shown, in which case the entry only refreshes data.
				if (PrevStat == false || LastStateIsShow == true) {
					SetData (s.Data);
					UpdateGUIInfo();
					PrevStat = true;
				}
				// An already shown panel needs no animation, so its entry is used up in the same
				// frame. Because LastStateIsShow starts true, the first show is instant.
				if (LastStateIsShow == true) {
					ShowQueue.Dequeue ();
				} else {
					ShowPercent = ShowCurve.Evaluate ((RealTime.time - s.Delay) * AnimationTimeMultiplyer);
					IsShowing = true;
					// ShowPercent snaps to exactly 1 once the curve is near its end.
					if (ShowPercent > 0.99f) {
						ShowQueue.Dequeue ();
						ShowPercent = 1f;
						LastStateIsShow = true;
						IsShowing = false;
					}
				}
			} else {
				if (PrevStat == true){
					PrevStat = false;
				}
				if (LastStateIsShow == false) {
					ShowQueue.Dequeue ();
				} else {
					// Hide time runs from the moment Hide was called, and ShowPercent falls from 1
					// as HideCurve rises.
					ShowPercent = 1f - HideCurve.Evaluate ((RealTime.time - s.Delay) * AnimationTimeMultiplyer);
					if (ShowPercent < 0.01f) {
						ShowQueue.Dequeue ();
						ShowPercent = 0f;
						LastStateIsShow= false;
					}
				}
			}
		} else if (LastStateIsShow == false) {
			// Show reactivates the panel.
			gameObject.SetActive (false);
		}


		// Update stats
		SecondTimer += RealTime.deltaTime;
		// The flag is cleared every frame so it lasts exactly one frame per second.
		UpdateOnSecond = false;
		if (SecondTimer >= 1) {
			// There is no per-second refresh until data has been set at least once.
			if(DataWasSet == true){
				UpdateOnSecond = true;
			}
			SecondTimer = 0;
		}
	}
}
