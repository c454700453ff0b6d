using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Tests share the engine's static state: each starts from an empty scene and a seeded
/// Random, and records the game's log.</summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>With this seed the dragon's first six intents are all light attacks.</summary>
    protected const int AllLightSeed = 9;

    protected readonly List<string> Log = new List<string>();

    protected SceneTest()
    {
        Engine.Unload();
        UnityEngine.Random.InitState(AllLightSeed);
        Application.logMessageReceived += Record;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Record;
    }

    void Record(string message, string stackTrace, LogType type) => Log.Add(message);

    /// <summary>The example's scene and commands, run until the battle has started.</summary>
    protected static (BattleScene scene, BattleCommands play) Battle(params string[] loadout)
    {
        var scene = BattleScene.Build(loadout);
        var play = new BattleCommands(scene);
        play.Settle();
        return (scene, play);
    }

    protected static void Frames(BattleCommands play, int count)
    {
        for (int i = 0; i < count; i++) { play.Frame(); }
    }
}
