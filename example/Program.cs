// The start: builds the scene, starts the stand-in game server, runs the frame loop and reads typed commands.
// Options: --port N (the stand-in server's port; 0, the default, picks a free one) or the environment variable
// GAME_SERVER_PORT; --no-server runs without it, so the login fails.
using System;
using StandIns;
using UnityEngine;
using Zensator.Network;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out var p) ? p : 0;
        int at = Array.IndexOf(args, "--port");
        if (at >= 0) port = int.Parse(args[at + 1]);
        GameServer server = null;
        if (Array.IndexOf(args, "--no-server") < 0)
        {
            server = GameServer.Start(port);
            JWebBase.BaseUrl = server.BaseUrl;
            Console.WriteLine($"[Server] {server.BaseUrl}");
        }
        else
        {
            var probe = GameServer.Start(0);
            probe.Stop();
            JWebBase.BaseUrl = probe.BaseUrl;
        }

        Host.RealTime = true;
        SceneBuilder.Build();
        Host.Wait(3f);
        string line;
        while ((line = Console.ReadLine()) != null && Host.Execute(line)) { }
        server?.Stop();
        Console.WriteLine(Engine.QuitRequested ? "[Quit] Application.Quit" : "[Quit]");
        return 0;
    }
}
