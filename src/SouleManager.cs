using UnityEngine;

public class SouleManager : MonoBehaviour
{
    public static SouleManager Me;

    public SouleBot Player;
    public SouleBot[] SouleBots;
    public SouleCamera SouleCam;

    void Awake()
    {
        Me = this;
    }

    // A tap on a soldier in the headquarters (his button's onClick) selects him, which opens his sub-section.
    public void Select(SouleBot selected)
    {
        if (GUIControl.CurrentSection == null || GUIControl.CurrentSection.Section != GUIControl.SECTION.HeadQuarter)
            return;

        if (Player != selected && Player.IsSelected)
            Player.IsSelected = false;
        foreach (SouleBot bot in SouleBots)
        {
            if (bot != selected && bot.IsSelected)
                bot.IsSelected = false;
        }
        selected.IsSelected = true;
    }
}
