using System;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

// Runs the game as the player does (its scene builders, the frame loop, the touch pad) with the server stand-in in-process.
public static class TestGame
{
    static GameServer.Server server;

    // A first start on a clean device: no saved prefs, the server stand-in listening on 127.0.0.1:11000, scene "Loading" loaded.
    public static void Boot()
    {
        Stop();
        EngineLoop.Reset();
        PlayerPrefs.DeleteAll();
        server = new GameServer.Server(11000);
        server.Start();
        Scenes.RegisterAll();
        SceneManager.LoadScene("Loading");
    }

    // Runs frames of 1/30 s until cond holds or the game time is up; sleeps a little each frame so UDP answers arrive.
    public static bool RunUntil(Func<bool> cond, float seconds)
    {
        int frames = (int)Math.Ceiling(seconds * 30);
        for (int i = 0; i < frames; i++)
        {
            if (cond())
                return true;
            EngineLoop.Frame(1f / 30);
            Thread.Sleep(1);
        }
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
            server = null;
        }
    }
}
