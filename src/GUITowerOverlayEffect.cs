/*
 * Pins a marker widget over a tower in the build view and animates two circles. Assigning a
 * non-null MyDefender activates the object. Each LateUpdate projects TargetPosition through the
 * BuildCamera and writes the screen fraction into the anchors. It then eases the spin speed toward
 * a target that Selected switches between the active and inactive speeds. The circles' alpha
 * follows that speed.
 */
using UnityEngine;

public class GUITowerOverlayEffect : MonoBehaviour
{
    //================================================================================
    #region GUIs references and config
    public UIProgressBar prgMain;
    public GUIUpgradeBotEffect upgEffect;
    public UILabel lblName;
    public UISprite CircleIn;
    public UISprite CircleOut;
    public GameObject Arrows;

    public float InitRotSpeedDeactive;
    public float InitRotSpeedActive;
    #endregion
    //================================================================================
    #region Privates
    private DefendTower _MyDefender;
    UIWidget Widget;
    float DesRotSpeed;
    float RotSpeed;
    #endregion
    //================================================================================
    #region Properties
    public DefendTower MyDefender
    {
        get { return _MyDefender; }
        set
        {
            _MyDefender = value;
            if(value != null)
                gameObject.SetActive(true);
        }
    }
    public bool Selected
    {
        set
        { 
            Arrows.SetActive(value);
            // Selecting also shows the arrows; only the target speed changes here, and LateUpdate
            // eases toward it.
            if (value == true)
                DesRotSpeed = InitRotSpeedActive;
            else
                DesRotSpeed = InitRotSpeedDeactive;
        }
    }
    #endregion
    //================================================================================

    private void Awake()
    {
        Widget = GetComponent<UIWidget>();
        // RotSpeed itself starts at 0, so the circles first speed up toward the inactive speed.
        DesRotSpeed = InitRotSpeedDeactive;
    }

	void LateUpdate ()
    {
        LevelManager lm = LevelManager.Me;
        if (_MyDefender == null || lm == null)
            return;

        Vector3 p = lm.BuildCamera.GetComponent<Camera>().WorldToScreenPoint(_MyDefender.TargetPosition);

        // Pixels become screen fractions, e.g. p.y 270 on a 540-high screen gives 0.5.
        Widget.rightAnchor.relative = Widget.leftAnchor.relative = p.x / Screen.width;
        Widget.topAnchor.relative = Widget.bottomAnchor.relative = p.y / Screen.height;

        Widget.UpdateAnchors();

        var dt = Time.smoothDeltaTime;

        // rotation of the circles
        RotSpeed += dt * 1f * (DesRotSpeed - RotSpeed);
        CircleIn.transform.Rotate(0, 0, RotSpeed * dt, Space.Self);
        // The outer circle spins the opposite way at twice the inner speed.
        CircleOut.transform.Rotate(0, 0, -RotSpeed * dt * 2f, Space.Self);

       // Alpha scales with speed above the inactive value: with inactive 10, active 50 and
       // RotSpeed 30, alpha is 20 / 50 = 0.4.
       CircleIn.alpha = CircleOut.alpha = (RotSpeed - InitRotSpeedDeactive) / InitRotSpeedActive;


	}
}
