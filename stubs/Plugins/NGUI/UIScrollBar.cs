// Stand-in for NGUI's UIScrollBar (Tasharen): keeps its value and the bar's size (1 = the whole content is in view).
public class UIScrollBar : UISlider
{
    public float barSize = 1f;
}
