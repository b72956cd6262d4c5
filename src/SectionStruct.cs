/*
 * Inspector-editable description of one GUI section: its widget, its bottom button, the section to
 * go back to, the visible camera and the serialized data for its widget.
 */
using UnityEngine;

[System.Serializable]
public class SectionStruct
{
	public GUIControl.SECTION Section;
	public string Name = string.Empty;
	public GUIBottomButton AssociatedBottomButton;
	public MenuWidget SectionWidget;
	public GUIControl.SECTION BackSection;
	public enum CAMERA{
		None,
		Level,
		Soule
	}
	public CAMERA VisibleCamera;
	public string SerializedData = string.Empty;
}
