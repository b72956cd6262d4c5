using UnityEngine;

// The objects of the "Soule" (headquarters hangar) and "Level<n>" (base) scenes, as their scene files would hold them.
public static class BaseScenes
{
    const float BaseSize = 100f;        // metres across the base (the LOS plane is 10 x 10 scaled by BaseSize / 10)
    const float BaseHeight = 10f;       // the height range of the base grid

    public static void BuildSoule()
    {
        GameObject table = new GameObject("Table");

        GameObject camObj = new GameObject("SouleCam");
        camObj.AddComponent<Camera>();
        SouleCamera souleCam = camObj.AddComponent<SouleCamera>();
        souleCam.TableTarget = table.transform;
        souleCam.TableCamTransform = new GameObject("TableCamTransform").transform;
        souleCam.TableCamHeight = 10f;
        souleCam.CamDist = 12f;
        souleCam.ATMTransform = Place(new GameObject("ATMTransform"), new Vector3(6f, 2f, 4f), new Vector3(0f, 90f, 0f)).transform;
        souleCam.Curve1 = Ease();
        souleCam.Curve2 = Ease();
        // the headquarters view, where SouleCamera takes the camera
        LookAt(camObj, new Vector3(0f, 10f, 12f).normalized * souleCam.CamDist, Vector3.zero);

        SouleManager manager = new GameObject("SouleManager").AddComponent<SouleManager>();
        manager.SouleCam = souleCam;
        manager.Player = Soldier(manager, "Soule Player", 0, new Vector3(-3f, 0f, 0f));
        manager.SouleBots = new SouleBot[ServerClientCommon.Database.StrikerBots.Length - 1];
        for (int i = 0; i < manager.SouleBots.Length; i++)
            manager.SouleBots[i] = Soldier(manager, "Soule Bot " + (i + 1), i + 1, new Vector3(-1f + 2f * i, 0f, 0f));
    }

