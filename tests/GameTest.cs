using System;
using System.IO;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the example host does, on a new profile, and drives it with the host's
// commands (touches, waits, button presses).
public abstract class GameTest : IDisposable
{
    readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"))).FullName;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Console.SetOut(log);
        Host.Reset();
        Host.SetPersistentDataPath(Path.Combine(root, "device"));
        ParseServer.DataFile = Path.Combine(root, "server.json");
        ParseServer.Clear();
        ParseServer.Reachable = true;
        StandInStore.Pays = false;
        Commands.Start();
    }

    public void Dispose()
    {
        Host.Reset();
        Console.SetOut(console);
        Directory.Delete(root, true);
    }

    // Starts the game again on the same device and server.
    protected static void Restart() { Host.Reset(); Commands.Start(); }

    protected static void Run(params string[] commands) { foreach (var c in commands) { Commands.Run(c); } }

    // What the game logged since the last call.
    protected string Log()
    {
        string text = log.ToString();
        log.GetStringBuilder().Clear();
        return text;
    }

    protected static PlayerInfo Info { get { return Singleton<PlayerSession>.Instance.Info; } }
    protected static GameObject Find(string name) { return GameObject.Find(name); }
    protected static string[] Texts(string name) { return Host.Objects.Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<Text>().text).ToArray(); }
    protected static string TextOf(string name) { return Find(name).GetComponent<Text>().text; }
    protected static GameObject Player { get { return Find("Player"); } }

    // A pan over the intro, then the frames that bring the stage menu over LevelScene.
    protected static void OpenMenu() { Run("down 540 900", "move 540 1000", "up 540 1000", "wait 0.2"); }

    // A pan in the start area that draws the first platform one brick long, straight above the player.
    protected static void StartRun() { OpenMenu(); Run("down 540 768", "move 650 768", "move 800 768"); }
}
