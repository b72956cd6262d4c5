// Stand-in for NGUI's UISlider (Tasharen): a progress bar the finger drags; keeps its value.
public class UISlider : UIProgressBar
{
}
