/*
 * Runs the strike intro screen. SetData shows the backing sprite and resets the timer. Update
 * waits one real second off the splash screen with the widget fully shown; if the first data item
 * is "AttackOpp", it hides the backing and opens the Strike section.
 */
using UnityEngine;
using System.Security.Cryptography;
using PlayerData;
using ServerClientCommon;

public class WidgetStrikeBegin : MenuWidget
{
	public UISprite sprBackBegin;
	UIWidget MainContainer;
	float Timer;
	bool Finished;

	void Start()
	{
		MainContainer=transform.FindChild("Main Container").GetComponent<UIWidget>();
	}

	void OnEnable()
	{
		sprBackBegin.alpha=1;
	}

	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);

		sprBackBegin.alpha=1;
		Timer=RealTime.time;
		Finished=false;
	}

	void Update()
	{
		base.Update();
		MainContainer.alpha=ShowPercent;

		// Finished stops GoToSection from repeating, and SetData resets it so each new showing
		// waits the full second again.
		if(!Finished && !Manager.IsOnSplashScreen && RealTime.time-Timer>1 && ShowPercent>0.99f)
		{
			if(widgetData[0]=="AttackOpp")
			{
				sprBackBegin.alpha=0;
				GUIControl.Me.GoToSection(GUIControl.SECTION.Strike,string.Empty);
				Finished=true;
			}
		}
	}

}
