/*
 * Completes scenes made by code. After a builder places its objects, Fill gives each game
 * component's serialized fields that are still null or empty a value, then walks the objects to
 * add the parts the scripts expect. A component reference goes to the one scene component of that
 * type, to a component up the chain of objects being filled, or to a new child named after the
 * field; arrays take their sizes from Sizes, strings come from their field names, curves become
 * ramps, and blank art is created. The walk wires click handlers to UIButtons, puts UIInput and
 * GUIInput on the labels listed in Inputs and adds what Parts asks for. made, madeInOrder and
 * partsQueue are shared by these steps: Child records every object it makes and, during the walk,
 * queues it so it is visited too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Gives the serialized fields that a scene's builder left unset what an edited scene would hold (art stays blank).
public static class SceneFiller
{
    /// <summary>
    /// Depth limit for nested filling: at this depth Resolve returns null, array items of component
    /// type stay null, and serializable classes are no longer created or descended into.
    /// </summary>
    const int MaxDepth = 8;

    // the objects the filler made, which are not the builder's
    static readonly HashSet<GameObject> made = new HashSet<GameObject>();
    /// <summary>
    /// Creation order of the same objects, so Fill can append them to the parts walk in a fixed
    /// order.
    /// </summary>
    static readonly List<GameObject> madeInOrder = new List<GameObject>();
    /// <summary>
    /// The list AddParts is walking, or null outside it; Child appends each new object to it so the
    /// walk also reaches the children it makes itself.
    /// </summary>
    static List<GameObject> partsQueue;

    // what the scripts look up on their own object, by type or by child name, as the scene's objects held it
    static readonly Part[] Parts =
    {
        new Part(typeof(MenuWidget), "Main Container", typeof(UIWidget)),
        new Part(typeof(MenuWidget), "Center Container", typeof(UIWidget)),
        new Part(typeof(MenuWidget), "Left Container", typeof(UIWidget)),
        new Part(typeof(MenuWidget), "Right Container", typeof(UIWidget)),
        new Part(typeof(MenuWidget), "Top Container", typeof(UIWidget)),
        new Part(typeof(MenuWidget), "Bottom Container", typeof(UIWidget)),
        new Part(typeof(MenuWidget), "Back Container", typeof(UIWidget)),
        new Part(typeof(WidgetSplashScreen), null, typeof(UIPanel)),
        new Part(typeof(WidgetLoadBase), null, typeof(UIPanel)),
        new Part(typeof(WidgetConnectionStat), null, typeof(UIPanel)),
        new Part(typeof(WidgetDailyReward), null, typeof(UIPanel)),
        new Part(typeof(WidgetDefendLogPopup), null, typeof(UIPanel)),
        new Part(typeof(WidgetBottom), null, typeof(UIWidget)),
        new Part(typeof(GUIDefenderHealth), null, typeof(UIWidget)),
        new Part(typeof(GUIMissionIndicator), null, typeof(UIWidget)),
        new Part(typeof(GUISouleBotOverlayEffect), null, typeof(UIWidget)),
        new Part(typeof(GUIStrikeProgress), null, typeof(UIWidget)),
        new Part(typeof(GUIStrikeProgress), null, typeof(AudioSource)),
        new Part(typeof(GUITowerOverlayEffect), null, typeof(UIWidget)),
        new Part(typeof(GUISpecialTowerOverlayEffect), null, typeof(UIWidget)),
        new Part(typeof(GUITutStep), null, typeof(UIWidget)),
        new Part(typeof(GUITutorial), null, typeof(UIWidget)),
        new Part(typeof(GUIArrowAnimation), null, typeof(UISprite)),
        new Part(typeof(GUIOppBaseAttackHere), null, typeof(UISprite)),
        new Part(typeof(GUIOppBaseTower), null, typeof(UISprite)),
        new Part(typeof(GUIRegionsScrollItem), null, typeof(UISprite)),
        new Part(typeof(GUIThreeStateButton), null, typeof(UISprite)),
        new Part(typeof(GUIThreeStateButton), "L", null),
        new Part(typeof(GUIThreeStateButton), "M", null),
        new Part(typeof(GUIThreeStateButton), "H", null),
        new Part(typeof(GUIOnOffToggle), "On", null),
        new Part(typeof(GUIOnOffToggle), "Off", null),
        new Part(typeof(GUIBottomButton), "Color", null),
        new Part(typeof(GUIBottomButton), "Gradient", null),
        new Part(typeof(GUITowerIndicator), null, typeof(UISprite)),
        new Part(typeof(GUITowerIndicator), null, typeof(GUIOppBaseTower)),
        new Part(typeof(GUITowerIndicator), "Flash", typeof(UISprite)),
        new Part(typeof(GUITowerIndicator), "Label Main", typeof(UILabel)),
        new Part(typeof(GUIHitEffect), null, typeof(UITexture)),
        new Part(typeof(GUIHitEffect), "Hit", typeof(UISprite)),
        new Part(typeof(GUIBloodMain), null, typeof(UITexture)),
        new Part(typeof(GUIWorlMapBack), null, typeof(UITexture)),
        new Part(typeof(GUIInput), null, typeof(UIInput)),
        new Part(typeof(ShowUnicode), null, typeof(UIInput)),
        new Part(typeof(GUILookTouchPad), null, typeof(BoxCollider)),
        new Part(typeof(GUIMoveTouchPadDy), null, typeof(BoxCollider)),
        new Part(typeof(GUIMoveTouchPadSt), null, typeof(BoxCollider)),
        new Part(typeof(GUIOppBaseStrikerItem), null, typeof(UIButton)),
        new Part(typeof(GUIScrollViewAdditional), null, typeof(UIScrollView)),
        new Part(typeof(GUIStars), null, typeof(AudioSource)),
        new Part(typeof(WidgetStrike), null, typeof(AudioSource), 4),
        new Part(typeof(WidgetStrikeEnded), null, typeof(AudioSource), 3),
        new Part(typeof(BuildTimeCamera), null, typeof(Camera)),
        new Part(typeof(BotStriker), null, typeof(NavMeshAgent)),
        new Part(typeof(BotStriker), "HelperWalkForward", null),
        new Part(typeof(BotWeapon), null, typeof(Rigidbody)),
        new Part(typeof(StrikerCover), null, typeof(MeshRenderer)),
    };

    // arrays that the scripts index at fixed places hold that many items in the scene; others start empty
    static readonly Size[] Sizes =
    {
        new Size(typeof(GUICrossHair), "FixedReticles", 4),
        new Size(typeof(GUIStars), "Stars", 3),
        new Size(typeof(GUITutorialArrow), "curvTails", 1),
        new Size(typeof(WidgetGuards), "strShieldName", 3),
        new Size(typeof(WidgetRegions), "lblAdvantages", 3),
        new Size(typeof(WidgetRegions), "lblDisadvantages", 3),
        new Size(typeof(WidgetRegions), "ReionSplashTextures", ServerClientCommon.Database.Regiondata.LevelNames.Length - 1),
        new Size(typeof(WidgetLoadBase), "RegionSplashes", ServerClientCommon.Database.Regiondata.LevelNames.Length - 1),
        new Size(typeof(BotDefenderShowcase), "Skins", ServerClientCommon.Database.Towers.Length - 1),
        // a defender holds the weapon of its tower type, a striker the weapon of its bot ID
        new Size(typeof(BotWeapon), "Weapons", Math.Max(ServerClientCommon.Database.Towers.Length, ServerClientCommon.Database.StrikerBots.Length) - 1),
        new Size(typeof(DefendShield), "ShieldLevels", ServerClientCommon.Database.Towers[1].Healths.Length - 1),
    };

    /// <summary>
    /// An array field named Field, declared on Owner or on a type derived from it, gets Count items
    /// when SizeOf is asked about it.
    /// </summary>
    class Size
    {
        public Type Owner;
        public string Field;
        public int Count;

        public Size(Type owner, string field, int count)
        {
            Owner = owner;
            Field = field;
            Count = count;
        }
    }

    /// <summary>
    /// For each component of type Owner, the object (or its direct child named Child, made if
    /// missing) is brought up to Count components of type Component; with no Component, only the
    /// child is ensured.
    /// </summary>
    class Part
    {
        public Type Owner;
        public string Child;
        public Type Component;
        public int Count;

        public Part(Type owner, string child, Type component, int count = 1)
        {
            Owner = owner;
            Child = child;
            Component = component;
            Count = count;
        }
    }

    // SceneManager.SceneBuilt: runs before Awake/OnEnable of the scene's objects.
    public static void Fill(string sceneName, List<GameObject> created)
    {
        // Only the builder's components are candidates for references; objects the filler made
        // earlier, for instance through FillNow, are left out.
        List<Component> placed = Placed(created);
        foreach (Component c in placed.ToArray())
        {
            // Each component's chain starts with itself, so a field typed as its own class that no
            // single scene component answers falls back to it.
            if (IsGameType(c.GetType()))
                FillFields(c, c, placed, new List<Component> { c }, 0);
        }
        // The parts walk covers the builder's objects and then every object made so far, each
        // once, in creation order.
        List<GameObject> all = new List<GameObject>(created);
        HashSet<GameObject> listed = new HashSet<GameObject>(created);
        foreach (GameObject go in madeInOrder)
        {
            if (listed.Add(go))
                all.Add(go);
        }
        AddParts(all, placed);
        // Clearing here makes each scene's Fill start with no made objects; objects made by
        // FillNow stay recorded until this point.
        made.Clear();
        madeInOrder.Clear();
    }

    // Fills one component's fields at once, for a builder that needs them before its scene is done.
    public static void FillNow(Component component)
    {
        List<GameObject> scene = new List<GameObject>();
        // Includes inactive objects, so every object under the component's root can be referenced.
        foreach (Transform t in component.transform.root.GetComponentsInChildren<Transform>(true))
            scene.Add(t.gameObject);
        FillFields(component, component, Placed(scene), new List<Component> { component }, 0);
    }

    /// <summary>
    /// Counts subclasses too, so an existing derived component satisfies a Part.
    /// </summary>
    static int Count(GameObject go, Type type)
    {
        int n = 0;
        foreach (Component c in go.GetComponents<Component>())
        {
            if (type.IsInstanceOfType(c))
                n++;
        }
        return n;
    }

    static List<Component> Placed(List<GameObject> objects)
    {
        List<Component> placed = new List<Component>();
        foreach (GameObject go in objects)
        {
            if (!made.Contains(go))
                placed.AddRange(go.GetComponents<Component>());
        }
        return placed;
    }

    static void AddParts(List<GameObject> objects, List<Component> placed)
    {
        partsQueue = objects;
        // An index loop rather than foreach, because Child appends to this list while it is
        // walked; the new children are visited in turn.
        for (int i = 0; i < objects.Count; i++)
        {
            GameObject go = objects[i];
            foreach (Component c in go.GetComponents<Component>())
            {
                // Click handlers are wired only for scripts from Manager's assembly.
                if (c is MonoBehaviour && c.GetType().Assembly == typeof(Manager).Assembly)
                    AddButtons((MonoBehaviour)c);
                foreach (string[] input in Inputs)
                {
                    // Input entries match the exact type name, not derived types.
                    if (c.GetType().Name == input[0])
                        AddInput(c, input[1], input.Length > 2 ? input[2] : null);
                }
                foreach (Part part in Parts)
                {
                    if (!part.Owner.IsInstanceOfType(c))
                        continue;
                    GameObject holder = go;
                    if (part.Child != null)
                    {
                        // A direct child of that name is reused; otherwise one is made, which the
                        // walk then visits.
                        Transform found = go.transform.FindChild(part.Child);
                        holder = found != null ? found.gameObject : Child(go, part.Child);
                    }
                    // The count starts from what the holder already has: WidgetStrike wants 4
                    // AudioSources, so a holder with 1 gets 3 more; with no Component the start is
                    // Count and nothing is added.
                    for (int n = part.Component != null ? Count(holder, part.Component) : part.Count; n < part.Count; n++)
                    {
                        Component added = holder.AddComponent(part.Component);
                        // Added game components get their fields filled one level down.
                        if (IsGameType(part.Component))
                            FillFields(added, added, placed, new List<Component> { added }, 1);
                    }
                }
            }
        }
        partsQueue = null;
    }

    // the scene's buttons wired to the script's click handlers: a child "btnX" for btnX_Clicked, the object itself for its own handler
    static void AddButtons(MonoBehaviour owner)
    {
        // Walks the script's own type and its bases up to MonoBehaviour, taking public methods
        // that take no parameters and return nothing.
        for (Type t = owner.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (m.ReturnType != typeof(void) || m.GetParameters().Length != 0)
                    continue;
                GameObject holder = null;
                // A name ending in "_Click" or "_Clicked" (in any case) with a non-empty prefix
                // names its child: "btnBuy_Clicked" has end 6 and length 14 = 6 + 6 + 2 with "ed"
                // left over, so the child is "btnBuy"; "Foo_ClickHandler" is rejected.
                int end = m.Name.LastIndexOf("_Click", StringComparison.OrdinalIgnoreCase);
                if (end > 0 && (m.Name.Length == end + 6 || m.Name.Substring(end + 6).ToLowerInvariant() == "ed"))
                {
                    string name = m.Name.Substring(0, end);
                    Transform found = owner.transform.FindChild(name);
                    holder = found != null ? found.gameObject : Child(owner.gameObject, name);
                }
                else if (Array.IndexOf(SelfClicks, m.Name) >= 0)
                {
                    holder = owner.gameObject;
                }
                if (holder == null)
                    continue;
                // An existing button is reused, and a handler is added only if it has none, so the
                // first matching method, or wiring done elsewhere, is kept.
                UIButton button = holder.GetComponent<UIButton>() ?? holder.AddComponent<UIButton>();
                if (button.onClick == null)
                    button.onClick = new List<EventDelegate>();
                if (button.onClick.Count == 0)
                    button.onClick.Add(new EventDelegate(owner, m.Name));
            }
        }
    }

    // the labels that show what the player types: the scene put a UIInput on them, and a GUIInput that
    // shows the shaped text on the display label
    static readonly string[][] Inputs =
    {
        new string[] { "WidgetChangeName", "lblInput", "lblName" },
        new string[] { "GUITutStepUserName", "lblInput", "lblName" },
        new string[] { "WidgetInviteCode", "lblInput" },
        new string[] { "WidgetSetting", "lblManualRecoveryID" },
        new string[] { "WidgetSetting", "lblManualRecoveryCODE" },
    };

    static void AddInput(Component owner, string labelField, string shownField)
    {
        // Both fields are looked up by name as public fields of the owner's type.
        UILabel label = owner.GetType().GetField(labelField).GetValue(owner) as UILabel;
        // A label that already has a UIInput is left alone, so a second pass adds nothing.
        if (label == null || label.GetComponent<UIInput>() != null)
            return;
        UIInput input = label.gameObject.AddComponent<UIInput>();
        input.label = label;
        if (shownField == null)
            return;
        GUIInput shown = label.gameObject.AddComponent<GUIInput>();
        shown.ShowLable = owner.GetType().GetField(shownField).GetValue(owner) as UILabel;
        // Each change of the input calls ShowText on the GUIInput, which has the display label to
        // show the text on.
        input.onChange.Add(new EventDelegate(shown, "ShowText"));
    }

    // handlers of a tap on the script's own object
    static readonly string[] SelfClicks = { "Clicked", "btnClicked", "GoToCorrespondingSection" };

    // the game's scripts and the plug-ins (NGUI); the engine's own components keep their state
    static bool IsGameType(Type type)
    {
        return type.Assembly != typeof(GameObject).Assembly;
    }

    // Unity serializes public fields and [SerializeField] ones, not static, const, readonly or [NonSerialized]
    static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        // Walks the type and its bases while they are game types, so fields of MonoBehaviour and
        // of the engine's classes are not visited; DeclaredOnly gives each declared field once.
        for (Type t = type; t != null && t != typeof(object) && IsGameType(t); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // The instance-only binding already drops static and const fields.
                if (f.IsInitOnly || f.IsNotSerialized)
                    continue;
                if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    yield return f;
            }
        }
    }

    /// <summary>
    /// The branches are tried in order: component references first, then rank-1 arrays, and any
    /// other non-null value only recurses into serializable classes, so every later branch sees a
    /// null field.
    /// </summary>
    static void FillFields(object target, Component owner, List<Component> placed, List<Component> chain, int depth)
    {
        foreach (FieldInfo f in SerializedFields(target.GetType()))
        {
            Type type = f.FieldType;
            object value = f.GetValue(target);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (value == null)
                {
                    value = Resolve(type, f.Name, owner, placed, chain, depth);
                    if (value != null)
                        f.SetValue(target, value);
                }
                // Buttons named btn… are wired whether the scene set them or the filler just did.
                if (value is UIButton && f.Name.StartsWith("btn"))
                    Wire((UIButton)value, target, f.Name);
            }
            else if (type.IsArray && type.GetArrayRank() == 1)
            {
                // An existing non-empty array is kept; otherwise the size comes from Sizes, 0 for
                // unlisted fields, giving an empty array rather than null.
                if (value == null || ((Array)value).Length == 0)
                    f.SetValue(target, SizedArray(type.GetElementType(), SizeOf(f), f.Name, owner, placed, chain, depth));
            }
            else if (value != null)
            {
                if (IsSerializableClass(type) && depth < MaxDepth)
                    FillFields(value, owner, placed, chain, depth + 1);
            }
            else if (type == typeof(GameObject))
            {
                f.SetValue(target, Child(owner.gameObject, f.Name));
            }
            else if (type == typeof(string))
            {
                f.SetValue(target, Text(f.Name));
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                // A null List field becomes an empty list of its type.
                f.SetValue(target, Activator.CreateInstance(type));
            }
            else if (type == typeof(AnimationCurve))
            {
                // an authored 0 to 1 ramp: what the widgets' show/hide and the effects play
                f.SetValue(target, Ramp());
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                // art (textures, materials, clips) is blank; TextAssets are data that the builders set
                if (!type.IsAbstract && type != typeof(TextAsset) && type.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(target, Activator.CreateInstance(type));
            }
            // an FSM's graph is its own asset: a PlayMakerFSM without one keeps no states and stays silent
            else if (IsSerializableClass(type) && depth < MaxDepth && type != typeof(HutongGames.PlayMaker.Fsm))
            {
                // The true argument allows a non-public parameterless constructor.
                object created = Activator.CreateInstance(type, true);
                f.SetValue(target, created);
                FillFields(created, owner, placed, chain, depth + 1);
            }
        }
    }

    /// <summary>
    /// The first matching entry wins: GUIStars.Stars gives 3, and a field in no entry gives 0.
    /// </summary>
    static int SizeOf(FieldInfo f)
    {
        foreach (Size size in Sizes)
        {
            if (size.Field == f.Name && size.Owner.IsAssignableFrom(f.DeclaringType))
                return size.Count;
        }
        return 0;
    }

    // the items are what a single field of their type gets: new children, blank art, empty strings, ramps
    static Array SizedArray(Type element, int count, string name, Component owner, List<Component> placed, List<Component> chain, int depth)
    {
        // Item names count from 1: a component array Stars of three gets children "Stars 1" to
        // "Stars 3", each made through New rather than Resolve so that every item is its own;
        // every string item gets the field's own text, and element types not handled here keep
        // their default value.
        Array array = Array.CreateInstance(element, count);
        for (int i = 0; i < count; i++)
        {
            string item = name + " " + (i + 1);
            if (typeof(Component).IsAssignableFrom(element))
                array.SetValue(depth < MaxDepth ? New(element, item, owner, placed, chain, depth) : null, i);
            else if (element == typeof(GameObject))
                array.SetValue(Child(owner.gameObject, item), i);
            else if (element == typeof(string))
                array.SetValue(Text(name), i);
            else if (element == typeof(AnimationCurve))
                array.SetValue(Ramp(), i);
            else if (IsSerializableClass(element))
            {
                object created = Activator.CreateInstance(element, true);
                FillFields(created, owner, placed, chain, depth + 1);
                array.SetValue(created, i);
            }
        }
        return array;
    }

    // the inspector's texts that the scripts format with one value (a time, a price, a region's name)
    static readonly string[] FormatTexts = { "strAttackTime", "strPrice", "strLockMessage", "strLastWeaponLevel", "strLastBotRankLevel",
        "strLastBotWeaponLevel", "strLastBotKevlarLevel", "strLastATMLevel", "strExGold2MoneyContent", "strMustUnlockBefore", "strShieldContent" };

    // the inspector's texts (strX, DicX) are shown by their names, with the value the scripts put in; other strings
    // are empty, as Unity leaves them
    static string Text(string fieldName)
    {
        // The name must be longer than three characters, start with "str" or "Dic" and have a
        // capital fourth letter: "strPrice" gives "strPrice {0}" because it is in FormatTexts,
        // "strTitle" gives "strTitle", and "string" or "Dictionary" give an empty string.
        bool text = fieldName.Length > 3 && (fieldName.StartsWith("str") || fieldName.StartsWith("Dic")) && char.IsUpper(fieldName[3]);
        return !text ? string.Empty : Array.IndexOf(FormatTexts, fieldName) >= 0 ? fieldName + " {0}" : fieldName;
    }

    static AnimationCurve Ramp()
    {
        // Goes from 0 at time 0 to 1 at time 0.5, easing at both ends.
        return AnimationCurve.EaseInOut(0, 0, 0.5f, 1);
    }

    static bool IsSerializableClass(Type type)
    {
        // [Serializable] must be on the type itself (inherit is false), and collections are
        // excluded so that lists are not treated as plain classes.
        return type.IsClass && !type.IsAbstract && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type)
            && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(IEnumerable).IsAssignableFrom(type);
    }

    // the scene's one game component of that type (a label or a sprite is each field's own), else a component up the chain of new children (a cycle), else a new child holding one
    static Component Resolve(Type type, string fieldName, Component owner, List<Component> placed, List<Component> chain, int depth)
    {
        // A game type from Manager's assembly with exactly one instance among the builder's
        // components takes that instance: one GUIControl in the scene answers every GUIControl
        // field, while with two the search falls through.
        Component found = null;
        int count = 0;
        foreach (Component c in placed)
        {
            if (type.IsInstanceOfType(c))
            {
                found = c;
                count++;
            }
        }
        if (count == 1 && type.Assembly == typeof(Manager).Assembly)
            return found;
        // The chain is searched from its newest entry: if a new B made for A's field has a field
        // of type A, it gets that A back instead of a third object.
        for (int i = chain.Count - 1; i >= 0; i--)
        {
            if (type.IsInstanceOfType(chain[i]) && type != typeof(Transform))
                return chain[i];
        }
        // Past MaxDepth the field stays null.
        if (depth >= MaxDepth)
            return null;
        return New(type, fieldName, owner, placed, chain, depth);
    }

    // a new child of the owner, named after the field, holding a new component of the type (its own fields filled)
    static Component New(Type type, string fieldName, Component owner, List<Component> placed, List<Component> chain, int depth)
    {
        // The child is made even when no concrete type is found; it then stays empty and null is
        // returned. A Transform field takes the child's own transform.
        GameObject child = Child(owner.gameObject, fieldName);
        if (type == typeof(Transform))
            return child.transform;
        Type concrete = Concrete(type);
        if (concrete == null)
            return null;
        Component made = child.AddComponent(concrete);
        if (IsGameType(concrete))
        {
            // Each branch copies the chain, so a component's siblings never see each other as
            // ancestors.
            List<Component> next = new List<Component>(chain);
            next.Add(made);
            FillFields(made, made, placed, next, depth + 1);
        }
        return made;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        // Every object made here is recorded as the filler's, and it joins the parts walk if one
        // is running.
        made.Add(child);
        madeInOrder.Add(child);
        if (partsQueue != null)
            partsQueue.Add(child);
        return child;
    }

    // an abstract field type takes the first concrete type derived from it in its assembly (Renderer: MeshRenderer)
    static Type Concrete(Type type)
    {
        if (!type.IsAbstract)
            return type;
        Type best = null;
        foreach (Type t in type.Assembly.GetTypes())
        {
            // Among the non-abstract types in the abstract type's assembly that derive from it,
            // the one with the ordinally smallest name wins; null if there is none.
            if (!t.IsAbstract && type.IsAssignableFrom(t) && (best == null || string.CompareOrdinal(t.Name, best.Name) < 0))
                best = t;
        }
        return best;
    }

    // the scene wires a button btnX to its owner's btnX_Clicked
    static void Wire(UIButton button, object owner, string fieldName)
    {
        if (button.onClick == null)
            button.onClick = new List<EventDelegate>();
        // A button that already has handlers keeps them; EventDelegate takes a MonoBehaviour
        // target, so other owners are skipped.
        if (button.onClick.Count > 0 || !(owner is MonoBehaviour))
            return;
        MethodInfo handler = null;
        // Unlike AddButtons, this search also takes non-public methods and ignores the return
        // type; the owner's type is searched before its game-type bases, and the first match wins.
        for (Type t = owner.GetType(); t != null && handler == null && IsGameType(t); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Case is ignored: a field btnOk matches btnOk_Clicked or BtnOK_clicked, and the
                // delegate uses the method's own spelling.
                if (m.GetParameters().Length == 0 && string.Equals(m.Name, fieldName + "_Clicked", StringComparison.OrdinalIgnoreCase))
                {
                    handler = m;
                    break;
                }
            }
        }
        if (handler != null)
            button.onClick.Add(new EventDelegate((MonoBehaviour)owner, handler.Name));
    }
}
