/*
 * Singleton that sorts child cover points for striker bots and handles the team-move command.
 * ResetCovers keeps only covers clear of active defend towers. A repeating coroutine sorts those
 * covers by squared distance to the player into engage and normal lists. On a team-move press,
 * Update sends strikers to the normal-range covers nearest the point the player aims at.
 * ResetCovers must run first, because the sorting reads only CanMoveCovers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StrikeCoverManager : MonoBehaviour 
{
    #region Variables
    public static StrikeCoverManager Me = null;

    public bool DebugMode = false;

    public TeamMoveEffect MoveEffect;

    internal StrikerCover[] AllCovers;

    public float UpdateInterval = 10f;

    public float MinDist2Cover = 5f;
    public float MinDist2Tower = 5f;
    public float Dist2CoverNormal = 10f;
    public float Dist2CoverEngage = 20f;

    /// <summary>
    /// Squared versions of the public distances, recomputed in Awake so comparisons can use
    /// sqrMagnitude without a square root.
    /// </summary>
    private float MinDist2CoverSQR = 25f;
    private float MinDist2TowerSQR = 25f;
    private float Dist2CoverNormalSQR = 100f;
    private float Dist2CoverEngageSQR = 400f;



    internal List<StrikerCover> NormalDistCovers = new List<StrikerCover>();
    internal List<StrikerCover> EngageDistCovers = new List<StrikerCover>();
    internal List<StrikerCover> CanMoveCovers = new List<StrikerCover>();
    #endregion

    #region MonoBehaviour

    void Awake()
    {
        Me = this;

        MinDist2CoverSQR = MinDist2Cover * MinDist2Cover;
        MinDist2TowerSQR = MinDist2Tower * MinDist2Tower;
        Dist2CoverNormalSQR = Dist2CoverNormal * Dist2CoverNormal;
        Dist2CoverEngageSQR = Dist2CoverEngage * Dist2CoverEngage;

        // Child covers are gathered once, here.
        AllCovers = GetComponentsInChildren<StrikerCover>();
        for (int i = 0; i < AllCovers.Length; i++)
            AllCovers[i].DebugMode = DebugMode;

        MoveEffect.gameObject.SetActive(false);
    }
    void OnEnable()
    {
        // Each enable starts a refresh loop that sorts the lists and then reschedules itself.
        StartCoroutine("UpdateCoversList");
    }
    #endregion

    #region Methods
    public void ResetCovers()
    {
        CanMoveCovers.Clear();

        for (int i = 0; i < AllCovers.Length; i++)
        {
            bool farFromTowers = true;
            foreach (DefendTower tower in Manager.DefendTowers)
            {
                float dist = (AllCovers[i].transform.position - tower.transform.position).sqrMagnitude;
                // A cover within MinDist2Tower of any active tower is dropped; inactive towers
                // exclude nothing.
                if (dist <= MinDist2TowerSQR && tower.gameObject.activeSelf)
                    farFromTowers = false;
            }
            if (farFromTowers)
                CanMoveCovers.Add(AllCovers[i]);
        }
    }
    void Update()
    {
        if (Manager.GameMode != Manager.GameMODE.Strike || PlayerAssets.Me == null)
            return;

        // Team move
        if (PlayerAssets.Me.InputComponent.teamMovePress)
        {
            // The press is consumed here, so one press triggers one move.
            PlayerAssets.Me.InputComponent.teamMovePress = false;

            // Aims from the screen center, out to 500 units, against only the team-move layer.
            Ray ray = PlayerAssets.Me.FPSCamera.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 1000f));
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, 500f, Manager.Me.LayerTeamMove.value))
            {
                Vector3 hitPos = hitInfo.point;
                MoveEffect.transform.position = hitPos;
                MoveEffect.gameObject.SetActive(true);

                List<StrikerCover> retrCover = new List<StrikerCover>();
                List<StrikerCover> removedCoverList = new List<StrikerCover>(NormalDistCovers);
                // Repeated nearest pick: each pass takes the remaining normal cover closest to the
                // hit point. It stops at one cover per striker or when the covers run out. With 3
                // strikers and 5 normal covers, the 3 nearest are chosen in order of distance.
                for (int i = 0; i < NormalDistCovers.Count; i++)
                {
                    float minDist = 100000000f;
                    StrikerCover minCover = null;
                    foreach (StrikerCover cover in removedCoverList)
                    {
                        float dist = (cover.transform.position - hitPos).sqrMagnitude;
                        if (dist < minDist)
                        {
                            minDist = dist;
                            minCover = cover;
                        }
                    }
                    if (minCover != null)
                    {
                        retrCover.Add(minCover);
                        removedCoverList.Remove(minCover);
                    }
                    if (retrCover.Count == Manager.StrikerBots.Length)
                        break;
                }

                // All strikers move
                List<BotStriker> movingStrikers = new List<BotStriker>();
                // A striker already in one of the chosen covers stays put; the rest are collected
                // to move.
                foreach (BotStriker myStriker in Manager.StrikerBots)
                {
                    movingStrikers.Add(myStriker);
                    foreach (StrikerCover newCover in retrCover)
                    {
                        if (myStriker.MyCover == newCover)
                        {
                            movingStrikers.Remove(myStriker);
                            break;
                        }
                    }
                }
                foreach (BotStriker myStriker in movingStrikers)
                {
                    foreach (StrikerCover newCover in retrCover)
                    {
                        if (!newCover.IsOccupied)
                        {
                            // Each moving striker gets the first chosen cover not flagged
                            // IsOccupied at this moment, in nearest-first order.
                            myStriker.OccupyLater(newCover);
                            break;
                        }
                    }
                }
            }
        }
    }
    private IEnumerator UpdateCoversList()
    {
        if (Manager.GameMode == Manager.GameMODE.Strike || Manager.GameMode == Manager.GameMODE.PrepareStrike)
        {
            NormalDistCovers.Clear();
            EngageDistCovers.Clear();
            // Without a player, both lists stay empty until the next pass.
            if (PlayerAssets.Me != null)
            {
                foreach (StrikerCover cover in CanMoveCovers)
                {
                    float distance = (PlayerAssets.Me.playerObj.transform.position - cover.transform.position).sqrMagnitude;

                    // With the default distances, a cover 8 away (64) is between 25 and 400 and
                    // under 100. It joins both lists, and its second UpdateDistStat call marks it
                    // normal. A cover 15 away (225) is engage only, and one 3 away (9) is in
                    // neither list.
                    if (distance < Dist2CoverEngageSQR && distance > MinDist2CoverSQR)
                    {
                        EngageDistCovers.Add(cover);
                        cover.UpdateDistStat(false, true, distance);

                        if (distance < Dist2CoverNormalSQR)
                        {
                            NormalDistCovers.Add(cover);
                            cover.UpdateDistStat(true, true, distance);
                        }
                    }
                    else
                    {
                        cover.UpdateDistStat(false, false, distance);
                    }
                }
            }

        }

        yield return new WaitForSeconds(UpdateInterval);
        // Waits UpdateInterval seconds between passes. The loop runs in every game mode but sorts
        // only in Strike and PrepareStrike.
        StartCoroutine("UpdateCoversList");
    }
    #endregion
}
