// Stand-in for NGUI's EventDelegate (Tasharen): a callback, or a component's method by name, that a list such as UIButton.onClick runs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    // a method of a component is kept by name, as a scene keeps it, so that a copied object calls its own copy
    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    Callback mRawDelegate;

    public EventDelegate(Callback call)
    {
        MonoBehaviour target = call.Target as MonoBehaviour;
        if ((object)target != null)
        {
            mTarget = target;
            mMethodName = call.Method.Name;
        }
        else
        {
            mRawDelegate = call;
        }
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    // Runs the callback; false when there is nothing to run (its component was destroyed).
    public bool Execute()
    {
        if (mRawDelegate != null)
        {
            mRawDelegate();
            return true;
        }
        if (mTarget == null)
            return false;
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo method = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (method != null)
            {
                ((Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method))();
                return true;
            }
        }
        Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
        return false;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        // a callback may add to or remove from the list while it runs
        for (int i = 0; i < list.Count; ++i)
        {
            EventDelegate del = list[i];
            if (del != null)
                del.Execute();
        }
    }
}
