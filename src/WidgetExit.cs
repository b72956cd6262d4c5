/*
 * Exit confirmation dialog: the button sends a logout request to the server and schedules
 * ExitIfLogoutWasUnseccussful to quit the application five seconds later; Update fades the centre
 * container.
 */
using UnityEngine;

public class WidgetExit : MenuWidget
{

    private UIWidget CenterContainer;

	// Use this for initialization
	private void  Start ()
	{
	
	    CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget>();
	}

    public void btnExit_Clicked()
    {
        Manager.Session.SendRequest_Logout();
        Invoke("ExitIfLogoutWasUnseccussful", 5f);

        
            
   }

    public void ExitIfLogoutWasUnseccussful()
    {
      Application.Quit();  
    }
	
	// Update is called once per frame
	private void Update ()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}
