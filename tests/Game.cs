using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program at the menu and plays it with typed lines, as a player does.</summary>
public abstract class Game
{
    protected Game()
    {
        Host.Start();
    }

    protected static string Run(params string[] lines) => string.Concat(lines.Select(Host.Run));

    /// <summary>The script exceptions that the engine logs while it plays.</summary>
    protected static string Errors(System.Action play)
    {
        var log = new System.IO.StringWriter();
        var stderr = System.Console.Error;
        System.Console.SetError(log);
        try { play(); }
        finally { System.Console.SetError(stderr); }
        return log.ToString();
    }

    /// <summary>From the menu into the Game scene, with the fade cleared.</summary>
    protected static void EnterGame() => Run("click Start", "wait 130");

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    protected static GameObject AB => Scenes.Applebloom;
    protected static int Sentence => Field<int>(Object.FindFirstObjectByType<PinkieSpeech>(), "sentenceID");
    protected static Vector3 At => AB.transform.position;
    protected static string Holds => Run("wait 1").Split('\n').First(l => l.StartsWith("Applebloom"));
    protected static Vector4 Face => Scenes.FaceMaterial.GetVector("_Offset");

    protected static void Place(float x, float z, float y = 1.2f)
    {
        AB.transform.position = new Vector3(x, y, z);
        AB.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    /// <summary>Stands beside a station and presses E.</summary>
    protected static string Use(float x, float z)
    {
        Place(x, z);
        return Run("wait 5", "E 3");
    }

    /// <summary>Bowl, the four ingredients, mixer, pan and oven: she ends holding the baked pan.</summary>
    protected static void Bake()
    {
        Use(4, -8);
        Use(9, -8);
        Use(14, -8);
        Use(12, -5);
        Use(12, 0);
        Use(12, 5);
        Run("wait 300");
        Use(12, 5);
        Use(9, 8);
        Use(4, 8);
        Run("wait 300");
        Use(4, 8);
    }

    /// <summary>Cooks, serves at the table and waits out the cutscene; she stands at (0, 0) facing the table.</summary>
    protected static void StartHydra()
    {
        EnterGame();
        Bake();
        Use(0, 8);
        Place(0, 0);
        Run("W 2", "wait 480");
    }
}
