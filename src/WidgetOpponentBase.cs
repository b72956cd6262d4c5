/*
 * Shows an opponent's base before an attack and lets the player pick where to strike. Start clones
 * the striker-item and tower templates once. SetData then calls LoadDataFromServer, which fills
 * labels, places towers and decodes spawn points, all in the coordinate space of the region's
 * OppImageRect. MoveBaseTexture pans the map and User_Taped converts a tap into that space,
 * snapping it to a spawn point. Once a valid point is chosen, btnAttack_Clicked and AttackOpponent
 * encode the point back into the opponent's stored units, build the striker team and switch
 * sections. Update slides the top and bottom panels with ShowPercent.
 */
using UnityEngine;
using ServerClientCommon;

public class WidgetOpponentBase : MenuWidget
{
    /// <summary>
    /// Per-region map settings. OppImageRect maps stored positions (0 to 10000) onto the map image,
    /// MinMaxY gives the range for the height value, and SpawnPointData holds the packed spawn
    /// points.
    /// </summary>
    [System.Serializable]
    public class OppBaseData
    {
        public string Name;
        public Rect OppImageRect;
        public Vector2 MinMaxY;
        public Texture Texture;
        public TextAsset SpawnPointData;
    }

    public GameObject[] SinglePlayerRemoval;
    public UITexture BaseTexture;
    public GUIOppBaseTower SampleTower;
    public GUIOppBaseStrikerItem SampleStrikerItem;
    public GUIOppBaseAttackHere SampleAttackHere;

    [Header("-----------------------------------------")]
    public OppBaseData[] OpponentBases;
    [Header("-----------------------------------------")]
    public int ItemDistant;

    public UISprite icnOppRank;
    public UILabel lblOppName;
    public UILabel lblOppMoney;
    public UILabel lblOppTrophyWin;
    public UILabel lblOppTrophyDefeat;
    public UILabel lblDebugUser;
    public UILabel lblAttackHelp;

    public UIButton btnAttack;
    public UILabel lblAttackCost;

    public UIScrollView scrlView;
    public UIScrollBar scrlBar;

    public string strNotEnoughMoney;
    public Color EnoughColor;
    public Color NotEnoughColor;

    public string strSuretoAttackTitle;
    public string strSuretoAttackContent;

    public string strMustHaveWeapon;
    public string strTooCloseToEnemy;
    
    private Vector3[] SpawnPoints;
    private UIWidget CenterContainer;
    private UIWidget BottomContainer;
    private UIWidget TopContainer;
    private int InitValueBottom;
    private float BottomPartialAdd;
    /// <summary>
    /// Target extra offset for the bottom panel: -168 while no attack point is shown and 0 once one
    /// is. Update eases BottomPartialAdd toward it.
    /// </summary>
    private int DesBottomPartialAdd = -168;
    private int InitValueTop;
    private GUIOppBaseStrikerItem[] StrikerItems;
    /// <summary>
    /// One GUI tower per opponent tower slot. Index i always mirrors Manager.Opponent.Towers[i].
    /// </summary>
    private GUIOppBaseTower[] OppSpriteTowers = new GUIOppBaseTower[CONSTANTS.ClientTowersCnt];

