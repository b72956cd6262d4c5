/*
 * Drives one entry in the equipment showcase list. Initialize stores the id, sets the icon and
 * name from the database record, then calls UpgadteGUI to refresh the stars, lock, owned,
 * upgrading and equipped markers from the client's copy of the item. Client equipment arrays are
 * indexed by id minus one, while Database.Equipments is indexed by the id itself. Selecting an
 * entry goes through the owning showcase widget, which also shows or hides the matching 3D model.
 * A click can also send an upgrade request for an unowned, unlocked item whose UpgradeCost[1] is
 * zero.
 */
using UnityEngine;
using ServerClientCommon;

public class GUIShowCaseEquipmentScrollItem : MonoBehaviour
{
    public WidgetEquipmentsShowcase wdgEquipmentShowCase;
    public GUIUpgradeBotEffect upgEffect;
    public UISprite icnMain;
    public UILabel lblName;

    public GUIStars Stars;

    public UISprite sprBackHighlight;
    public GameObject objEquipted;

    public UISprite icnLock;
    public UISprite icnHasEquipment;

    internal int EquiptID;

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
            // DeselectAll runs before this item's own flag, highlight and model are set, so this
            // item's state is applied last.
            if (value == true)
                wdgEquipmentShowCase.DeselectAll();
            _IsSelected = value;
            sprBackHighlight.gameObject.SetActive(value);
            wdgEquipmentShowCase.UpdateGUIInfo();
            // EquipmentModels is zero-based, so equipment id 3 toggles EquipmentModels[2].
            wdgEquipmentShowCase.EquipmentModels[EquiptID - 1].gameObject.SetActive(value);
        }
    }

	// Use this for initialization
	void Start () 
    {
	
	}

    public void UpgadteGUI()
    {
        // The session recomputes the item's condition first, so the Locked and Upgrading checks
        // below read the updated value.
        Manager.Session.Func_EqptUpdateCondition(EquiptID);
        var clientItem = Manager.Client.Equipments[EquiptID - 1];

        Stars.StarCount = clientItem.Level;

        if (clientItem.Level > 0)
            icnHasEquipment.gameObject.SetActive(true);
        else
            icnHasEquipment.gameObject.SetActive(false);

        if (clientItem.Condition == ClientItemCondition.Locked)
            icnLock.gameObject.SetActive(true);
        else
            icnLock.gameObject.SetActive(false);

        if (clientItem.Condition == ClientItemCondition.Upgrading)
            upgEffect.gameObject.SetActive(true);
        else
            upgEffect.gameObject.SetActive(false);

        // Matching either of the two slots in the first ExtraInfo record shows the marker; this
        // writes objEquipted directly and leaves _Equipted unchanged.
        if (Manager.Client.ExtraInfo[0].EquiptSlot1 == EquiptID ||
            Manager.Client.ExtraInfo[0].EquiptSlot2 == EquiptID)
            objEquipted.SetActive(true);
        else
            objEquipted.SetActive(false);
        
    }

    public void Initialize(int equiptID)
    {
        EquiptID = equiptID;

        Manager.Session.Func_EqptUpdateCondition(EquiptID);

        var clientItem = Manager.Client.Equipments[EquiptID - 1];
        var ServerItem = Database.Equipments[EquiptID];

        sprBackHighlight.gameObject.SetActive(false);
        objEquipted.SetActive(false);

        // A SpriteNo of 7 gives the sprite name "equipt (7)".
        icnMain.spriteName = string.Format("equipt ({0})", ServerItem.SpriteNo);
        lblName.text = ServerItem.Name;

        UpgadteGUI();
    }

    public void btnEquipmentScrollItem_Clicked()
    {
        IsSelected = true;
        var clientItem = Manager.Client.Equipments[EquiptID - 1];
        var ServerItem = Database.Equipments[EquiptID];

        // The lock test reads whatever state UpgadteGUI last left on icnLock, not a freshly
        // computed condition.
        if(clientItem.Level == 0 &&
           ServerItem.UpgradeCost[1] == 0 &&
           !icnLock.gameObject.activeInHierarchy)
           Manager.Session.SendRequest_EqptUpgrade(EquiptID);
    }
}
