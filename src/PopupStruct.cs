/*
 * Serializable record pairing a GUIControl popup value with a name and MenuWidget.
 */
using UnityEngine;

[System.Serializable]
public class PopupStruct
{
	public GUIControl.POPUP Popup;
	public string Name = string.Empty;
	public MenuWidget PopupWidget;
}
