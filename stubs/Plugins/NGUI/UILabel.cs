// Stand-in for NGUI's UILabel (Tasharen): keeps its text; nothing is drawn.
public class UILabel : UIWidget
{
    public string text = "";
}
