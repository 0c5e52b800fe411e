using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The shared scene helper: each test starts from an empty host, builds its scene the way
/// example/ builds 1level, then presses keys and runs frames.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest() => Host.Reset();

    public void Dispose() => Host.Reset();

    /// <summary>Adds a scene built by build and loads it, as the player does at start.</summary>
    protected static void Load(Action build)
    {
        Host.AddScene("Test", build);
        Host.Start();
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Frame();
    }

    protected static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds * 60f) + 1);

    /// <summary>The key is down for one frame.</summary>
    protected static void Press(Key key)
    {
        Host.Press(key);
        Host.Frame();
        Host.Release(key);
    }

    /// <summary>Clicks the Button on the active object of that name.</summary>
    protected static void Click(string name)
        => UnityEngine.Object.FindObjectsByType<Button>(FindObjectsSortMode.None).First(b => b.name == name).onClick.Invoke();

    /// <summary>What Debug printed while action ran.</summary>
    protected static string Log(Action action)
    {
        TextWriter original = Console.Out;
        var captured = new StringWriter();
        Console.SetOut(captured);
        try { action(); }
        finally { Console.SetOut(original); }
        return captured.ToString();
    }
}
