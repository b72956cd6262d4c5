using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

// The engine's state is global: tests that run it must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the player does (its scene builders, the frame loop, the touch pad) with the server stand-in in-process.
public static class TestGame
{
    static GameServer.Server server;

    // A first start on a clean device: no saved prefs, the server stand-in listening on 127.0.0.1:11000, scene "Loading" loaded.
    public static void Boot()
    {
        // Stops any server left by an earlier test first, so the port is free for the new one.
        Stop();
        EngineLoop.Reset();
        PlayerPrefs.DeleteAll();
        RestoreStatics();
        server = new GameServer.Server(ServerClientCommon.CONSTANTS.Port);
        server.Start();
        Scenes.RegisterAll();
        SceneManager.LoadScene("Loading");
    }

    static readonly Dictionary<FieldInfo, object> statics = new Dictionary<FieldInfo, object>();

    // The game's statics as a new process has them: taken when the test assembly loads, before any test ran.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void TakeStatics()
    {
        // the tests' PlayerPrefs live in a folder of their own, not in the player's
        string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SpecialForce.Tests");
        System.IO.Directory.CreateDirectory(prefs);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", prefs);
        foreach (FieldInfo f in GameStatics())
        {
            try
            {
                // Arrays are stored as a shallow clone, so a test writing into the live array
                // leaves the snapshot as it was.
                statics[f] = Copy(f.GetValue(null));
            }
            catch (TypeInitializationException)
            {
                // a type that cannot start outside a test keeps what it has
            }
        }
    }

    static void RestoreStatics()
    {
        foreach (KeyValuePair<FieldInfo, object> s in statics)
            s.Key.SetValue(null, Copy(s.Value));
    }

    static IEnumerable<FieldInfo> GameStatics()
    {
        foreach (Type type in typeof(Manager).Assembly.GetTypes())
        {
            // The static fields of an open generic type cannot be read or set.
            if (type.ContainsGenericParameters)
                continue;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Constants and readonly fields cannot be reassigned, so they are left as they
                // are.
                if (!f.IsLiteral && !f.IsInitOnly)
                    yield return f;
            }
        }
    }

    static object Copy(object value)
    {
        Array array = value as Array;
        return array != null ? array.Clone() : value;
    }

    // Runs frames of 1/30 s until cond holds or the game time is up; sleeps 5 ms each frame so UDP answers arrive, even on a loaded machine.
    public static bool RunUntil(Func<bool> cond, float seconds)
    {
        // For example, 2.5 s gives 75 frames and 0.01 s gives 1; zero or negative seconds give
        // none, only the final check.
        int frames = (int)Math.Ceiling(seconds * 30);
        for (int i = 0; i < frames; i++)
        {
            if (cond())
                return true;
            TouchPad.NextFrame();
            EngineLoop.Frame(1f / 30);
            Thread.Sleep(5);
        }
        // The check after the loop counts a condition that the last frame made true.
        return cond();
    }

    // Taps the active object of that name, as the player's "tap NAME" does.
    public static void Tap(string name)
    {
        if (!TouchPad.Tap(name))
            throw new InvalidOperationException("no active object named " + name);
    }

    public static void Stop()
    {
        if (server != null)
        {
            server.Stop();
            // Cleared so that a second Stop does nothing.
            server = null;
        }
    }
}
