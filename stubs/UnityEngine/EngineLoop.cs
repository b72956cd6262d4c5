// Stand-in for the Unity engine (UnityEngine): the player loop (messages, Start/Update/LateUpdate, Invoke, coroutines, Destroy), Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        class PendingDestroy
        {
            public Object target;
            public float time;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static List<GameObject> buildList;

        internal static bool building { get { return buildList != null; } }

        // Runs one frame: time, scene loads, Start, Update, Invoke, coroutines, LateUpdate, end-of-frame Destroy.
        public static void Frame(float deltaTime)
        {
            // No FixedUpdate pass runs in this loop, and fixedDeltaTime is only stored; Unity
            // steps FixedUpdate and physics in fixedDeltaTime slices before Update.
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledClock += deltaTime;
            // The scaled delta has no upper limit here, while Unity caps deltaTime at
            // Time.maximumDeltaTime; a 2-second frame at timeScale 1 advances Time.time by the
            // full 2 seconds.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.smoothDeltaTime = Time.frameCount == 1 ? Time.deltaTime : Time.smoothDeltaTime * 0.8f + Time.deltaTime * 0.2f;
            Time.clock += Time.deltaTime;

            Input.NextFrame();
            SceneManager.ProcessPending();

            List<Behaviour> all = Behaviours();
            foreach (Behaviour b in all)
            {
                if (b is MonoBehaviour && b.awoken && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Message(b, "Start");
                }
            }
            foreach (Behaviour b in all)
            {
                if (b.started && b.isActiveAndEnabled)
                    Message(b, "Update");
            }
            foreach (Behaviour b in all)
            {
                if (!(b is MonoBehaviour) && b.isActiveAndEnabled)
                    b.EngineUpdate();
            }
            RunInvokes();
            RunCoroutines();
            foreach (Behaviour b in Behaviours())
            {
                if (b.started && b.isActiveAndEnabled)
                    Message(b, "LateUpdate");
            }
            RunDestroys();
        }

        // Destroys everything and clears the engine's state.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                DestroyTree(go, false);
            objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            buildList = null;
            SceneManager.Clear();
            Time.clock = Time.unscaledClock = 0;
            Time.deltaTime = Time.unscaledDeltaTime = Time.smoothDeltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Input.Clear();
            Screen.Reset();
        }

        static List<Behaviour> Behaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components)
                {
                    if (c is Behaviour)
                        list.Add((Behaviour)c);
                }
            }
            return list;
        }

        internal static object Create(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        internal static void Register(List<GameObject> created)
        {
            objects.AddRange(created);
            if (buildList != null)
                buildList.AddRange(created);
        }

        internal static void BeginBuild() { buildList = new List<GameObject>(); }

        internal static List<GameObject> EndBuild()
        {
            List<GameObject> list = buildList;
            buildList = null;
            return list;
        }

        // ---- activation ----

        internal static void Activate(GameObject go)
        {
            if (building)
                return;
            WakeObject(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                    Activate(child.gameObject);
            }
        }

        internal static void WakeObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                Wake(c);
            }
        }

        // Awake once, then OnEnable if the behaviour is enabled (the object is active in the hierarchy).
        internal static void Wake(Component c)
        {
            Behaviour b = c as Behaviour;
            if (building || (object)b == null || b.destroyed)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                Message(b, "Awake");
            }
            if (b.enabledValue && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.onEnableCalled = true;
                Message(b, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.onEnableCalled)
                return;
            b.onEnableCalled = false;
            Message(b, "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour)
                    Disable((Behaviour)c);
            }
            foreach (Coroutine co in coroutines)
            {
                if ((object)co.owner != null && co.owner.gameObjectValue == go)
                    co.done = true;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
            }
        }

        // ---- messages by name ----

        static MethodInfo[] Methods(Type type, string name)
        {
            (Type, string) key = (type, name);
            MethodInfo[] found;
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out found))
                    return found;
            }
            // the most-derived class that declares the name wins; private ones count
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(object) && list.Count == 0; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        list.Add(m);
                }
            }
            found = list.ToArray();
            lock (methodCache)
                methodCache[key] = found;
            return found;
        }

        // Calls the method by name with no argument or the given one; false when there is none. Exceptions are logged.
        internal static bool Call(Component target, string name, object value, out object result)
        {
            result = null;
            MethodInfo chosen = null;
            foreach (MethodInfo m in Methods(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (value == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
                {
                    chosen = m;
                    break;
                }
                if (chosen == null && (ps.Length == 0 || !ps[0].ParameterType.IsValueType))
                    chosen = m;
            }
            if (chosen == null)
                return false;
            try
            {
                result = chosen.Invoke(target, chosen.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static void Message(Behaviour b, string name)
        {
            if (b.destroyed || Methods(b.GetType(), name).Length == 0)
                return;
            object result;
            Call(b, name, null, out result);
            // Any message whose method returns an IEnumerator becomes a coroutine here, Update and
            // Awake included; Unity allows this only for some messages, such as Start, and rejects
            // it for Update.
            if (result is IEnumerator && b is MonoBehaviour)
                StartCoroutine((MonoBehaviour)b, (IEnumerator)result, name);
        }

        internal static bool Send(Component c, string name, object value)
        {
            object result;
            return Call(c, name, value, out result);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + delay, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry inv in invokes.ToArray())
            {
                if (inv.target == null)
                {
                    invokes.Remove(inv);
                    continue;
                }
                if (inv.time > Time.time || !invokes.Contains(inv))
                    continue;
                if (inv.repeat > 0)
                {
                    inv.time += inv.repeat;
                    if (inv.time <= Time.time)
                        inv.time = Time.time + inv.repeat;
                }
                else
                {
                    invokes.Remove(inv);
                }
                object result;
                if (!Call(inv.target, inv.method, null, out result))
                    Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, methodName = name, lastFrame = Time.frameCount };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.waitFor = null;
            c.resumeTime = 0;
            while (true)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                    return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    c.stack.Push((IEnumerator)y);
                    continue;
                }
                // Any other yielded value only waits for the next frame's coroutine pass, which
                // runs before LateUpdate; Unity resumes WaitForEndOfFrame at the end of the same
                // frame, after rendering.
                if (y is WaitForSeconds)
                    c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
                else if (y is Coroutine || y is AsyncOperation)
                    c.waitFor = y;
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                    continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (c.lastFrame == Time.frameCount || Time.time < c.resumeTime)
                    continue;
                if (c.waitFor is Coroutine && !((Coroutine)c.waitFor).done)
                    continue;
                if (c.waitFor is AsyncOperation && !((AsyncOperation)c.waitFor).isDone)
                    continue;
                c.lastFrame = Time.frameCount;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object target, float delay)
        {
            pendingDestroys.Add(new PendingDestroy { target = target, time = Time.time + delay });
        }

        // what OnDestroy destroys goes in the same frame
        static void RunDestroys()
        {
            for (int round = 0; round < 10; round++)
            {
                List<PendingDestroy> due = pendingDestroys.FindAll(p => p.time <= Time.time);
                if (due.Count == 0)
                    return;
                foreach (PendingDestroy p in due)
                {
                    pendingDestroys.Remove(p);
                    if (p.target != null)
                        DestroyNow(p.target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target is GameObject)
            {
                GameObject go = (GameObject)target;
                Transform parent = go.transform.parent;
                DestroyTree(go, true);
                if (parent != null)
                    parent.children.Remove(go.transform);
                objects.RemoveAll(o => o.destroyed);
            }
            else if (target is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (target is Component)
            {
                Component c = (Component)target;
                DestroyComponent(c, true);
                c.gameObject.components.Remove(c);
            }
            else
            {
                target.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go, bool messages)
        {
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject, messages);
            foreach (Component c in go.components.ToArray())
                DestroyComponent(c, messages);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c, bool messages)
        {
            Behaviour b = c as Behaviour;
            if (messages && (object)b != null && !b.destroyed)
            {
                Disable(b);
                if (b.awoken)
                    Message(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        // Single scene load: every root object not marked DontDestroyOnLoad goes.
        internal static void UnloadScenes()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad)
                    DestroyTree(go, true);
            }
            objects.RemoveAll(o => o.destroyed);
            pendingDestroys.RemoveAll(p => p.target == null);
        }
    }

    public static class Time
    {
        // the clocks add up in double so that long runs keep their precision
        internal static double clock;
        internal static double unscaledClock;

        public static float time { get { return (float)clock; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get { return (float)unscaledClock; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        // The engine's unscaled clock (the sum of the frames' real deltas).
        public static float realtimeSinceStartup { get { return unscaledTime; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// The context argument is ignored; Unity uses it to link the log entry to that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(String.Format(format, args)); }
        public static void LogWarning(object message) { Console.WriteLine("[W] " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("[E] " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { LogError(exception); }
        /// <summary>
        /// The body is empty, so nothing is drawn, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
