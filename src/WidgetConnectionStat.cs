/*
 * Fades its panel with ShowPercent and animates the antenna objects as a cycling signal indicator.
 */
using UnityEngine;

public class WidgetConnectionStat : MenuWidget 
{
	// ***********************************************
	private UIPanel 			MyPanel;

	public	GameObject[]		Antennas;
	public	float				delay	= 1f;

	// ***********************************************
		
	void	Start()
	{
		MyPanel = GetComponent<UIPanel>();
		LastStateIsShow	= false;
	}

	void Update() 
	{
		base.Update();

		MyPanel.alpha	= ShowPercent;

		// Cycles from 0 to Antennas.Length, advancing once every delay seconds; e.g. 3 antennas
		// with delay 1 light 0, 1, 2 and 3 antennas, then 0 again at t = 4.
		int		litCount	= Mathf.FloorToInt(Time.time / delay) % (Antennas.Length + 1);

		// All antennas are cleared first, then the first litCount are lit.
		for(int j = 0; j < Antennas.Length; j++)
			Antennas[j].SetActive(false);
		
		for(int j = 0; j < litCount; j++)
			Antennas[j].SetActive(true);
	}
}
