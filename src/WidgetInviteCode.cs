/*
 * Invitation code dialog. SetData shows the player's own code, derived from the client ID with '#'
 * removed and upper-cased, and the invite button passes a message containing that code to the
 * Android plugin. Redeem reverses the conversion on the typed code and sends the request only if
 * the player has not redeemed before, the code is not their own, and it decodes to a non-negative
 * ID.
 */
using UnityEngine;
using ServerClientCommon;


public class WidgetInviteCode : MenuWidget
{
    public UILabel lblMyCode;
    public UILabel lblInput;
    public string strYouUsedInvitationCodeBefore;
    public string strMyInvitationCode;
    public string strInvalidInvitationCode;
    public string strSuccess;


    private UIWidget CenterContainer;

    // Use this for initialization
    private void Start ()
    {
        CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        lblMyCode.text = Serialize.ClientIDToInvitationCode(Manager.Client.ClientID).Replace("#",string.Empty).ToUpper();
    }

	public void btnInviteFriend_Clicked()
	{
        AndroidPlugin.CallInviteFriends(string.Format("سلام! بازی یگان ویژه رو دیدی؟ خیلی باحاله! از لینک زیر نصبش کن. راستی این هم کد دعوت بازی منه  {0}  یادت باشه حتما وقتی بازی رو نصب کردی بری و با کد دعوت من طلا بگیری  https://cafebazaar.ir/app/com.MellaNo.SpecialForce/?l=fa", Serialize.ClientIDToInvitationCode(Manager.Client.ClientID).Replace("#", string.Empty).ToUpper()));

    }

    public void btnRedeem_Clicked()
    {
        string str = lblInput.text;

        // Newlines and surrounding spaces from the input label are removed; the code is then
        // lower-cased and '#' put back, which undoes the display form built in SetData.
        str = str.Replace("\n", string.Empty);
        str = str.Trim();

        int clientID = Serialize.InvitationCodeToClientID("#" + str.ToLower());

        // Whether the player has already redeemed comes from the InviteRedeem flag in the first
        // task value of the first ExtraInfo entry.
        var taskFlags = (ClientTasksFlags)Manager.Client.ExtraInfo[0].Tasks[0];

        if ((taskFlags & ClientTasksFlags.InviteRedeem) == ClientTasksFlags.InviteRedeem)
        {
            GUIControl.Me.ShowToast(strYouUsedInvitationCodeBefore, 1f);
            return;
        }

        if (clientID == Manager.Client.ClientID)
        {
            GUIControl.Me.ShowToast(strInvalidInvitationCode, 1f);
            return;
        }

        if (clientID < 0)
        {
            GUIControl.Me.ShowToast(strInvalidInvitationCode, 1f);
            return;
        }

        // The success toast appears when the request is sent, without waiting for a reply.
        GUIControl.Me.ShowToast(strSuccess, 1f);
        Manager.Session.SendRequest_ShpInvitCod(clientID);
        GUIControl.Me.GoBack();

    }

	// Update is called once per frame
	private void Update ()
	{
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}
