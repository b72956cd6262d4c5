// Stand-in for NGUI's RealTime (Tasharen): time that runs on while the game is paused (the engine's unscaled clock).
using UnityEngine;

public static class RealTime
{
    public static float time
    {
        get { return Time.unscaledTime; }
    }

    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}
