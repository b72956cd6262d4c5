/*
 * Lists every tower type as a horizontal scroll of items cloned from a sample, and shows the
 * selected type's name, level-one health, damage and accuracy with bars scaled to the top level,
 * plus how many towers of that type the player owns. Start builds the items once. SetData hides
 * the defender skins and reselects the last shown type. UpdateGUIInfo reads which item is selected
 * into CurrentTowerID and refills the labels, and Update slides the left panel in with ShowPercent
 * and fades the main one.
 */
using ServerClientCommon;
using UnityEngine;

public class WidgetTowersShowcase : MenuWidget
{
    public GUIShowCaseDefenderScrollItem SampleScrollItem;
    public UIScrollView Scrolview;
    public int ItemDistant;

    public UILabel lblName;
    public UILabel lblHealth;
    public UILabel lblDamage;
    public UILabel lblAccuracy;
    public UIProgressBar prgHealth;
    public UIProgressBar prgDamage;
    public UIProgressBar prgAccuracy;
    public UILabel lblCount;

    public UIWidget LeftContainer;
    public UIWidget MainContainer;

    // one skin a tower type, [(byte)TowerID - 1]
    public GameObject[] DefenderSkins;

    private GUIShowCaseDefenderScrollItem[] ScrollItems;
    private ClientTowerID CurrentTowerID = ClientTowerID.Rifle;
    /// <summary>
    /// Right anchor offset of the left panel, taken at start; it is the distance the panel slides.
    /// </summary>
    private int InitValueLeft;

    private void Start()
    {
        SampleScrollItem.gameObject.SetActive(false);
        InitValueLeft = LeftContainer.rightAnchor.absolute;

        // Database.Towers is indexed by tower ID and item i shows ID i + 1, so entry 0 gets no
        // item.
        ScrollItems = new GUIShowCaseDefenderScrollItem[Database.Towers.Length - 1];
        int startPos = 0;
        for (int i = 0; i < ScrollItems.Length; i++)
        {
            GUIShowCaseDefenderScrollItem scrollItem = (Instantiate(SampleScrollItem.gameObject, SampleScrollItem.transform.position, SampleScrollItem.transform.rotation) as GameObject).GetComponent<GUIShowCaseDefenderScrollItem>();
            scrollItem.gameObject.SetActive(true);
            scrollItem.transform.SetParent(SampleScrollItem.transform.parent);
            scrollItem.transform.localScale = SampleScrollItem.transform.localScale;
            // Items are laid out ItemDistant apart on x, starting at the sample's place.
            scrollItem.transform.localPosition = SampleScrollItem.transform.localPosition + new Vector3(startPos, 0, 0);
            startPos += ItemDistant;
            scrollItem.Initialize((ClientTowerID)(i + 1));
            ScrollItems[i] = scrollItem;
        }
        Scrolview.InvalidateBounds();
        Scrolview.ResetPosition();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        foreach (GameObject skin in DefenderSkins)
            skin.gameObject.SetActive(false);
        // The choice survives between openings: the item of the last shown type is selected again.
        ScrollItems[(byte)CurrentTowerID - 1].IsSelected = true;
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
        // If this is called before Start has built the items, nothing is filled.
        if (ScrollItems == null)
            return;
        foreach (GUIShowCaseDefenderScrollItem item in ScrollItems)
        {
            if (item.IsSelected)
                CurrentTowerID = item.TowerID;
        }

        // Stats are shown for level index 1.
        Database.TowerData dbTower = Database.Towers[(byte)CurrentTowerID];
        lblName.text = GUIControl.PersianFix(dbTower.Name);
        lblHealth.text = dbTower.Healths[1].ToString();
        lblDamage.text = dbTower.Damages[1].ToString();
        lblAccuracy.text = dbTower.Accuracies[1].ToString();
        // Each bar is the level-1 value over the last level's; for Healths[1] of 100 and a last
        // entry of 400 it shows 0.25.
        prgHealth.value = (float)dbTower.Healths[1] / dbTower.Healths[dbTower.Healths.Length - 1];
        prgDamage.value = (float)dbTower.Damages[1] / dbTower.Damages[dbTower.Damages.Length - 1];
        prgAccuracy.value = (float)dbTower.Accuracies[1] / dbTower.Accuracies[dbTower.Accuracies.Length - 1];

        int count = 0;
        foreach (ClientTower tower in Manager.Client.Towers)
        {
            if (tower.ID == CurrentTowerID)
                count++;
        }
        lblCount.text = string.Format("X{0}", count);
    }

    public void DeselectAll()
    {
        foreach (GUIShowCaseDefenderScrollItem item in ScrollItems)
        {
            if (item.IsSelected)
                item.IsSelected = false;
        }
    }

    private void Update()
    {
        base.Update();

        // At ShowPercent 0 the panel spans -InitValueLeft..0, off to the left, and at 1 it spans
        // 0..InitValueLeft; with 300 and 0.5 it sits at -150..150.
        LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1));
        LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * (ShowPercent));
        MainContainer.alpha = ShowPercent;

        if (UpdateOnSecond)
            UpdateGUIInfo();
    }
}
