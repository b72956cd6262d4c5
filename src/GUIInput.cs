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
        string temp = Input.value;
        ShowLable.text = GUIControl.PersianFix(temp);
    }
}
