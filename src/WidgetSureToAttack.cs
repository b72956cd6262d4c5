/*
 * Confirms an attack, using a title and an optional content text. Confirming closes the popup and
 * starts the attack through the opponent base section; cancelling only closes it.
 */
using UnityEngine;

public class WidgetSureToAttack : MenuWidget
{
    public UILabel lblTitle;
    public UILabel lblContent;
    public UIWidget CenterContainer;

    // "title#content": attacking now ends the player's own shield
    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        lblTitle.text = widgetData[0];
        // When the content field is missing, the label is blanked.
        lblContent.text = widgetData.Length > 1 ? widgetData[1] : string.Empty;
    }

    public void btnSureToAttack_Clicked()
    {
        GUIControl.Me.GoBack();
        GUIControl.Me.FindSection<WidgetOpponentBase>(GUIControl.SECTION.OppBase).AttackOpponent(false);
    }

    public void btnCancel_Clicked()
    {
        GUIControl.Me.GoBack();
    }

    private void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}
