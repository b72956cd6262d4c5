/*
 * Runs the loading screen. On start it shows a random tip and records the start time. Each frame
 * it fades the panel with ShowPercent and fades the logo out; once FadeStart seconds have passed
 * it fades the black backing too.
 */
using UnityEngine;
using PlayerData;
using ServerClientCommon;

public class WidgetSplashScreen : MenuWidget
{
	public UIProgressBar progress;
	public UILabel lblTipOfTheDay;
	public UISprite BlackBack;
	public UITexture Logo;
	public float FadeStart;
	public float FadeSpeed;
	public string[] TipOfTheDays;

	UIPanel MyPanel;
	float StartTime=1000;

	void Start()
	{
        base.gameObject.SetActive(true);
        MyPanel = GetComponent<UIPanel>();
		
		// Random.value lies in 0..1 and is scaled by Length-1 before rounding, so with 5 tips a
		// roll of 0.6 gives 2.4 and picks index 2.
		lblTipOfTheDay.text=TipOfTheDays[Mathf.RoundToInt(Random.value*(TipOfTheDays.Length-1))];
		StartTime=Time.time;
	}


	public void SetPercent(float percent)
	{
		progress.value=Mathf.Min(Mathf.Max(0.01f,percent),100);
	}

	void Update()
	{
		base.Update();

		MyPanel.alpha=ShowPercent;

		Logo.alpha=Mathf.Max(Logo.alpha-FadeSpeed*Time.deltaTime,0);

		if(Time.time>FadeStart+StartTime)
		{
			BlackBack.alpha=Mathf.Max(BlackBack.alpha-FadeSpeed*Time.deltaTime,0);
		}
	}

}