    private void Start()
    {
        CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget>();
        BottomContainer = transform.FindChild("Bottom Container").GetComponent<UIWidget>();
        TopContainer = transform.FindChild("Top Container").GetComponent<UIWidget>();
        // Anchor offsets are captured once so that Update can scale them by ShowPercent for the
        // slide-in animation.
        InitValueBottom = BottomContainer.topAnchor.absolute;
        InitValueTop = TopContainer.bottomAnchor.absolute;

        //Striker Items
        SampleStrikerItem.gameObject.SetActive(true);
        // One item per striker bot except the first entry. StrikerID starts at 1, and each clone
        // sits ItemDistant further right than the previous one.
        StrikerItems = new GUIOppBaseStrikerItem[Database.StrikerBots.Length - 1];
        for (int i = 0; i < StrikerItems.Length; i++)
        {
            GameObject tmpItem = Instantiate(SampleStrikerItem.gameObject, SampleStrikerItem.transform.position, SampleStrikerItem.transform.rotation) as GameObject;
            GUIOppBaseStrikerItem tmpComponent = tmpItem.GetComponent<GUIOppBaseStrikerItem>();
            tmpComponent.transform.SetParent(SampleStrikerItem.transform.parent);
            tmpComponent.transform.localScale = SampleStrikerItem.transform.localScale;
            tmpComponent.transform.localPosition = SampleStrikerItem.transform.localPosition + new Vector3(i * ItemDistant, 0);
            tmpComponent.StrikerID = i + 1;
            StrikerItems[i] = tmpComponent;
        }
        SampleStrikerItem.gameObject.SetActive(false);

        //Opponent Towers
        SampleTower.gameObject.SetActive(true);
        for (int i = 0; i < OppSpriteTowers.Length; i++)
        {
            GameObject tmpItem = Instantiate(SampleTower.gameObject, SampleTower.transform.localPosition, SampleTower.transform.rotation) as GameObject;

            tmpItem.transform.SetParent(SampleTower.transform.parent);
            tmpItem.transform.localScale = SampleTower.transform.localScale;
            // Tower clones start at the origin. LoadDataFromServer later sets their Position and
            // activation for each opponent.
            tmpItem.transform.localPosition = Vector3.zero;

            OppSpriteTowers[i] = tmpItem.GetComponent<GUIOppBaseTower>();
        }
        SampleTower.gameObject.SetActive(false);

        SampleAttackHere.gameObject.SetActive(false);

        scrlView.InvalidateBounds();
        scrlView.ResetPosition();
        // Deferred so the scrollbar reset happens after the scroll view has recalculated its
        // bounds.
        Invoke("GotoPosition", 0.1f);
    }

    private void GotoPosition()
    {
        scrlBar.value = 0;
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // Any previous attack point is cleared, and the attack button stays disabled until
        // User_Taped accepts a new tap.
        LoadDataFromServer();
        SampleAttackHere.gameObject.SetActive(false);
        btnAttack.isEnabled = false;
        lblAttackHelp.gameObject.SetActive(true);

        if (Manager.Me.DebugMode)
            lblDebugUser.gameObject.SetActive(true);
        else
            lblDebugUser.gameObject.SetActive(false);

        Manager.Me.BackgroundMusic.clip = Manager.Me.OppBaseMusicClip;
        Manager.Me.BackgroundMusic.volume = Manager.Me.BackgroundMusicMaxVolume;
        Manager.Me.BackgroundMusic.Play();

        // The opponent marked Tutorial hides every object in SinglePlayerRemoval. Any other
        // opponent shows them again, because this widget is reused between visits.
        if (Manager.Opponent.ClientID == -2)//Tutorial
        {
            for (int i = 0; i < SinglePlayerRemoval.Length; i++)
                SinglePlayerRemoval[i].gameObject.SetActive(false);
        }
        else
        {
            for (int i = 0; i < SinglePlayerRemoval.Length; i++)
                SinglePlayerRemoval[i].gameObject.SetActive(true);
        }

        Invoke("GotoPosition", 0.1f);
    }

