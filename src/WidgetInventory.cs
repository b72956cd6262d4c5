/*
 * Horizontal inventory strip. Start clones SampleItem once per Database.Towers entry into fixed
 * slots spaced ItemDistant apart, then hides the widget. Refresh counts the client's virtual
 * towers for each tower ID, packs the IDs with a nonzero count into the front slots and clears the
 * rest. Both paths re-measure the scroll view and, 0.1 s later, move the scroll bar back to the
 * start. Update slides the bottom container by the show progress.
 */
using ServerClientCommon;
using UnityEngine;

public class WidgetInventory : MenuWidget
{
    
    public GUIInventoryItem SampleItem;
    public int ItemDistant;
    public UIScrollView Scrolview;
    public UIScrollBar ScrollBar;
    
    private GUIInventoryItem[] InventoryItems;
    private UIWidget BottomContainer;
    private int InitValueBottom;

    /// <summary>
    /// True when every slot is cleared; it needs InventoryItems to have been built in Start.
    /// </summary>
    public bool IsEmpty
    {
        get
        {
            foreach (GUIInventoryItem t in InventoryItems)
            {
                if (t.TowerID != ClientTowerID.None)
                {
                    return false;
                }
            }

            return true;
        }
    }

    private void Start()
    {
        BottomContainer = transform.FindChild("Bottom Container").GetComponent<UIWidget>();
        // The offset for the fully shown state is recorded once, and Update scales it by
        // ShowPercent.
        InitValueBottom = BottomContainer.topAnchor.absolute;
      
        
        InventoryItems = new GUIInventoryItem[Database.Towers.Length];

        // The template is active only while cloning, so the clones start active and the template
        // itself ends up hidden.
        SampleItem.gameObject.SetActive(true);
        for (int i = 0; i < Database.Towers.Length; i++)
        {
            GameObject go = Instantiate(SampleItem.gameObject,SampleItem.transform.localPosition, SampleItem.transform.rotation) as GameObject;
            go.transform.SetParent(SampleItem.transform.parent);
            go.transform.localScale = SampleItem.transform.localScale;
            go.transform.localPosition = SampleItem.transform.localPosition + new Vector3(i * ItemDistant, 0, 0);
            GUIInventoryItem item = go.GetComponent<GUIInventoryItem>();

            item.TowerID = ClientTowerID.None;
            item.TowerCount = 0;
            
            InventoryItems[i] = item;
        }
        SampleItem.gameObject.SetActive(false);
        Scrolview.InvalidateBounds();
        Scrolview.ResetPosition();
        Invoke("GotoPosition",0.1f);

        Hide();
    }


    public void Refresh()
    {
        // The array index stands for the tower ID, so each ID gets one full pass over the client's
        // towers to count matching virtual towers.
        int[] towerIDs = new int[InventoryItems.Length];
        int[] towerCounts = new int[InventoryItems.Length];

        for (int i = 0; i < towerIDs.Length; i++)
        {
            towerIDs[i] = i;
            towerCounts[i] = 0;
            foreach (ClientTower t in Manager.Client.Towers)
            {
                if ((int)t.ID == towerIDs[i])
                {
                    if ((t.ExtraFlags & ClientTower.ClientTowerFlags.VirtualTower) == ClientTower.ClientTowerFlags.VirtualTower)
                    {
                        towerCounts[i]++;
                    }
                }
            }
        }

        int newTowersIndex = 0;
        // The loop starts at 1, so ID 0 is never placed in a slot; counts [0,2,0,1] fill slot 0
        // with ID 1 × 2 and slot 1 with ID 3 × 1.
        for (int i = 1; i < towerCounts.Length; i++)
        {
            if (towerCounts[i] > 0)
            {
                InventoryItems[newTowersIndex].TowerID = (ClientTowerID)towerIDs[i];
                InventoryItems[newTowersIndex].TowerCount = towerCounts[i];
                newTowersIndex++;
            }
        }

        // Clears slots left over from an earlier, longer Refresh.
        for (int i = newTowersIndex; i < InventoryItems.Length; i++)
        {
            InventoryItems[i].TowerID = ClientTowerID.None;
            InventoryItems[i].TowerCount = 0;
        }

        Scrolview.InvalidateBounds();
        Scrolview.ResetPosition();
        Invoke("GotoPosition", 0.1f);

     }

    /// <summary>
    /// Called through Invoke from Start and Refresh; the value 0 is the start of the bar.
    /// </summary>
    private void GotoPosition()
    {
        ScrollBar.value = 0;
    }

    private void Update()
    {
        base.Update();

        // At ShowPercent 1 the bottom anchor is 0 and the top anchor is InitValueBottom; at 0 they
        // become -InitValueBottom and 0, which shifts the container by that full amount.
        BottomContainer.bottomAnchor.absolute = (int) (InitValueBottom * (ShowPercent - 1));
        BottomContainer.topAnchor.absolute = (int) (InitValueBottom * ShowPercent);


    }
}
