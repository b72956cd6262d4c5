/*
 * A serializable record that ties a sub-section id and name to its widget and its data string.
 */
using UnityEngine;

[System.Serializable]
public class SubSectionStruct
{
	public GUIControl.SUBSECTION SubSection;
	public string Name = string.Empty;
	public MenuWidget SubSectionWidget;
	public string SerializedData = string.Empty;
}