    public void LoadDataFromServer()
    {
        // RegionID is 1-based, so region 1 uses OpponentBases[0].
        OppBaseData opp = OpponentBases[Manager.Opponent.RegionID - 1];
        //UserInfo
        string finalizeName = string.Empty;
        // Zero characters in the stored name are dropped rather than shown.
        for (int i = 0; i < Manager.Opponent.Name.Length; i++)
            if (Manager.Opponent.Name[i] != 0)
                finalizeName += Manager.Opponent.Name[i];
        lblOppName.text = GUIControl.PersianFix(finalizeName).Replace('\n', ' ');
        // Shows the share of the opponent's money that can be looted, not their full balance.
        lblOppMoney.text = string.Format("{0:N0}", Manager.Opponent.Money * Database.LootPercent);
        Database.LeagueData league = Database.Leagues[Database.TrophyToLeague(Manager.Opponent.Trophy)];
        icnOppRank.spriteName = string.Format("rank {0}", league.Category);
        if (Manager.Opponent.ClientID >= 0)
            lblDebugUser.text = "REAL";
        else
            lblDebugUser.text = "EMBED";
        lblOppTrophyWin.text = string.Format("{0:N0}", Manager.Session.Func_AtckTrophyChange((byte)AtckResult.Win, Manager.Client.Trophy, Manager.Opponent.Trophy));
        lblOppTrophyDefeat.text = string.Format("{0:N0}", Manager.Session.Func_AtckTrophyChange((byte)AtckResult.Loose, Manager.Client.Trophy, Manager.Opponent.Trophy));

        //OppBase
        BaseTexture.mainTexture = opp.Texture;

        for (int i = 0; i < CONSTANTS.ClientTowersCnt; i++)
        {
            //Init and Clear
            OppSpriteTowers[i].gameObject.SetActive(false);

            ClientTower tower = Manager.Opponent.Towers[i];
            // Empty slots (ID 0) and locked towers stay hidden.
            if (tower.ID == 0 || (tower.ExtraFlags & TFlags.Locked) == TFlags.Locked)
                continue;

            OppSpriteTowers[i].gameObject.SetActive(true);
            OppSpriteTowers[i].TowerID = tower.ID;
            // Stored positions are scaled from 0 to 10000 into the image rect. For example, X =
            // 5000 with xMin 0.1 and width 0.8 gives 0.1 + 0.5 × 0.8 = 0.5. The stored Z value
            // becomes screen y.
            OppSpriteTowers[i].Position = new Vector2
            (
                opp.OppImageRect.xMin + tower.Position.X / 10000.0f * opp.OppImageRect.width,
                opp.OppImageRect.yMin + tower.Position.Z / 10000.0f * opp.OppImageRect.height
            );
            OppSpriteTowers[i].lblLevel.text = string.Format("Lv. {0:N0}", tower.Level);
        }

        //Spawn Points
        int index = 0;
        byte[] read = opp.SpawnPointData.bytes;
        // The asset layout is an int count followed by three shorts per point, in the order X, Y,
        // Z.
        SpawnPoints = new Vector3[Serialize.DeSrlzInt(read, ref index)];
        for (int i = 0; i < SpawnPoints.Length; i++)
        {
            short posX = Serialize.DeSrlzShort(read, ref index);
            short posY = Serialize.DeSrlzShort(read, ref index);
            short posZ = Serialize.DeSrlzShort(read, ref index);

            // X and Z map onto the image rect as x and y. Stored Y (height) goes into the z
            // component, scaled between MinMaxY.x and MinMaxY.y. AttackOpponent reverses this
            // exact mapping.
            SpawnPoints[i] = new Vector3
            (
                opp.OppImageRect.xMin + posX / 10000.0f * opp.OppImageRect.width,
                opp.OppImageRect.yMin + posZ / 10000.0f * opp.OppImageRect.height,
                opp.MinMaxY.x + posY / 10000.0f * (opp.MinMaxY.y - opp.MinMaxY.x)
            );
        }
    }

    /// <summary>
    /// Pans the map by a screen-pixel delta. The delta is converted to a fraction of the screen and
    /// added to the texture's relative anchors. If the texture's edge would come closer than Border
    /// pixels to the container on an axis, that axis's move is undone.
    /// </summary>
    public void MoveBaseTexture(Vector2 delta)
    {
        int Border = 20;
        float deltaX = delta.x / Screen.width;
        float deltaY = delta.y / Screen.height;
        BaseTexture.leftAnchor.relative += deltaX;
        BaseTexture.bottomAnchor.relative += deltaY;
        // Gap in pixels between the texture's left and bottom edges and the container's. For
        // example, a texture width of 2000, a container width of 1000 and a relative anchor of 0.5
        // give 1000 − 500 = 500.
        Vector2 abs = new Vector2
        (
            BaseTexture.width * 0.5f - CenterContainer.width * BaseTexture.leftAnchor.relative,
            BaseTexture.height * 0.5f - CenterContainer.height * BaseTexture.bottomAnchor.relative
        );
        if (abs.x < Border)
        {//if_Left is Too Close
            BaseTexture.leftAnchor.relative -= deltaX;
        }
        else if (BaseTexture.width - abs.x - CenterContainer.width < Border)
        {//if_Right is too Close
            BaseTexture.leftAnchor.relative -= deltaX;
        }

        if (abs.y < Border)
        {//if_Bottom is too Close
            BaseTexture.bottomAnchor.relative -= deltaY;
        }
        else if (BaseTexture.height - abs.y - CenterContainer.height < Border - 85)
        {//if_Top is too Close
            BaseTexture.bottomAnchor.relative -= deltaY;
        }

        // Both opposite anchors share the same relative point, so the texture moves without
        // changing size.
        BaseTexture.rightAnchor.relative = BaseTexture.leftAnchor.relative;
        BaseTexture.topAnchor.relative = BaseTexture.bottomAnchor.relative;
    }

