/*
 * Copies the text of this object's UIInput, here named Input, through GUIControl.PersianFix into
 * ShowLable.
 */
using UnityEngine;

public class GUIInput : MonoBehaviour {

    public UILabel ShowLable;



    UIInput Input;
    void Start()
    {
        Input = GetComponent<UIInput>();
    }
    public void ShowText()
    {
        ShowLable.text = GUIControl.PersianFix(Input.value);
    }
}
