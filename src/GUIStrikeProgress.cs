/*
 * Shows strike progress for a bomb or a safe. Show sets the bar, icon, colour and beep clip, and
 * makes the widget fully visible. Update fades the widget out unless Show keeps being called. The
 * beep volume follows the alpha, and the beep stops once the alpha falls below 0.1.
 */
using UnityEngine;

public class GUIStrikeProgress : MonoBehaviour {
	public UIProgressBar prgMain;
	public UIProgressBar prgGlow;
    public UISprite icnMain;

    public AnimationCurve BlinkCurve;
    public float BlinkSpeed = 1;

    public AudioClip BombBip;
    public AudioClip SafeBip;

    public Color BombColor;
    public Color SafeColor;

	void Start () {
        MyWidget = GetComponent<UIWidget>();
        MyWidget.alpha = 0;
        BipAudioSource = GetComponent<AudioSource>();
	}

    private UIWidget MyWidget;
    private AudioSource BipAudioSource;

    void Update()
    {
        // Fades at four per second, so without a new Show the widget is gone a quarter second
        // later.
        float tempAlpha = Mathf.Clamp01(MyWidget.alpha - Time.deltaTime * 4);
        MyWidget.alpha = tempAlpha;

        BipAudioSource.volume = tempAlpha;
        if (tempAlpha < 0.1)
            BipAudioSource.Stop();

        icnMain.alpha = BlinkCurve.Evaluate(Time.time * BlinkSpeed);
        prgGlow.value = prgMain.value;
    }

    public void Show(TYPE type, float amount)
    {
        MyWidget.alpha = 1;
        // Even a zero amount still fills 0.05 of the bar.
        prgMain.value = Mathf.Clamp(amount, 0.05f, 1f);

        switch (type)
        {
            case TYPE.Bomb:
                icnMain.spriteName = "icon strike Bomb";
                prgMain.foregroundWidget.color = BombColor;
                BipAudioSource.clip = BombBip;
                break;
            case TYPE.Safe:
                icnMain.spriteName = "icon strike Safe";
                prgMain.foregroundWidget.color = SafeColor;
                BipAudioSource.clip = SafeBip;
                break;
        }

        // A beep that is already playing keeps going, even when the clip was just swapped.
        if (!BipAudioSource.isPlaying)
            BipAudioSource.Play();
    }

    public enum TYPE
    {
        Bomb,
        Safe
    }
}
