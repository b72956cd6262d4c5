/*
 * Drives one entry in the weapon showcase list. Initialize stores the id, sets the icon and name
 * from the database, then calls UpgadteGUI to refresh the stars, lock, owned, upgrading and
 * equipped markers from the client's weapon data. Client weapon arrays are indexed by id minus
 * one, while Database.Weapons is indexed by the id itself. A click shows the widget's waiting icon
 * and selects the entry a tenth of a second later. Selecting goes through the showcase widget,
 * which toggles the matching weapon model and hides the waiting icon.
 */
using UnityEngine;
using ServerClientCommon;

public class GUIShowCaseWeaponScrollItem : MonoBehaviour
{
    public WidgetWeaponShowcase wdgWeaponShowCase;
    public GUIUpgradeBotEffect upgEffect;
    public UISprite icnMain;
    public UILabel lblName;

    public GUIStars Stars;

    public UISprite sprBackHighlight;
    public GameObject objEquipted;

    public UISprite icnLock;
    public UISprite icnHasWeapon;

    internal int WeaponID;

    private bool _Equipted;
    public bool Equipt
    {
        get { return _Equipted; }
        set 
        { 
            _Equipted = value;
            objEquipted.SetActive(value);
        }
    }

    private bool _IsSelected;
    public bool IsSelected
    {
        get { return _IsSelected; }
        set
        {
            if (value == true)
                wdgWeaponShowCase.DeselectAll();
            _IsSelected = value;
            sprBackHighlight.gameObject.SetActive(value);
            wdgWeaponShowCase.UpdateGUIInfo();
            // weaponModels is zero-based, so weapon id 3 toggles weaponModels[2].
            wdgWeaponShowCase.weaponModels[WeaponID - 1].gameObject.SetActive(value);
            // This hides the waiting icon that the click turned on in btnWeaponScrollItem_Clicked.
            wdgWeaponShowCase.icnWaiting.gameObject.SetActive(false);
        }
    }

	// Use this for initialization
	void Start () 
    {
	
	}

    public void UpgadteGUI()
    {
        // The condition is refreshed before it is read, so the Locked and Upgrading checks below
        // see the current value.
        Manager.Session.Func_WpnUpdateCondition(WeaponID);
        var clientItem = Manager.Client.Weapons[WeaponID - 1];

        Stars.StarCount = clientItem.Level;

        if (clientItem.Level > 0)
            icnHasWeapon.gameObject.SetActive(true);
        else
            icnHasWeapon.gameObject.SetActive(false);

        if (clientItem.Condition == ClientItemCondition.Locked)
            icnLock.gameObject.SetActive(true);
        else
            icnLock.gameObject.SetActive(false);

        if (clientItem.Condition == ClientItemCondition.Upgrading)
            upgEffect.gameObject.SetActive(true);
        else
            upgEffect.gameObject.SetActive(false);

        // Matching either weapon slot in the first ExtraInfo record shows the marker; _Equipted is
        // not touched here.
        if (Manager.Client.ExtraInfo[0].WeaponSlot1 == WeaponID ||
            Manager.Client.ExtraInfo[0].WeaponSlot2 == WeaponID)
            objEquipted.SetActive(true);
        else
            objEquipted.SetActive(false);
        
    }

    public void Initialize(int weaponID)
    {
        WeaponID = weaponID;

        Manager.Session.Func_WpnUpdateCondition(WeaponID);

        var clientItem = Manager.Client.Weapons[WeaponID - 1];
        var ServerItem = Database.Weapons[WeaponID];

        sprBackHighlight.gameObject.SetActive(false);
        objEquipted.SetActive(false);
        icnHasWeapon.gameObject.SetActive(false);

        // A SpriteNo of 7 gives the sprite name "weapon (7)".
        icnMain.spriteName = string.Format("weapon ({0})", ServerItem.SpriteNo);
        lblName.text = ServerItem.Name;

        UpgadteGUI();
    }

    public void btnWeaponScrollItem_Clicked()
    {
        wdgWeaponShowCase.icnWaiting.gameObject.SetActive(true);
        // Invoke finds SelectMe by its name string, so renaming that method stops the selection
        // without a compile error.
        Invoke("SelectMe", 0.1f);
    }

    public void SelectMe()
    {
        IsSelected = true;
    }
}
