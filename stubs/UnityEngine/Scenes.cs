// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager running the scene builders the player registers, AsyncOperation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool allowActivation = true;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        /// <summary>
        /// Stored but never read in this stub, whereas Unity uses it to order pending async
        /// operations.
        /// </summary>
        public int priority { get; set; }

        public bool allowSceneActivation
        {
            get { return allowActivation; }
            set { allowActivation = value; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<PendingLoad> pending = new List<PendingLoad>();

        // Stand-in hook: called after a builder ran, with the scene name and every GameObject it created,
        // before Awake/OnEnable run on them.
        public static Action<string, List<GameObject>> SceneBuilt;

        // Stand-in hook: the player registers the code that builds each scene's objects.
        public static void RegisterBuilder(string sceneName, Action build) { builders[sceneName] = build; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        /// <summary>
        /// The scene is built before this call returns, whereas Unity's LoadScene completes the
        /// load at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Load(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        // the load happens at the start of the next frame
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            pending.Add(new PendingLoad { name = sceneName, mode = mode, operation = op });
            return op;
        }

        internal static void ProcessPending()
        {
            foreach (PendingLoad p in pending.ToArray())
            {
                if (!p.operation.allowSceneActivation)
                {
                    p.operation.progress = 0.9f;
                    continue;
                }
                pending.Remove(p);
                Load(p.name, p.mode);
                // Progress jumps straight to 1, and every activated load finishes in one pass,
                // whereas Unity advances progress over frames and holds back later loads while one
                // waits with allowSceneActivation off.
                p.operation.progress = 1;
                p.operation.isDone = true;
            }
        }

        internal static void Clear()
        {
            builders.Clear();
            pending.Clear();
            SceneBuilt = null;
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            Action build;
            if (!builders.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
                EngineLoop.UnloadScenes();
            EngineLoop.BeginBuild();
            List<GameObject> created;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                created = EngineLoop.EndBuild();
            }
            // objects the filler adds are still part of the build
            EngineLoop.BeginBuild();
            try
            {
                if (SceneBuilt != null)
                    SceneBuilt(sceneName, created);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                created.AddRange(EngineLoop.EndBuild());
            }
            foreach (GameObject go in created)
            {
                if (!go.destroyed && go.activeInHierarchy)
                    EngineLoop.WakeObject(go);
            }
        }
    }
}
