// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour (Invoke, coroutines), yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject { get { return gameObjectValue; } }
        public Transform transform { get { return gameObjectValue.transform; } }
        public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }

        internal override string NameOf() { return gameObjectValue != null ? gameObjectValue.name : base.NameOf(); }
        internal override void SetName(string value) { if (gameObjectValue != null) gameObjectValue.name = value; else base.SetName(value); }

        public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectValue.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObjectValue.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObjectValue.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { gameObjectValue.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObjectValue.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectValue.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { gameObjectValue.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object value) { gameObjectValue.BroadcastMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        internal bool awoken;
        internal bool started;
        internal bool onEnableCalled;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                if (gameObjectValue == null || !gameObjectValue.activeInHierarchy)
                    return;
                if (value)
                    EngineLoop.Wake(this);
                else
                    EngineLoop.Disable(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledValue && !destroyed && gameObjectValue.activeInHierarchy; } }

        // per-frame work of the engine's own components (navigation, audio), after Update
        internal virtual void EngineUpdate() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { EngineLoop.invokes.RemoveAll(i => i.target == this); }

        public void CancelInvoke(string methodName) { EngineLoop.invokes.RemoveAll(i => i.target == this && i.method == methodName); }

        public bool IsInvoking(string methodName) { return EngineLoop.invokes.Exists(i => i.target == this && i.method == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result;
            if (!EngineLoop.Call(this, methodName, value, out result))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return result is IEnumerator ? EngineLoop.StartCoroutine(this, (IEnumerator)result, methodName) : null;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineLoop.coroutines)
            {
                if (c.owner == this && c.methodName == methodName)
                    c.done = true;
            }
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in EngineLoop.coroutines)
            {
                if (c.owner == this && c.stack.Count > 0 && c.stack.ToArray()[c.stack.Count - 1] == routine)
                    c.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineLoop.coroutines)
            {
                if (c.owner == this)
                    c.done = true;
            }
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool done;
        internal float resumeTime;
        internal object waitFor;
        internal int lastFrame;
    }
}
