/*
 * Lets the player rename. SetData loads the current name into an input label and a display label.
 * Update enables OK only for a valid length. OK sends the rename request and closes the widget.
 */
using UnityEngine;

using ServerClientCommon;

public class WidgetChangeName : MenuWidget 
{
	// ***********************************************
	public 		UILabel		lblName;
	public		UILabel		lblInput;
	public		UIButton	btnOK;

	// ***********************************************
	private 	UIWidget 			CenterContainer;
	
	// ***********************************************
	
	void	Start()
	{
		CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget>();
	}

	
	protected override void SetData(string serializedData)
	{
		base.SetData (serializedData);

		string	tempName	= string.Empty;

		// Drops '\0' characters so none from the stored name reach the labels.
		foreach(char c in Manager.Client.Name)
			if(c != '\0')
				tempName += c;

		lblInput.text	= tempName;
		// The display label gets the PersianFix output, while the input keeps the plain text that
		// OK sends.
		lblName.text = GUIControl.PersianFix(tempName);
	}

	public	void	btnOK_Clicked()
	{
		Manager.Session.SendRequest_UsrChngNam(lblInput.text, 1);

		GUIControl.Me.GoBack();
	}
	
	void Update() 
	{
		base.Update();

		// Length is read from the display label, so the 1 to CONSTANTS.ClientNameCnt limit applies
		// to its text.
		if(0 < lblName.text.Length && lblName.text.Length <= CONSTANTS.ClientNameCnt)
			btnOK.isEnabled = true;
		else
			btnOK.isEnabled = false;

		CenterContainer.alpha	= ShowPercent;
	}
}
