/*
 * A three-way setting toggle that shows one of the child objects L, M or H and stores the choice
 * in PlayerPrefs under PrefName. Start finds the children, reads the sprite width, then restores
 * the saved value, or InitialCond when nothing is saved. A click picks low, medium or high from
 * where the mouse lands relative to the button's centre. Subclasses override SetLOW, SetMED and
 * SetHIGH to apply the setting.
 */
using UnityEngine;

public class GUIThreeStateButton : MonoBehaviour {

    public string PrefName;
    /// <summary>
    /// Falls back to 2, medium, when PlayerPrefs has no saved value.
    /// </summary>
    public int InitialCond = 2;

    private float ButtonWidth;

    private GameObject L;
    private GameObject M;
    private GameObject H;

	// Use this for initialization
	void Start () 
    {
        L = transform.FindChild("L").gameObject;
        M = transform.FindChild("M").gameObject;
        H = transform.FindChild("H").gameObject;

        ButtonWidth = transform.GetComponent<UISprite>().width;

        if (PlayerPrefs.HasKey(PrefName))
            InitialCond = PlayerPrefs.GetInt(PrefName);

        SetCondition(InitialCond);
	}

    public void Clicked()
    {
        // The button is split into thirds around its centre: with a width of 300, a click more
        // than 50 pixels left of centre picks 1, more than 50 pixels right picks 3, and anything
        // between picks 2.
        if(Input.mousePosition.x < GUIControl.GuiCamera.WorldToScreenPoint(transform.position).x - ButtonWidth/6)
            SetCondition(1);
        else if(Input.mousePosition.x > GUIControl.GuiCamera.WorldToScreenPoint(transform.position).x + ButtonWidth/6)
            SetCondition(3);
        else
            SetCondition(2);
    }

    private void SetCondition(int cond)
    {
        switch (cond)
        {
            case 1:
                L.SetActive(true);
                M.SetActive(false);
                H.SetActive(false);
                SetLOW();
                break;
            case 2:
                L.SetActive(false);
                M.SetActive(true);
                H.SetActive(false);
                SetMED();
                break;
            case 3:
                L.SetActive(false);
                M.SetActive(false);
                H.SetActive(true);
                SetHIGH();
                break;
        }

        // The value is saved even when it is not 1 to 3; in that case no child is switched and no
        // hook runs.
        PlayerPrefs.SetInt(PrefName, cond);
    }

    public virtual void SetLOW()
    {
    }
    public virtual void SetMED()
    {
    }
    public virtual void SetHIGH()
    {
    }
}