    /// <summary>
    /// Each tap first clears the previous selection. A new point is kept only if it lands near a
    /// spawn point that is not too close to a visible tower.
    /// </summary>
    public void User_Taped(Vector3 screenPos)
    {
        SampleAttackHere.gameObject.SetActive(false);
        btnAttack.isEnabled = false;
        lblAttackHelp.gameObject.SetActive(true);
        // Tap converted from screen pixels into the container's pixel size, then offset by the
        // texture's pan and divided by its size. This makes it comparable with spawn-point x and
        // y.
        Vector2 click = new Vector2
        (
            screenPos.x / Screen.width * CenterContainer.width,
            screenPos.y / Screen.height * CenterContainer.height
        );
        Vector2 abs = new Vector2
        (
            BaseTexture.width * 0.5f - CenterContainer.width * BaseTexture.leftAnchor.relative,
            BaseTexture.height * 0.5f - CenterContainer.height * BaseTexture.bottomAnchor.relative
        );
        Vector2 screenToReal = new Vector2
        (
            (click.x + abs.x) / BaseTexture.width,
            (click.y + abs.y) / BaseTexture.height
        );

        // Starting at 1 means only spawn points within squared distance 1 can be chosen. On a tie,
        // the first point found is kept.
        float prevDistant = 1;
        Vector3 targetedSpawnPoint = Vector3.zero;
        int kill = 0;
        foreach (Vector3 p in SpawnPoints)
        {
            float sqrdist = (new Vector2(p.x, p.y) - screenToReal).sqrMagnitude;
            if (sqrdist < prevDistant)
            {
                prevDistant = sqrdist;
                targetedSpawnPoint = p;
            }
            kill++;
        }

        // Distances are compared squared. A tap must be within 0.05 of a spawn point, and the
        // chosen point must be at least 0.04 from every active tower.
        float SensitivityOfTaping = 0.05f * 0.05f;
        float tooCloseForTowers = 0.04f * 0.04f;
        if (prevDistant < SensitivityOfTaping)
        {//Just tapped around the Enemy Towers:
            foreach (GUIOppBaseTower oppTower in OppSpriteTowers)
            {
                if (oppTower.gameObject.activeInHierarchy)
                {
                    float towerDist = (oppTower.Position - new Vector2(targetedSpawnPoint.x, targetedSpawnPoint.y)).sqrMagnitude;
                    if (towerDist < tooCloseForTowers)
                    {
                        GUIControl.Me.ShowToast(strTooCloseToEnemy, 0.2f);
                        return;
                    }
                }
            }

            // Position keeps the spawn point's z (height), which AttackOpponent encodes into
            // AttackPointPos.Y.
            SampleAttackHere.Position = targetedSpawnPoint;
            SampleAttackHere.gameObject.SetActive(true);
            btnAttack.isEnabled = true;
            lblAttackHelp.gameObject.SetActive(false);
        }
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        for (int i = 0; i < StrikerItems.Length; i++)
            StrikerItems[i].UpdateGUIInfo();

        // The cost turns red when the client cannot afford it, but the attack button is not
        // blocked by this.
        int cost = Manager.Session.Func_AttackCost();
        lblAttackCost.text = cost.ToString();
        if (Manager.Client.Money < cost)
            lblAttackCost.color = NotEnoughColor;
        else
            lblAttackCost.color = EnoughColor;
    }

