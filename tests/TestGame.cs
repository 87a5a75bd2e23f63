using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zensator.DinoCoding;

// The engine's scene and the game's state are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, on a fresh scene with the game's static state cleared.
/// </summary>
public static class TestGame
{
    // No server listens here: the default for tests that don't sign in.
    public const string NoServer = "http://127.0.0.1:9/";

    /// <summary>
    /// A fresh game process: no scene, signed out, stage and level 1.
    /// </summary>
    public static void Reset(string serverUrl = NoServer)
    {
        Engine.Reset();
        NetworkManager.ServerUrl = serverUrl;
        NetworkManager.isLogin = false;
        NetworkManager.uuid = "";
        DcNetDataCenter.NetGameState = new DcNetData_GameState();
        DcNetDataCenter.GameState = eGameState.Prepare;
    }

    public static GameHost Start(string serverUrl = NoServer)
    {
        Reset(serverUrl);
        GameHost host = new GameHost(GameScene.Build());
        host.Frame();
        return host;
    }

    /// <summary>
    /// From the lobby: picks the stage, then the level, as the popups' buttons do.
    /// </summary>
    public static GameHost OpenLevel(int stage, int level, string serverUrl = NoServer)
    {
        GameHost host = Start(serverUrl);
        host.Run($"click OnClickStage_Select {stage}");
        host.Run($"click OnClickLevel_Select {level}");
        host.Run("click OnClick_SkipStory");
        return host;
    }

    /// <summary>
    /// Runs action with the console captured and returns what it printed.
    /// </summary>
    public static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