    // A soldier at the table; a tap on him (his button) selects him.
    static SouleBot Soldier(SouleManager manager, string name, int botID, Vector3 position)
    {
        GameObject obj = Place(new GameObject(name), position, Vector3.zero);
        SouleBot bot = obj.AddComponent<SouleBot>();
        obj.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => manager.Select(bot)));
        bot.BotID = botID;
        if (botID > 0)
        {
            bot.SpecialAbility = GUIControl.PersianFix(ServerClientCommon.Database.StrikerBots[botID].BotName);
            bot.Description1 = string.Empty;
            bot.Description2 = string.Empty;
        }
        bot.HeadOffset = new Vector3(0f, 1.7f, 0f);
        bot.ChestOffset = new Vector3(0f, 1.3f, 0f);
        bot.ActiveColor = Color.green;
        bot.DeactiveColor = Color.gray;
        bot.UpgradingColor = Color.yellow;
        bot.HealingColor = Color.blue;

        GameObject model = new GameObject("Model");
        model.transform.SetParent(obj.transform);
        bot.HumanModelRenderers = new GameObject[] { model };
        Transform cameraTrans = new GameObject("CameraTrans").transform;
        cameraTrans.SetParent(obj.transform);
        Place(cameraTrans.gameObject, position + new Vector3(0f, 1.5f, 2.5f), new Vector3(0f, 180f, 0f));
        bot.CameraTrans = cameraTrans;
        return bot;
    }

    public static void BuildLevel(int n)
    {
        float half = BaseSize / 2f;

        LevelManager level = new GameObject("Level " + n).AddComponent<LevelManager>();
        level.MinMaxY = new Vector2(0f, BaseHeight);

        // the LOS plane covers the base: RealRect is its 10 x 10 extent scaled
        GameObject plane = new GameObject("LOSPlane");
        plane.AddComponent<MeshRenderer>();
        plane.transform.localScale = new Vector3(BaseSize / 10f, 1f, BaseSize / 10f);
        LineOfSight los = plane.AddComponent<LineOfSight>();
        los.FallOff = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        level.LOSPlane = los;

        // the ground the line of sight and the team orders hit
        Ground("Ground", half, Manager.Me.LayerLOS);
        Ground("TeamMoveGround", half, Manager.Me.LayerTeamMove);

        GameObject camObj = LookAt(new GameObject("BuildCamera"), new Vector3(0f, 15f, -45f), Vector3.zero);
        camObj.AddComponent<Camera>();
        BuildTimeCamera buildCam = camObj.AddComponent<BuildTimeCamera>();
        buildCam.PromoTarget = new GameObject("PromoTarget").transform;
        buildCam.PromoTransform = Place(new GameObject("PromoTransform"), new Vector3(0f, 15f, -45f), Vector3.zero).transform;
        buildCam.PromoHeight = 15f;
        buildCam.EditLayTransform = LookAt(new GameObject("EditLayTransform"), new Vector3(0f, 40f, -20f), Vector3.zero).transform;
        buildCam.LeftBound = Place(new GameObject("LeftBound"), new Vector3(-half, 0f, 0f), Vector3.zero).transform;
        buildCam.RightBound = Place(new GameObject("RightBound"), new Vector3(half, 0f, 0f), Vector3.zero).transform;
        buildCam.TopBound = Place(new GameObject("TopBound"), new Vector3(0f, 0f, half), Vector3.zero).transform;
        buildCam.BottomBound = Place(new GameObject("BottomBound"), new Vector3(0f, 0f, -half), Vector3.zero).transform;
        buildCam.Curve1 = Ease();
        buildCam.Curve2 = Ease();
        level.BuildCamera = buildCam;

        // where bonus gold may appear in a strike
        GameObject bonusParent = new GameObject("BonusPoints");
        Vector3[] bonusPoints = { new Vector3(-30f, 0f, -30f), new Vector3(30f, 0f, -30f), new Vector3(-30f, 0f, 30f), new Vector3(30f, 0f, 30f) };
        for (int i = 0; i < bonusPoints.Length; i++)
        {
            GameObject point = Place(new GameObject("BonusPoint " + i), bonusPoints[i], Vector3.zero);
            point.AddComponent<MeshRenderer>();
            point.transform.SetParent(bonusParent.transform);
        }
        level.BonusPointsParent = bonusParent;

        // the covers the strike team moves between: a ring around the base and a ring inside it
        StrikeCoverManager covers = new GameObject("StrikeCoverManager").AddComponent<StrikeCoverManager>();
        for (int i = 0; i < 16; i++)
        {
            float radius = i < 10 ? 0.8f * half : 0.4f * half;
            float angle = i < 10 ? i * 36f : (i - 10) * 60f + 30f;
            Vector3 pos = Quaternion.Euler(new Vector3(0f, angle, 0f)) * new Vector3(0f, 0f, radius);
            Cover(covers.transform, "Cover " + i, pos, angle + 180f, i % 2 == 0 ? StrikerCover.OccupationStance.Crouch : StrikerCover.OccupationStance.Stand);
        }
    }

    static void Ground(string name, float half, LayerMask mask)
    {
        GameObject ground = Place(new GameObject(name), new Vector3(0f, -0.5f, 0f), Vector3.zero);
        ground.transform.localScale = new Vector3(2f * half, 1f, 2f * half);
        ground.AddComponent<BoxCollider>();
        for (int idx = 0; idx < 32; idx++)
        {
            if (mask == (mask | 1 << idx))
            {
                ground.layer = idx;
                break;
            }
        }
    }

    static void Cover(Transform parent, string name, Vector3 pos, float yaw, StrikerCover.OccupationStance stance)
    {
        GameObject obj = Place(new GameObject(name), pos, new Vector3(0f, yaw, 0f));
        obj.transform.SetParent(parent);
        obj.AddComponent<MeshRenderer>();
        StrikerCover cover = obj.AddComponent<StrikerCover>();
        cover.Stance = stance;
        cover.OrientationTrans = Marker(obj.transform, "OrientationTrans", pos, yaw);
        cover.UnhiddenTrans = Marker(obj.transform, "UnhiddenTrans", pos + new Vector3(0f, 1.5f, 0f), yaw);
    }

    static Transform Marker(Transform parent, string name, Vector3 pos, float yaw)
    {
        GameObject obj = Place(new GameObject(name), pos, new Vector3(0f, yaw, 0f));
        obj.transform.SetParent(parent);
        obj.AddComponent<MeshRenderer>();
        return obj.transform;
    }

    static GameObject LookAt(GameObject obj, Vector3 position, Vector3 target)
    {
        obj.transform.position = position;
        obj.transform.rotation = Quaternion.LookRotation(target - position);
        return obj;
    }

    static GameObject Place(GameObject obj, Vector3 position, Vector3 eulerAngles)
    {
        obj.transform.position = position;
        obj.transform.rotation = Quaternion.Euler(eulerAngles);
        return obj;
    }

    // a camera move that eases in over one second
    static AnimationCurve Ease()
    {
        return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    }
}
