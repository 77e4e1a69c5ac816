using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Launches the game through the host with PlayerPrefs in a fresh folder, Random seeded and the
/// game's reports going to the report server stand-in on 127.0.0.1.
/// </summary>
public abstract class Harness : IDisposable
{
    static readonly int port = FreePort();
    protected static readonly ReportServer server = new ReportServer(port);
    readonly string dir = Directory.CreateTempSubdirectory("game").FullName;
    protected Game game;

    protected Harness()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(dir, "prefs.json"));
        Environment.SetEnvironmentVariable("GAME_URL_BASE", "http://127.0.0.1:" + port + "/api05");
        Directory.SetCurrentDirectory(dir);
        lock (server.requests)
            server.requests.Clear();
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(dir, true);
    }

    protected static GameController Gc => GameController.instance;
    protected static UIController Ui => UIController.instance;
    protected static SceneGenerator Sg => SceneGenerator.instance;
    protected static PlayerBarBheaviour Bar => PlayerBarBheaviour.instance;

    /// <summary>A launch past the tutorial, at a level with a saved quest, waiting for the menu.</summary>
    protected void Launch(int level = 0, int questId = 0, int target = 5, int exp = 0, int seed = 1)
    {
        PlayerPrefs.SetInt("tutorial", 1);
        PlayerPrefs.SetInt("lvl", level);
        PlayerPrefs.SetInt("exp", exp);
        PlayerPrefs.SetInt("qid", questId);
        PlayerPrefs.SetInt("qtarget", target);
        game = new Game(seed);
        game.Run(3);
    }

    /// <summary>Launches and starts a run, past the intro.</summary>
    protected void Play(int level = 0, int questId = 0, int target = 5, int exp = 0)
    {
        Launch(level, questId, target, exp);
        game.Do("click play");
        game.Run(1.5f);
    }

    /// <summary>What a finished move does: the player stands on the hole and OnMove runs.</summary>
    protected static void StepOnto(GameHoleData hole)
    {
        Bar.transform.position = new Vector3(hole.x, hole.y - 0.5f, 0);
        Gc.OnMove();
    }

    protected static T[] All<T>() => Player.Objects.Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();

    protected static GameHoleData Hole(Func<GameHoleData, bool> match) => Sg.holesInGame.First(h => match(h));

    /// <summary>Adds zones of this list, as the camera would, until one spawns the artifact.</summary>
    protected static GameHoleData Spawned(ArtifactType type, params int[] zones)
    {
        foreach (int z in zones)
        {
            GameHoleData found = Sg.holesInGame.FirstOrDefault(h => h.artifact == type);
            if (found != null)
                return found;
            Sg.CreateZoneForGame(z, true);
        }
        return Hole(h => h.artifact == type);
    }

    protected static (string path, System.Collections.Generic.Dictionary<string, string> fields)[] Reports(string path)
    {
        lock (server.requests)
            return server.requests.Where(r => r.path.EndsWith("/" + path + "/")).ToArray();
    }
}
