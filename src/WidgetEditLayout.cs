/*
 * Controls the layout-editing panel. Showing it refreshes the shared inventory and shows it only
 * when it holds items. Hiding it clears the selection on every defend and special tower and hides
 * the inventory. Each frame the top container slides and the main container fades with
 * ShowPercent, and once-per-second updates are passed to each defend tower.
 */
using ServerClientCommon;
using UnityEngine;

public class WidgetEditLayout : MenuWidget
{
    #region Private Members
    private UIWidget TopContainer;
    private UIWidget MainContainer;

    private int InitValueTop;
    private int InitValueBottom;
    #endregion Private Members

    private void Start()
    {
        TopContainer = transform.FindChild("Top Container").GetComponent<UIWidget>();
        MainContainer = transform.FindChild("Main Container").GetComponent<UIWidget>();
        // Captured once here; Update scales it by ShowPercent.
        InitValueTop = TopContainer.bottomAnchor.absolute;
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        foreach (DefendTower dt in Manager.DefendTowers)
        {
            dt.UpdateGUIInfo();
        }
    }

    public override void Show(float delay, string serializedData)
    {
        base.Show(delay, serializedData);
        // Refresh runs first so that IsEmpty reflects current data.
        GUIControl.Me.Inventory.Refresh();
        if (!GUIControl.Me.Inventory.IsEmpty)
            GUIControl.Me.Inventory.Show(delay, serializedData);
    }

    public override void Hide()
    {
        base.Hide();
        // Deselects every tower so that none stays selected after the panel closes.
        for (int i = 0; i < Manager.DefendTowers.Length; i++)
        {
            if (Manager.DefendTowers[i].IsSelected)
            {
                Manager.DefendTowers[i].IsSelected = false;
            }
        }
        for (int i = 0; i < Manager.SpecialTowers.Length; i++)
        {
            if (Manager.SpecialTowers[i].IsSelected)
            {
                Manager.SpecialTowers[i].IsSelected = false;
            }
        }
        GUIControl.Me.Inventory.Hide();
    }

    public void btnSaveEmbedClient_Clicked()
    {
    }

    private void Update()
    {
        base.Update();
        // For example, InitValueTop 120 at ShowPercent 0.25 gives bottom 30 and top -90.
        TopContainer.bottomAnchor.absolute = (int)(InitValueTop * ShowPercent);
        TopContainer.topAnchor.absolute = (int)(InitValueTop * (ShowPercent - 1));
        MainContainer.alpha = ShowPercent;

        if (UpdateOnSecond)
            UpdateGUIInfo();
    }


}
