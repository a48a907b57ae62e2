using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program from the menu and drives it with typed lines, as a player does.</summary>
public abstract class Game
{
    protected Game()
    {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1f;
        Random.InitState(1);
        Host.Start();
    }

    protected static string Run(params string[] lines) => string.Concat(lines.Select(Host.Run));

    /// <summary>From the menu into the Game scene, with the fade cleared.</summary>
    protected static void EnterGame() => Run("click Start", "wait 130");

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    protected static void Place(Vector3 position)
    {
        Scenes.Applebloom.transform.position = position;
        Scenes.Applebloom.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }
}
