/*
 * Fades its main container with ShowPercent and lowers the background music, and after
 * SearchOppDelay seconds sends an opponent-search request, using tutorial mode when the tutorial
 * object is active.
 */
using UnityEngine;

public class WidgetAttackSearch : MenuWidget 
{
	// ***********************************************
	private UIWidget 			MainContainer;
	
	public	float				SearchOppDelay;

	// ***********************************************
		
	void	Start()
	{
		MainContainer = transform.FindChild("Main Container").GetComponent<UIWidget>();
	}

	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);

		// Invoke calls methods by name, so renaming either search method silently stops the
		// request.
		if(!Manager.Me.Tutotial.gameObject.activeInHierarchy)
			Invoke("SearchForOpp", SearchOppDelay);
		else
			Invoke("SearchForOppTutorial", SearchOppDelay);
	}

	void	SearchForOpp()
	{
		// Send request to find opp
		Manager.Session.SendRequest_AtckSrch4Opp((byte)Manager.Me.AttackWhome);

		GUIControl.Me.UpdateGUIMoney();
	}

	void	SearchForOppTutorial()
	{
		// Send request to find opp
		Manager.Session.SendRequest_AtckSrch4Opp((byte)Manager.ATTACK_MODE.Tutorial);
	}

	void Update() 
	{
		base.Update();

		MainContainer.alpha = ShowPercent;

		if(!Manager.IsOnSplashScreen)
		{
			// Lowered by 2 per second with no floor here; Unity keeps AudioSource volume at or
			// above 0.
			Manager.Me.BackgroundMusic.volume	-= 2f * Time.deltaTime;
		}
	}
}
