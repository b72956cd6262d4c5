/*
 * Keeps a UI widget pinned over a bot's chest on screen. Assigning a non-null MyBot activates the
 * object. Each LateUpdate projects the bot's ChestPosition through the SouleCam camera and writes
 * the resulting fraction of the screen into all four anchors, then refreshes them. The label and
 * string fields are only configuration references here.
 */
using UnityEngine;

public class GUISouleBotOverlayEffect : MonoBehaviour
{
    //================================================================================
    #region GUIs references and config
    public UILabel lblReady;
        public UILabel lblPlyrName;
        public UILabel lblPlyrLevel;
        public UISprite icnLock;
        public UISprite icnRankMain;

    public UIProgressBar prgMain;
    public UILabel lblCondition;
    public UILabel lblTime;

    public string strReady;
    public string strReadyToBuy;
    public string strHealing;
    public string strUpgradingRank;
    public string strUpgradingWeapon;
    public string strUpgradingKevlar;

    #endregion
    //================================================================================
    #region Privates
    UIWidget MyWidget;
    #endregion
    //================================================================================
    #region Properties
    private SouleBot _MyBot;
    public SouleBot MyBot
    {
        get { return _MyBot; }
        set
        {
            _MyBot = value;
            // Assigning null does not hide the object; LateUpdate just stops moving it.
            if (value != null)
                gameObject.SetActive(true);
        }
    }
    #endregion
    //================================================================================

    private void Awake()
    {
        // The widget is cached in Awake so LateUpdate can reposition it without a lookup each
        // frame.
        MyWidget = GetComponent<UIWidget>();
    }

    void LateUpdate()
    {
        SouleManager me = SouleManager.Me;
        if (_MyBot == null || me == null)
            return;

        Vector3 p = me.SouleCam.GetComponent<Camera>().WorldToScreenPoint(_MyBot.ChestPosition);

        // A negative z means the point is behind the camera. The anchors are then set to twice the
        // screen size in pixels, far beyond the 0 to 1 range, which pushes the widget off screen.
        if (p.z < 0)
        {
            MyWidget.leftAnchor.relative = MyWidget.rightAnchor.relative = 2 * Screen.width;
            MyWidget.topAnchor.relative = MyWidget.bottomAnchor.relative = 2 * Screen.height;
        }
        else
        {
            // Screen pixels become fractions, e.g. p.x 480 on a 960-wide screen gives 0.5, the
            // horizontal centre.
            MyWidget.leftAnchor.relative = MyWidget.rightAnchor.relative = p.x / Screen.width;
            MyWidget.topAnchor.relative = MyWidget.bottomAnchor.relative = p.y / Screen.height;
        }

        MyWidget.UpdateAnchors();
    }
}
