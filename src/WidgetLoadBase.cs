/*
 * Loading screen shown before a base scene loads. SetData resets the progress bar and arms
 * LoadLevel, and for an opponent it picks the splash image by region. Once the fade-in passes
 * 0.99, Update loads the client's or the opponent's base a single time and then disarms.
 */
using UnityEngine;

public class WidgetLoadBase : MenuWidget
{
    public Texture2D[] RegionSplashes;
    public UITexture texMainSplash;
    public UIProgressBar progress;
    public UILabel lblTipOfTheDay;
    public string[] TipOfTheDays;

    private UIPanel MyPanel;

    private bool LoadLevel = false;

    private void Start()
    {
        gameObject.SetActive(true);
        MyPanel = GetComponent<UIPanel>();

        // The random value is rounded to the nearest index from 0 to Length-1, so the first and
        // last tips are half as likely as the others.
        lblTipOfTheDay.text = TipOfTheDays[Mathf.RoundToInt(UnityEngine.Random.value * (TipOfTheDays.Length - 1))];



    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        progress.value = 0.01f;

        LoadLevel = true;

        switch (widgetData[0])
        {
            case "Client":
                break;
            case "Opponent":
                // RegionID starts at 1, so region 1 uses RegionSplashes[0].
                texMainSplash.mainTexture = RegionSplashes[Manager.Opponent.RegionID - 1];
                break;
        }
    }

    public void SetPercent(float percent)
    {
        progress.value = Mathf.Min(Mathf.Max(0.01f, percent), 100);
    }

    private void Update()
    {
        base.Update();

        MyPanel.alpha = ShowPercent;

        // LoadLevel is cleared right after the load call, so later frames do not start the load
        // again.
        if (LoadLevel && ShowPercent > 0.99f)
        {
            switch (widgetData[0])
            {
                case "Client":
                    Manager.Me.LoadMainBase();
                    break;
                case "Opponent":
                    Manager.Me.LoadOpponentBase();
                    break;
            }
            LoadLevel = false;
        }
    }
}
