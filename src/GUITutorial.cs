/*
 * Runs the tutorial as a sequence of GUITutStep panels whose index is saved under the "Tut" key,
 * where -1 means finished. Continue picks which part of the sequence to play for the main base or
 * the opponent base. The GotoNextStep variants advance the saved index and show the new step after
 * different delays. Setting Step hides every step, or the whole tutorial when finished, so the
 * current step has to be shown again afterwards. Update fades the tutorial widget in once
 * ShowDelay has passed.
 */
using UnityEngine;
using Soomla;


public class GUITutorial : MonoBehaviour
{
	public int MaxTowersToShowDefendTutorial;
	public int MaxXPToShowTutorial;
	public int GreetingFirstStep;
	public int AttackFirstStep;
	public int HowToDefendFirstStep;
	public GUITutStep[] Steps;
	public float ShowDelay;
	public float ShowSpeed;
	float StartTime;
	UIWidget MyWidget;
	
	public int Step{
		get{
			// The index is read back from storage on every access, and a missing value means step
			// 0.
			string result = KeyValueStorage.GetValue("Tut");
			int retValue = 0;
			if (!string.IsNullOrEmpty (result)) {
				retValue = int.Parse (result);
			}
			return retValue;
		}
		set{
			// Any index past the last step counts as finished and is saved as -1.
			if (value == -1 || value >= Steps.Length) {
				KeyValueStorage.SetValue("Tut", (-1).ToString());
				gameObject.SetActive(false);
			}
			else{
				KeyValueStorage.SetValue("Tut", value.ToString());
				foreach(GUITutStep s in Steps)
					s.gameObject.SetActive(false);
			}
		}
	}

	public void FinishCurrentStep(){
		// Reads the saved index, adds one and writes it back through the setter.
		Step ++;
	}

	public void ShowCurrentStep(float delay){
		if (Step >= 0 && Step < Steps.Length)
			Steps [Step].Show (delay);
	}
	
	public void GotoNextStep(){
		FinishCurrentStep ();
		ShowCurrentStep(0.2f);
	}

	public void GotoNextStepLongDelay(){
		FinishCurrentStep ();
		ShowCurrentStep (1.0f);
	}
	
	public void GotoNextStepVeryLongDelay(){
		FinishCurrentStep ();
		ShowCurrentStep (5f);
	}

	public void Continue (bool MainBase)
	{
		// The tutorial is skipped when it is already finished or the player's XP is above the
		// limit.
		if (Step == -1 || Manager.Client.XP > MaxXPToShowTutorial) {
			gameObject.SetActive (false);
			return;
		}
		MyWidget = GetComponent<UIWidget>();
		gameObject.SetActive (true);
		StartTime = RealTime.time;
		MyWidget.alpha = 0;
		// The greeting restarts from its first step until the attack part is reached. For example,
		// with GreetingFirstStep 0 and AttackFirstStep 3, a saved 2 restarts at 0. The defend part
		// is chosen only while the tower slot at MaxTowersToShowDefendTutorial is still empty.
		if (Step < AttackFirstStep && MainBase == true)
			Step =  GreetingFirstStep;
		else if (Step < HowToDefendFirstStep && MainBase == false)
			Step = AttackFirstStep;
		else if (Step < Steps.Length && MainBase == true && Manager.Client.Towers [MaxTowersToShowDefendTutorial].ID == ServerClientCommon.ClientTowerIDs.Empty)
			Step = HowToDefendFirstStep;
		else
			Step = -1;
		if (MainBase)
			ShowCurrentStep (0.2f);
		else
			ShowCurrentStep (5f);

		// Reports the chosen step as a tag, which is -1 when the tutorial is finished.
		OneSignal.SendTag ("TutStep", Step.ToString());
	}


	void Update ()
	{
		if (RealTime.time > StartTime + ShowDelay) {
			MyWidget.alpha = Mathf.Clamp01(MyWidget.alpha + RealTime.deltaTime * ShowSpeed);
		}
	}

	public void OppBase_Clicked ()
	{
		// Simulates a tap on the opponent base at 75% of the screen width and 15% of its height.
		GUIControl.Me.FindSection<WidgetOpponentBase> (GUIControl.SECTION.OppBase).User_Taped (new Vector3 (Screen.width * 0.75f, Screen.height * 0.15f, 0));
	}
}
