/*
 * Slides this widget vertically with ShowPercent, using the top anchor offset captured in Start as
 * its travel distance.
 */
using UnityEngine;

public class WidgetBottom : MenuWidget 
{
	public	UISprite		icnSale;

	private UIWidget MainContainer;



	private int InitValue;


	// ***********************************************
	
	void	Start()
	{
		MainContainer = GetComponent<UIWidget>();
		InitValue = MainContainer.topAnchor.absolute;
	}

	void Update() 
	{
		base.Update();

		// ShowPercent 1 gives top InitValue and bottom 0; at 0 the widget sits just below its
		// resting place.
		MainContainer.topAnchor.absolute = (int)(InitValue * (ShowPercent));
		MainContainer.bottomAnchor.absolute = (int)(InitValue * (ShowPercent - 1f));
	}
}
