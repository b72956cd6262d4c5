/*
 * Tutorial step for choosing a user name. It prefills the input from the client's name and, when
 * OK is pressed, sends a rename request with a waiting indicator shown in the meantime.
 */
using UnityEngine;

public class GUITutStepUserName : GUITutStep
{
	public UILabel lblName;
	public UILabel lblInput;
	public UIButton btnOK;
	public UILabel OKLable;
	public GUIWaiting Waiting;
	
	// Use this for initialization
	public void Start ()
	{
		base.Start ();
	}

	
	public override void Show (float delay)
	{
		base.Show (delay);
		string s = string.Empty;
		// Null characters are dropped from the stored name before it is displayed.
		foreach (char c in Manager.Client.Name) {
			if (c != '\0')
				s += c;
		}
		lblInput.text = s;
		lblName.text = GUIControl.PersianFix (s);
	}
	// Update is called once per frame
	public void Update ()
	{
		base.Update ();
		// OK is enabled only while its label is visible, meaning no request is pending, and while
		// the name is 1 to 20 characters long.
		if (OKLable.gameObject.activeInHierarchy && 0<lblName.text.Length && lblName.text.Length <= 20) {
			btnOK.isEnabled = true;
		} else
			btnOK.isEnabled = false;
	}

	public void btnOK_Clicked ()
	{
		OKLable.gameObject.SetActive (false);
		Waiting.gameObject.SetActive (true);
		btnOK.isEnabled = false;
		Manager.Session.SendRequest_UsrChngNam (lblInput.text, 0);
	}
}
