using System;
using System.IO;
using System.Reflection;
using StandIns;
using UnityEngine;
using Xunit;
using Zensator.DinoBlock;
using Zensator.Network;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh game for each test: the engine reset, the scene built by the example's builder, stars kept in a file of
/// the test's own, the login pointed at a stand-in server on this machine (or at a closed port), console captured.
/// </summary>
public sealed class TestGame : IDisposable
{
    public readonly StringWriter Log = new StringWriter();
    public readonly GameServer Server;
    readonly TextWriter _console = Console.Out;

    public TestGame(bool server = true, bool build = true, string prefs = null)
    {
        Engine.Reset();
        Console.SetOut(Log);
        typeof(DataInfoManager).GetField("_is_load", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(DbRoot).GetProperty("IsLoad").SetValue(null, false);
        DataInfoManager.Instance = null;
        Zensator.JScene.Current = null;
        NetworkManager.isLogin = false;
        DbNetDataCenter.IsManagerMode = false;
        PlayerPrefs.FilePath = prefs ?? Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.json");
        UnityEngine.Random.InitState(7);
        Server = GameServer.Start(0);
        JWebBase.BaseUrl = Server.BaseUrl;
        if (!server) Server.Stop();
        if (build)
        {
            SceneBuilder.Build();
            Host.Wait(3f);
        }
    }

    /// <summary>Runs typed commands as the example reads them.</summary>
    public void Run(params string[] commands)
    {
        foreach (var c in commands) Host.Execute(c);
    }

    /// <summary>Runs frames until the condition holds or ten real seconds pass (for network answers).</summary>
    public void Until(Func<bool> condition)
    {
        var end = DateTime.UtcNow.AddSeconds(10);
        while (!condition() && DateTime.UtcNow < end)
        {
            Host.Frames(1);
            System.Threading.Thread.Sleep(5);
        }
    }

    public static T Find<T>(string name) where T : Component
    {
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.name == name && t.GetComponent<T>() != null) return t.GetComponent<T>();
        return null;
    }

    public string Text(string name) => Find<UnityEngine.UI.Text>(name)?.text;

    public void Dispose()
    {
        Console.SetOut(_console);
        Server.Stop();
        File.Delete(PlayerPrefs.FilePath);
    }
}
