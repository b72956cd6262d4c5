/*
 * Mission icon on the single-player map. UpdateGUIInfo shows the background or the lock depending
 * on whether the session reports the mission as unlocked, stores the completion percent, hides the
 * rotating background at 100 and fills in the name and percent labels. Setting IsSelected to true
 * opens the SinglePlayer subsection. Update makes the back sprite pulse while selected and spins
 * the background until the mission is complete.
 */
using UnityEngine;

public class GUIMissionIcon : MonoBehaviour {
	//Hierarchy
	public UnityEngine.TextAsset MissionData;
	public UISprite sprBack;
	public UILabel lblName;
	public UILabel lblPercent;
	public UISprite iconLock;
	public float RotSpeed;
	public float RotAmount;
	public AnimationCurve RotationCurve;
	public float ScaleSpeed;
	public float ScaleAmount;
	public AnimationCurve ScaleCurve;
	public Transform BackgroundTrans;
	
	/// <summary>
	/// Must be set before UpdateGUIInfo, because it indexes both MissionNames and the session
	/// queries.
	/// </summary>
	internal int MissionNo;
	bool _IsSelected;
	internal int MissionPercent = 0;

	//Properties:
	public bool IsSelected {
		set {
			_IsSelected = value;
			if (value) {
				// The argument is "number#x#y"; mission 3 at local position (120, -40) sends
				// "3#120#-40". Only true navigates, and it does so on every assignment.
				GUIControl.Me.GoToSubSection(GUIControl.SUBSECTION.SinglePlayer, MissionNo.ToString()+"#"+transform.localPosition.x.ToString()+"#"+transform.localPosition.y.ToString());
			}
		}
		get {
			return (_IsSelected);
		}
	}
	
	//Functions:
	void Start () {
	
	}

	public void UpdateGUIInfo() {
		if(Manager.Session.Func_SPIsUnlocked(MissionNo)){
			sprBack.gameObject.SetActive(true);
			iconLock.gameObject.SetActive(false);
		}
		else{
			sprBack.gameObject.SetActive(false);
			iconLock.gameObject.SetActive(true);
		}
		MissionPercent = Manager.Session.Func_SPPercents(MissionNo);
		if(MissionPercent == 100){
			BackgroundTrans.gameObject.SetActive(false);
		}
		else{
			BackgroundTrans.gameObject.SetActive(true);
		}
		lblName.text = GUIControl.PersianFix(ServerClientCommon.Database.SinglePlayerMissions.MissionNames[MissionNo]);
		// A value of 75 shows as "75 %".
		lblPercent.text = string.Format("{0} %", MissionPercent);
	}
	
	void Update () {
		if (_IsSelected) {
			// The pulse uses global Time.time, so its phase doesn't restart when the icon is
			// selected.
			sprBack.transform.localScale = new Vector3 (1, 1, 1) * ScaleCurve.Evaluate(Time.time*ScaleSpeed) * ScaleAmount;
		}
		else {
			// Each frame covers deltaTime×5 of the remaining gap to 0.95; at 60 fps that is about
			// 8%.
			sprBack.transform.localScale = Vector3.Lerp(sprBack.transform.localScale, new Vector3(0.95f, 0.95f, 0.95f), Time.deltaTime*5f);
		}
		if (MissionPercent<100) {
			BackgroundTrans.Rotate(0, 0, RotSpeed*Time.deltaTime);
		}
	}
}
