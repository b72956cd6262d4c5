/*
 * Button handler that opens the section chosen in the inspector, passing empty data.
 */
using UnityEngine;

public class GUISectionButton : MonoBehaviour
{
	public GUIControl.SECTION CorrespondingSection = GUIControl.SECTION.Home;
	
	public void GoToCorrespondingSection ()
	{
		GUIControl.Me.GoToSection (CorrespondingSection, string.Empty);
	}
}
