using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh engine and data folder for one test, started as example/ starts, with the console kept.
public class Game : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public Game(params string[] lines)
    {
        Console.SetOut(output);
        UnityEngine.Random.InitState(1);
        Host.Start(Folder);
        Run(lines);
    }

    public string Output => output.ToString();
    public static GameManager Manager => GameManager.control;
    public static PlayerData Data => GameManager.control.playerData;
    public static Player2D Player => Object.FindObjectOfType<Player2D>();
    public static GameGuiManager Gui => GameManager.gui;
    public static T Find<T>(string name = null) where T : Component =>
        Object.FindObjectsOfType<T>().FirstOrDefault(c => name == null || c.name == name);

    public void Run(params string[] lines)
    {
        foreach (string line in lines) Host.Run(line);
    }

    // False when the lines do not finish within ten seconds, as when the game hangs in a loop.
    public bool Finishes(params string[] lines) => System.Threading.Tasks.Task.Run(() => Run(lines)).Wait(10000);

    public static void Teleport(float x, float y = 0)
    {
        Player.transform.position = new Vector3(x, y, 0);
        Host.Frames(3);
    }

    // Walks the player right (or left) until it stands at x.
    public void WalkTo(float x)
    {
        Input.SetAxis("Horizontal", Math.Sign(x - Player.transform.position.x));
        for (int i = 0; i < 2000 && Math.Abs(Player.transform.position.x - x) > 0.15f; i++) Host.Frame();
        Input.SetAxis("Horizontal", 0);
        Host.Frames(2);
    }

    // An exception the engine caught and logged in the game's code fails the test too.
    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(Folder, true);
        Assert.DoesNotContain("Exception: ", Output);
    }
}
