/*
 * Fades its panel with ShowPercent and calls Reset on the large reward display each time it
 * receives data.
 */
using UnityEngine;

public class WidgetDailyReward : MenuWidget 
{
	// ***********************************************
	private UIPanel MyPanel;
	public GUIDailyRewardBig	GuiRewardBig;
	// ***********************************************
		
	void	Start()
	{
		MyPanel = GetComponent<UIPanel>();
	}


	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);
		GuiRewardBig.Reset();
	}

	void Update() 
	{
		base.Update();

		MyPanel.alpha	= ShowPercent;
	}
}
