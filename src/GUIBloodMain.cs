/*
 * Fades a blood overlay each frame: its alpha is (1 - healthFraction) times a FadeCurve pulse, so
 * full health hides it.
 */
using UnityEngine;

public class GUIBloodMain : MonoBehaviour
{
    public AnimationCurve FadeCurve;
    public float SpeedMltplyr = 1;
    private UITexture texMain;
    internal float healthFraction;

    void Awake()
    {
        texMain = GetComponent<UITexture>();
    }

    void Update()
    {
        texMain.alpha = (1 - healthFraction) * FadeCurve.Evaluate(Time.time * SpeedMltplyr);
    }
}
