// Stand-in for the Unity engine (UnityEngine): Screen, Input, Application, PlayerPrefs, Resources, settings, rendering, animation, attributes, Android and Social.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Width and height start at 1280 by 720 and change only through SetResolution. In Unity
        /// they report the size of the actual window or display.
        /// </summary>
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size takes effect at once, and a size that is zero or negative is ignored
            // while fullScreen is still set. Unity applies a resolution change only when the
            // current frame finishes.
            if (width > 0 && height > 0)
            {
                Screen.width = width;
                Screen.height = height;
            }
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            width = 1280;
            height = 720;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Menu = 319
    }

    // One finger, which the player puts down, moves and lifts through SetFinger; the mouse follows it. Keys are pressed only through PressKey.
    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static Touch[] fingers = new Touch[0];
        static Vector3 mouse;

        public static Touch[] touches { get { return fingers; } }
        public static int touchCount { get { return fingers.Length; } }
        public static Vector3 mousePosition { get { return mouse; } }

        // Stand-in hook: the finger (id 0) is at that place in that phase until the next call; none lifts it from the screen.
        public static void SetFinger(Vector2 position, TouchPhase? phase)
        {
            Vector2 last = mouse;
            mouse = position;
            fingers = phase == null ? new Touch[0] : new[] { new Touch { position = position, deltaPosition = position - last, phase = phase.Value } };
        }

        // Stand-in hook: the player presses a key (e.g. Escape, the Android back key); it is down during the next frame.
        public static void PressKey(KeyCode key)
        {
            lock (pressed)
                pressed.Add(key);
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// In this stub, GetKey gives the same answer as GetKeyDown: true only during the one frame
        /// after PressKey. In Unity, GetKey stays true on every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return down.Contains(key); }

        internal static void NextFrame()
        {
            down.Clear();
            lock (pressed)
            {
                down.UnionWith(pressed);
                pressed.Clear();
            }
        }

        internal static void Clear()
        {
            lock (pressed)
                pressed.Clear();
            down.Clear();
            fingers = new Touch[0];
            mouse = Vector3.zero;
        }
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        // raised by Quit; the player ends its run loop on it
        public static event Action quitting;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            if (quitting != null)
                quitting();
        }
    }

    // Kept in a file in the user's data folder, written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static readonly object sync = new object();

        static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SpecialForce", "PlayerPrefs.txt"); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null)
                    return values;
                values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] p = line.Split('\t');
                            if (p.Length != 3)
                                continue;
                            string key = Uri.UnescapeDataString(p[1]), text = Uri.UnescapeDataString(p[2]);
                            if (p[0] == "i")
                                values[key] = int.Parse(text);
                            else if (p[0] == "f")
                                values[key] = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                            else
                                values[key] = text;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("PlayerPrefs: " + e.Message);
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            lock (sync)
            {
                Values[key] = value;
                // Each change rewrites the whole file at once. Unity writes preferences to disk on
                // quit or on an explicit Save.
                Save();
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                object v;
                return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            lock (sync)
                return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                Values.Remove(key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Values.Clear();
                Save();
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, object> pair in Values)
                {
                    string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                    string text = pair.Value is float ? ((float)pair.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : pair.Value.ToString();
                    lines.Add(kind + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(text));
                }
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllLines(FilePath, lines);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("PlayerPrefs: " + e.Message);
                }
            }
        }
    }

    // No asset bundles here: nothing to load.
    public static class Resources
    {
        /// <summary>
        /// This always returns null. Unity returns the asset at that path under a Resources folder,
        /// or null when there is none.
        /// </summary>
        public static Object Load(string path) { return null; }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The returned operation is already done. In Unity, unloading runs over later frames.
            AsyncOperation op = new AsyncOperation();
            op.progress = 1;
            op.isDone = true;
            return op;
        }
    }

    public static class QualitySettings
    {
        static int level;

        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The format and mipmap arguments are ignored. Every texture holds only Color32 pixels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public void SetPixels32(Color32[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        /// <summary>
        /// Apply does nothing here. In Unity it uploads pixel changes to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Material : Object
    {
        [NonSerialized]
        Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material() { }
        public Material(Material source) { properties = new Dictionary<string, object>(source.properties); name = source.name; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public Texture GetTexture(string name) { object v; return properties.TryGetValue(name, out v) ? v as Texture : null; }
        public Color GetColor(string name) { object v; return properties.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white; }
        public float GetFloat(string name) { object v; return properties.TryGetValue(name, out v) && v is float ? (float)v : 0; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];

        public Material material
        {
            get
            {
                if (materials.Length == 0)
                    materials = new[] { new Material() };
                return materials[0];
            }
            set
            {
                if (materials.Length == 0)
                    materials = new Material[1];
                materials[0] = value;
            }
        }

        /// <summary>
        /// Here sharedMaterial is the same object as material. In Unity, reading material gives
        /// this renderer its own copy, while sharedMaterial is the one shared with other renderers.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text ?? "")) { }
        public TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }

        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return (byte[])data.Clone(); } }
        public override string ToString() { return text; }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized]
        bool playing;

        public Color startColor { get; set; } = Color.white;
        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public class Motion : Object
    {
    }

    public class AnimationClip : Motion
    {
        public float length;
    }

    public class Animation : Behaviour
    {
        [NonSerialized]
        bool playing;

        public AnimationClip clip;
        public bool isPlaying { get { return playing; } }

        public bool Play() { playing = clip != null; return playing; }
        public void Stop() { playing = false; }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
    }

    // Keeps its parameters and the state each layer was told to play; no state machine.
    public class Animator : Behaviour
    {
        [NonSerialized]
        Dictionary<int, object> parameters = new Dictionary<int, object>();
        [NonSerialized]
        Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        [NonSerialized]
        Dictionary<int, int> states = new Dictionary<int, int>();

        public float speed = 1;

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char ch in name)
                    h = (h ^ ch) * 16777619;
                return (int)h;
            }
        }

        public int layerCount
        {
            get
            {
                int n = 1;
                foreach (int layer in layerWeights.Keys)
                    n = Math.Max(n, layer + 1);
                return n;
            }
        }

        T Get<T>(int id) { object v; return parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T); }

        public void SetBool(int id, bool value) { parameters[id] = value; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public float GetFloat(int id) { return Get<float>(id); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public int GetInteger(int id) { return Get<int>(id); }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        /// <summary>
        /// A trigger stays true until ResetTrigger is called. In Unity, a transition that uses the
        /// trigger also resets it.
        /// </summary>
        public void SetTrigger(int id) { parameters[id] = true; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { parameters[id] = false; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
        /// <summary>
        /// A layer whose weight was never set gives 0, including base layer 0. In Unity the base
        /// layer's weight is always 1.
        /// </summary>
        public float GetLayerWeight(int layerIndex) { float w; return layerWeights.TryGetValue(layerIndex, out w) ? w : 0; }
        public void Play(string stateName) { Play(stateName, 0); }
        public void Play(string stateName, int layer) { states[layer] = StringToHash(stateName); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int hash;
            states.TryGetValue(layerIndex, out hash);
            return new AnimatorStateInfo { shortNameHash = hash, fullPathHash = hash };
        }
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    // Immediate-mode GUI draws nothing here.
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    // No Java here: a call is printed ("[android] method: args"), a static field is an object that prints its calls.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { Console.WriteLine("[android] " + methodName + ": " + string.Join(", ", args)); }
        /// <summary>
        /// This returns default(ReturnType) and prints nothing, and CallStatic below does nothing.
        /// Unity calls the Java method and returns its result.
        /// </summary>
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public void CallStatic(string methodName, params object[] args) { }
        /// <summary>
        /// This never reads a Java field. It gives a new object named after the field when
        /// FieldType accepts an AndroidJavaObject, otherwise default(FieldType).
        /// </summary>
        public FieldType GetStatic<FieldType>(string fieldName) { return new AndroidJavaObject(fieldName) is FieldType f ? f : default(FieldType); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Social
    {
        // No sign-in service on this machine: the default local user never authenticates.
        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
        }

        class LocalPlatform : ISocialPlatform
        {
            readonly LocalUser user = new LocalUser();

            public ILocalUser localUser { get { return user; } }
        }

        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active ?? (active = new LocalPlatform()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(System.Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}

namespace UnityEngine.UI
{
    // Unity UI is not used by the game; the namespace exists for its using directives.
    public abstract class Graphic : MonoBehaviour
    {
    }
}
