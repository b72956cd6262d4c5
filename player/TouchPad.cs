using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The touch pad and the screen of the player: taps, typing, a finger on the screen and reading the active widgets' labels.
public static class TouchPad
{
    const int MoveFrames = 10;

    // the finger's way, a point a frame; it goes down at the first and lifts after the last
    static readonly Queue<Vector2> path = new Queue<Vector2>();
    static GameObject pressed;
    static Vector2 finger;

    // True while a finger is on the screen or about to go down.
    public static bool Busy { get { return path.Count > 0 || pressed != null; } }

    // Clicks the n-th (from 1) active object of that name, with the mouse on its screen point or half its width
    // to the left or the right: its UIButton's onClick, else its OnClick; false when there is none.
    public static bool Tap(string name, int n = 1, int side = 0)
    {
        GameObject go = Find(name, n);
        if (go == null)
            return false;
        UIWidget widget = go.GetComponent<UIWidget>();
        Vector3 point = GUIControl.GuiCamera != null ? GUIControl.GuiCamera.WorldToScreenPoint(go.transform.position) : Vector3.zero;
        Input.SetFinger(new Vector2(point.x + side * (widget != null ? widget.width / 2f : 0f), point.y), null);
        UIButton button = go.GetComponent<UIButton>();
        if (button != null)
            button.OnClick();
        else
            go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    // Sets the value of the UIInput, or the UISlider (0..1), on the active object of that name; false when there is none.
    public static bool Type(string name, string text)
    {
        GameObject go = Find(name, 1);
        UIInput input = go != null ? go.GetComponent<UIInput>() : null;
        UISlider slider = go != null ? go.GetComponent<UISlider>() : null;
        float value;
        if (input != null)
            input.value = text;
        else if (slider != null && float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
            slider.value = value;
        else
            return false;
        return true;
    }

    // A finger goes down at one point (fractions of the screen from the bottom left), moves to the other over
    // some frames, stays there for hold seconds, and lifts; the frame loop plays it (NextFrame).
    public static void Drag(Vector2 from, Vector2 to, float hold)
    {
        Vector2 size = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        int moves = from == to ? 0 : MoveFrames;
        for (int i = 0; i <= moves; i++)
            path.Enqueue(Vector2.Scale(Vector2.Lerp(from, to, moves == 0 ? 1 : (float)i / moves), size));
        for (int i = 0; i < hold * 30; i++)
            path.Enqueue(Vector2.Scale(to, size));
    }

    // Before each frame: the finger's next point (Began, Moved, Ended, then none), and OnPress to the object under it.
    public static void NextFrame()
    {
        if (path.Count > 0)
        {
            Vector2 next = path.Dequeue();
            bool began = pressed == null;
            Input.SetFinger(next, began ? TouchPhase.Began : next == finger ? TouchPhase.Stationary : TouchPhase.Moved);
            finger = next;
            if (began)
            {
                pressed = UnderFinger(next);
                if (pressed != null)
                    pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (pressed != null)
        {
            Input.SetFinger(finger, TouchPhase.Ended);
            pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            pressed = null;
        }
        else
            Input.SetFinger(finger, null);
    }

    // what NGUI's camera finds under the finger: the top GUI collider there, else the free touch behind the menus
    static GameObject UnderFinger(Vector2 point)
    {
        if (GUIControl.Me == null)
            return null;
        GameObject hit = GUIControl.Me.FreeTouch.gameObject;
        Camera cam = GUIControl.GuiCamera;
        foreach (GameObject go in ActiveObjects())
        {
            BoxCollider box = go.GetComponent<BoxCollider>();
            if (box == null || !box.enabled || go.transform.root != cam.transform.root)
                continue;
            Vector3 a = cam.WorldToScreenPoint(go.transform.TransformPoint(box.center - box.size / 2));
            Vector3 b = cam.WorldToScreenPoint(go.transform.TransformPoint(box.center + box.size / 2));
            if (point.x >= Mathf.Min(a.x, b.x) && point.x <= Mathf.Max(a.x, b.x) && point.y >= Mathf.Min(a.y, b.y) && point.y <= Mathf.Max(a.y, b.y))
                hit = go;
        }
        return hit;
    }

    // The text of every active label, in hierarchy order, as "object name: text", the stars shown, then the names of the active buttons.
    public static List<string> Screen()
    {
        List<string> lines = new List<string>(), buttons = new List<string>();
        foreach (GameObject go in ActiveObjects())
        {
            UILabel label = go.GetComponent<UILabel>();
            if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
                lines.Add(go.name + ": " + label.text);
            GUIStars stars = go.GetComponent<GUIStars>();
            if (stars != null)
                lines.Add(go.name + ": " + stars.StarCount + " of " + stars.Stars.Length);
            if (go.GetComponent<UIButton>() != null && !buttons.Contains(go.name))
                buttons.Add(go.name);
        }
        lines.Add("buttons: " + string.Join(", ", buttons));
        Places(lines);
        return lines;
    }

    // where the game's touch targets are on the section's map (as "touch X Y"), the layout's buildings, and in a strike the player and the targets
    static void Places(List<string> lines)
    {
        SectionStruct section = GUIControl.CurrentSection;
        if (section == null)
            return;
        switch (section.Section)
        {
            case GUIControl.SECTION.OppBase:
                // the inverse of WidgetOpponentBase.User_Taped
                WidgetOpponentBase opp = (WidgetOpponentBase)section.SectionWidget;
                Vector3[] points = (Vector3[])typeof(WidgetOpponentBase).GetField("SpawnPoints", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(opp);
                UIWidget center = opp.transform.FindChild("Center Container").GetComponent<UIWidget>();
                UITexture map = opp.BaseTexture;
                for (int i = 0; points != null && i < points.Length; i++)
                    lines.Add(string.Format("attack point {0}: touch {1:0.###} {2:0.###}", i + 1,
                        (points[i].x * map.width - map.width * 0.5f) / center.width + map.leftAnchor.relative,
                        (points[i].y * map.height - map.height * 0.5f) / center.height + map.bottomAnchor.relative));
                break;
            case GUIControl.SECTION.AttackInit:
                // the inverse of WidgetAttack.User_Taped
                WidgetAttack attack = (WidgetAttack)section.SectionWidget;
                UIWidget back = attack.transform.FindChild("Back Container").GetComponent<UIWidget>();
                foreach (GUIMissionIcon icon in attack.Missions)
                    lines.Add(string.Format("mission {0}: touch {1:0.###} {2:0.###}", icon.MissionNo,
                        icon.transform.localPosition.x / back.width + attack.IranMap.leftAnchor.relative,
                        icon.transform.localPosition.y / back.height + attack.IranMap.bottomAnchor.relative));
                break;
            case GUIControl.SECTION.EditLayout:
                Camera cam = LevelManager.Me.BuildCamera.GetComponent<Camera>();
                Building(lines, cam, "bomb", Manager.SpecialTowers[0].gameObject, Manager.SpecialTowers[0].TargetPosition);
                Building(lines, cam, "safe", Manager.SpecialTowers[1].gameObject, Manager.SpecialTowers[1].TargetPosition);
                for (int i = 0; i < Manager.DefendTowers.Length; i++)
                    Building(lines, cam, "tower " + (i + 1), Manager.DefendTowers[i].gameObject, Manager.DefendTowers[i].TargetPosition);
                break;
            case GUIControl.SECTION.Strike:
                Transform me = PlayerAssets.Me.playerObj.transform;
                lines.Add(string.Format("player: at {0:0.0} {1:0.0}, heading {2:0}", me.position.x, me.position.z, me.eulerAngles.y));
                for (int i = 0; i < Manager.DefendTowers.Length; i++)
                {
                    BotDefenderTerrorist bot = Manager.DefendTowers[i].TerroristBot;
                    if (!bot.IsDead)
                        Target(lines, me, "defender " + (i + 1), bot.gameObject);
                }
                Target(lines, me, "bomb", Manager.SpecialTowers[0].gameObject);
                Target(lines, me, "safe", Manager.SpecialTowers[1].gameObject);
                break;
        }
    }

    // a building's touch target on the screen, and its place on the base grid
    static void Building(List<string> lines, Camera cam, string name, GameObject go, Vector3 target)
    {
        if (!go.activeInHierarchy)
            return;
        Vector3 p = cam.WorldToScreenPoint(target);
        ServerClientCommon.ClientBuildingPos grid = DefendTower.WorldToGrid(go.transform.position);
        lines.Add(string.Format("{0}: touch {1:0.###} {2:0.###}, grid {3} {4}", name, p.x / UnityEngine.Screen.width, p.y / UnityEngine.Screen.height, grid.X, grid.Z));
    }

    // a target's distance and its direction from the player's heading (negative: to the left)
    static void Target(List<string> lines, Transform me, string name, GameObject go)
    {
        if (!go.activeInHierarchy)
            return;
        Vector3 at = go.transform.position;
        Vector3 d = at - me.position;
        float turn = Mathf.Repeat(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg - me.eulerAngles.y + 180f, 360f) - 180f;
        lines.Add(string.Format("{0}: at {1:0.0} {2:0.0}, {3:0.0} m, turn {4:0.0}", name, at.x, at.z, new Vector2(d.x, d.z).magnitude, turn));
    }

    static GameObject Find(string name, int n)
    {
        foreach (GameObject go in ActiveObjects())
        {
            if (go.name == name && --n == 0)
                return go;
        }
        return null;
    }

    // active objects, roots in creation order, each followed by its children depth-first
    static List<GameObject> ActiveObjects()
    {
        List<GameObject> list = new List<GameObject>();
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
                Walk(t, list);
        }
        return list;
    }

    static void Walk(Transform t, List<GameObject> list)
    {
        if (!t.gameObject.activeInHierarchy)
            return;
        list.Add(t.gameObject);
        for (int i = 0; i < t.childCount; i++)
            Walk(t.GetChild(i), list);
    }
}