    public void btnAttack_Clicked()
    {
        // Both weapon slots must be filled, where 0 means empty, before any attack.
        if (Manager.Client.ExtraInfo[0].WeaponSlot1 == 0 || Manager.Client.ExtraInfo[0].WeaponSlot2 == 0)
        {
            GUIControl.Me.ShowToast(strMustHaveWeapon, 1f);
            return;
        }

        if (Manager.Opponent.ClientID == -2)//Tutorial
            AttackOpponent(false);
        else if (Manager.Client.ShieldFinishTime > Manager.CurrentTimeRough)
            GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.SureToAttack, (strSuretoAttackTitle + "#" + strSuretoAttackContent));
        else
            AttackOpponent(false);
    }

    public void btnTutorialAttack_Clicked()
    {
        AttackOpponent(true);
    }

    public void AttackOpponent(bool tutorial)
    {
        // The tutorial always uses the first base and a battle time of 1800. Other opponents use
        // their region's base and Database.BattleTime.
        OppBaseData opp = default(OppBaseData);
        if (tutorial)
        {
            opp = OpponentBases[0];
            GUIControl.Me.StrikeHUD.BattleTime.Value = 1800;
        }
        else
        {
            opp = OpponentBases[Manager.Opponent.RegionID - 1];
            GUIControl.Me.StrikeHUD.BattleTime.Value = Database.BattleTime;
        }
        //GoStrike And Calculate Data:
        for (int i = 0; i < 3; i++)
            Manager.StrikerTeamID[i] = 0;
        int index = 0;
        // Selected items that are active, enabled and whose striker is Ready fill StrikerTeamID in
        // order. Unused entries stay 0.
        for (int i = 0; i < StrikerItems.Length; i++)
        {
            if (StrikerItems[i].gameObject.activeInHierarchy &&
                StrikerItems[i].btnMain.isEnabled &&//For Not Holes
                StrikerItems[i].IsSelected &&
                Manager.Client.Strikers[i].Condition == ClientItemCondition.Ready)
            {
                Manager.StrikerTeamID[index] = (i + 1);
                index++;
            }
        }

        //AttackPoint
        Manager.AttackPointPos.X = (short)((SampleAttackHere.Position.x - opp.OppImageRect.xMin) * 10000.0f / opp.OppImageRect.width);
        Manager.AttackPointPos.Z = (short)((SampleAttackHere.Position.y - opp.OppImageRect.yMin) * 10000.0f / opp.OppImageRect.height);
        Manager.AttackPointPos.Y = (short)((SampleAttackHere.Position.z - opp.MinMaxY.x) * 10000.0f / (opp.MinMaxY.y - opp.MinMaxY.x));
        
        // Disabled to block a second click while the section changes.
        btnAttack.isEnabled = false;

        // The server start request is skipped for tutorial attacks.
        if (!tutorial && Manager.Opponent.ClientID != -2)
            Manager.Session.SendRequest_AtckMPStart((byte)Manager.StrikerTeamID[0], (byte)Manager.StrikerTeamID[1], (byte)Manager.StrikerTeamID[2]);

        GUIControl.Me.GoToSection(GUIControl.SECTION.LoadOpponentBase, string.Empty);
    }

    private void Update()
    {
        base.Update();

        // At ShowPercent 1 the panels sit at their initial offsets. At 0 each is shifted by its
        // full initial offset.
        TopContainer.bottomAnchor.absolute = (int)(InitValueTop * ShowPercent);
        TopContainer.topAnchor.absolute = (int)(InitValueTop * (ShowPercent - 1));

        CenterContainer.alpha = ShowPercent;
        if (!SampleAttackHere.gameObject.activeInHierarchy)
            DesBottomPartialAdd = -168;
        else
            DesBottomPartialAdd = 0;
        // Moves 12 × deltaTime of the remaining gap each frame, so the bottom panel glides rather
        // than jumps.
        BottomPartialAdd = Mathf.Lerp(BottomPartialAdd, DesBottomPartialAdd, 12 * Time.deltaTime);
        BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1) + BottomPartialAdd);
        BottomContainer.topAnchor.absolute = (int)(InitValueBottom * ShowPercent + BottomPartialAdd);

        if (!Manager.IsOnSplashScreen)
            Manager.Me.BackgroundMusic.volume = Mathf.Min(Manager.Me.BackgroundMusic.volume + 2f * Time.deltaTime, Manager.Me.BackgroundMusicMaxVolume);

        if (UpdateOnSecond)
            UpdateGUIInfo();
    }
}
