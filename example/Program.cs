/*
 * The start: does the Unity player's part. It adds the scenes MainMenu and 1level, starts and
 * runs the first frame, then runs frames as it reads typed commands from standard input:
 *   press KEY     the key is down for one frame     hold KEY / release KEY
 *   wait N        runs N frames                     click NAME   clicks that Button
 *   set NAME V    sets that Slider, as a drag would
 *   state         prints the game's state           quit
 * What the game's Debug prints is the output. It ends at Application.Quit, quit or end of input.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Scenes.AddAll();
        Host.Start();
        Host.Frame();

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string arg = words.Length > 1 ? words[1].Trim() : "";

            switch (words[0].ToLowerInvariant())
            {
                case "press":
                    Host.Press(ParseKey(arg));
                    Host.Frame();
                    Host.Release(ParseKey(arg));
                    break;
                case "hold":
                    Host.Press(ParseKey(arg));
                    break;
                case "release":
                    Host.Release(ParseKey(arg));
                    break;
                case "wait":
                    for (int i = int.Parse(arg); i > 0 && !Host.QuitRequested; i--) Host.Frame();
                    break;
                case "click":
                    Click(arg);
                    break;
                case "set":
                    SetSlider(arg);
                    break;
                case "state":
                    PrintState();
                    break;
                case "quit":
                    return;
                default:
                    Console.WriteLine($"Unknown command '{words[0]}'.");
                    break;
            }
        }
    }

    private static Key ParseKey(string name) => Enum.Parse<Key>(name, true);

    private static void Click(string name)
    {
        Button button = UnityEngine.Object.FindObjectsByType<Button>(FindObjectsSortMode.None).FirstOrDefault(b => b.name == name);
        if (button != null) button.onClick.Invoke();
        else Console.WriteLine($"No active button '{name}'.");
    }

    private static void SetSlider(string arg)
    {
        int split = arg.LastIndexOf(' ');
        string name = arg.Substring(0, Math.Max(split, 0)).Trim();
        Slider slider = UnityEngine.Object.FindObjectsByType<Slider>(FindObjectsInactive.Include, FindObjectsSortMode.None).FirstOrDefault(s => s.name == name);
        if (slider != null) slider.value = float.Parse(arg.Substring(split + 1), CultureInfo.InvariantCulture);
        else Console.WriteLine($"No slider '{name}'.");
    }

    private static void PrintState()
    {
        Console.WriteLine($"scene: {SceneManager.GetActiveScene().name}");
        GameObject player = GameObject.FindWithTag("Player");
        if (player != null)
        {
            Console.WriteLine($"player: {player.transform.position}");
            Console.WriteLine($"health: {player.GetComponent<PlayerHealth>().CurrentHealth}");
            Console.WriteLine($"flowers: {player.GetComponent<FlowerInventory>().CurrentFlowers}");
        }
        if (TimeManager.Instance != null)
            Console.WriteLine($"time: {TimeManager.Instance.CurrentState}");
        var panels = UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None)
            .Where(t => t.name.EndsWith("Panel")).Select(t => t.name);
        Console.WriteLine($"panels: {string.Join(", ", panels)}");
        Console.WriteLine($"time scale: {Time.timeScale}");
    }
}
