using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part: registers the two scenes, loads Menu, reads one input line at a time, runs
/// frames of 1/60 s and prints what the screen shows after each line.
/// </summary>
public static class Host
{
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Console.Write(Start());
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Console.Write(Run(line));
        }
    }

    /// <summary>Registers the scenes and loads Menu; returns the first block.</summary>
    public static string Start()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        Frames(1);
        return Block();
    }

    static void Frames(int count, params KeyCode[] keys)
    {
        for (int i = 0; i < count && !Engine.QuitRequested; i++)
        {
            Input.Hold(keys);
            Engine.Frame();
        }
    }

    /// <summary>Runs one line: "KEY [KEY...] N" holds the keys for N frames then lets go for one, "wait N", "click NAME".</summary>
    public static string Run(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        bool counted = int.TryParse(words[^1], out var count);
        if (!counted) count = 1;
        if (words[0] == "wait") Frames(count);
        else if (words[0] == "click")
        {
            if (!Scenes.Buttons.TryGetValue(words[^1], out var button) || !button.gameObject.activeInHierarchy)
                return $"no button {words[^1]} on screen\n";
            button.onClick.Invoke();
            Frames(1);
        }
        else
        {
            var keys = new List<KeyCode>();
            foreach (var word in counted ? words[..^1] : words)
            {
                if (!Enum.TryParse(word, true, out KeyCode key)) return $"unknown key or command {word}\n";
                keys.Add(key);
            }
            Frames(count, keys.ToArray());
            Frames(1);
        }
        return Block();
    }

    static object Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    static string Name(object o) => o is UnityEngine.Object u && u != null ? u.name : "-";

    static string Face(Vector4 offset)
    {
        string[] names = { "Normal", "Blink", "Dizzy" };
        int column = (int)Math.Round(offset.x / 0.303f);
        return offset.y < -0.1f ? (column == 0 ? "UpEyes" : "Active") : names[Math.Clamp(column, 0, 2)];
    }

    /// <summary>What the screen shows, with the sounds and particles begun since the last block.</summary>
    public static string Block()
    {
        var s = new StringBuilder();
        if (Engine.QuitRequested) return "the program has quit\n";
        s.AppendLine($"[{Engine.SceneName}] time {Time.time:0.00}s{(Time.timeScale == 0 ? " (stopped)" : "")}, fade {(Scenes.Fade.enabled ? Scenes.Fade.fillAmount : 0):0.00}");
        if (Engine.SceneName == "Menu") s.AppendLine("buttons: Start Exit Rus En");
        else
        {
            string face = Scenes.Faces.First(f => f.activeSelf).name;
            s.AppendLine(Scenes.Bubble.activeSelf ? $"Pinkie ({face}): {Scenes.PinkieText.text}" : $"Pinkie ({face}): bubble closed");
            if (Scenes.PauseMenu.activeSelf) s.AppendLine($"pause menu: [{Scenes.PauseLabel.text}] (click Menu)");
            if (Scenes.Cutscene.isPlaying) s.AppendLine($"cutscene {Scenes.Cutscene.time:0.0}/{Scenes.Cutscene.duration:0}s");
            var ab = Scenes.Applebloom;
            var body = ab.GetComponent<Rigidbody>();
            string state = body.isKinematic ? (ab.transform.parent != null ? "carried by " + ab.transform.parent.name : "down")
                : Physics.Raycast(ab.transform.position + Vector3.down, Vector3.down, out _, 0.6f) ? "standing" : "in the air";
            string[] ingredients = { "egg", "flour", "sugar", "butter", "dough" };
            var held = new List<string>();
            if (Scenes.ItemPoint.transform.childCount > 0)
            {
                var item = Scenes.ItemPoint.transform.GetChild(0).name;
                var inside = Enumerable.Range(0, 5).Where(i => Scenes.Views[i].activeSelf).Select(i => ingredients[i]);
                held.Add(item == "Bowl" ? $"bowl [{string.Join(", ", inside)}]" : Scenes.Views[5].activeSelf ? "raw pan" : Scenes.Views[6].activeSelf ? "baked pan" : item);
            }
            if (Scenes.Plate.activeSelf) held.Add($"plate of {Scenes.Plate.GetComponentsInChildren<Transform>().Length - 1} cupcakes");
            s.AppendLine($"Applebloom at {ab.transform.position} facing {Math.Round(ab.transform.rotation.eulerAngles.y) % 360}°, {state}, face {Face(Scenes.FaceMaterial.GetVector("_Offset"))}, holds {(held.Count > 0 ? string.Join(" and ", held) : "nothing")}");
            s.AppendLine($"mixer: {Station(Scenes.Mixer, "BowlPoint")}; oven: {Station(Scenes.Oven, "PanPoint")}; bowl at {Scenes.Bowl.transform.position}, pan at {Scenes.Pan.transform.position}");
            foreach (var head in Scenes.Heads)
            {
                if (head == null) { s.AppendLine("hydra head: gone"); continue; }
                int hunger = (int)Field(head, "hunger");
                s.AppendLine($"{head.name} at {head.transform.position}: mouth {(head.isOpenMouth() ? "open" : "closed")}, target {Name(Field(head, "Target"))}, holds {Name(Field(head, "GrabedItem"))}, " +
                    (hunger == 0 ? "satisfied" : $"{hunger} cupcakes to go"));
            }
        }
        if (Engine.Begun.Count > 0) s.AppendLine("begun: " + string.Join(", ", Engine.Begun.GroupBy(b => b).Select(g => g.Count() > 1 ? $"{g.Key} x{g.Count()}" : g.Key)));
        Engine.Begun.Clear();
        return s.ToString();
    }

    static string Station(GameObject station, string point)
    {
        var at = station.transform.Find(point);
        string work = station.GetComponent<Animator>().GetBool("Work") ? "working" : "idle";
        return at.childCount == 0 ? $"{work}, empty" : $"{work}, holds {at.GetChild(0).name}";
    }
}
