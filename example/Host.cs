using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using PlatformerCharacter;
using PlatformerEnemySystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part: loads the level, steps frames, and turns each input line into what the Input
/// System (PlayerInput's messages), a UI click or a device plug would deliver.
/// </summary>
public static class Host
{
    public const string Usage = "input: move x y | look x y | jump | sprint v | roll | attack1 | attack2 | interact | parachute v | start | select | "
        + "rightstick | leftstick | screenshot | wait N | click Component.Method [value] | gamepad on|off";

    static readonly Dictionary<string, string> buttons = new Dictionary<string, string>
    {
        ["jump"] = "OnJump", ["roll"] = "OnRoll", ["attack1"] = "OnAttack1", ["attack2"] = "OnAttack2", ["interact"] = "OnInteract",
        ["start"] = "OnStart", ["select"] = "OnSelect", ["rightstick"] = "OnRightStickPress", ["leftstick"] = "OnLeftStickPress",
        ["screenshot"] = "OnTakeScreenshot"
    };

    /// <summary>Plugs the desktop's keyboard and mouse, loads the level and runs its first frame.</summary>
    public static void Start()
    {
        // The menus save screenshots in the user's Pictures folder, which a desktop has.
        Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Pictures"));
        InputSystem.AddDevice<Keyboard>();
        InputSystem.AddDevice<Mouse>();
        SceneManager.sceneBuilder = Level.Build;
        SceneManager.LoadScene(0);
        EngineLoop.Step();
    }

    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        try
        {
            Run(words);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException
            || e is TargetParameterCountException || e is InvalidCastException)
        {
            Console.WriteLine(Usage);
        }
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                EngineLoop.Step(int.Parse(words[1]));
                Release();
                Console.WriteLine(Status());
                if (Radio() is string radio)
                    Console.WriteLine(radio);
                break;
            case "move":
            case "look":
                var value = new Vector2(Number(words[1]), Number(words[2]));
                Send(words[0] == "move" ? "OnMove" : "OnLook", value);
                if (words[0] == "look")
                {
                    Input.SetAxis("Mouse X", value.x);
                    Input.SetAxis("Mouse Y", value.y);
                }
                break;
            case "sprint":
            case "parachute":
                Send(words[0] == "sprint" ? "OnSprint" : "OnParachute", Number(words[1]));
                break;
            case "click":
                Click(words[1], words.Length > 2 ? words[2] : null);
                break;
            case "gamepad" when words[1] == "on":
                InputSystem.AddDevice<Gamepad>();
                break;
            case "gamepad" when words[1] == "off":
                InputSystem.RemoveDevice(Gamepad.current);
                break;
            case var button when buttons.ContainsKey(button):
                // Select is also held down on the devices until the next wait is over.
                if (button == "select")
                    Hold(true);
                Send(buttons[button], 1f);
                break;
            default:
                Console.WriteLine(Usage);
                break;
        }
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void Send(string message, object value) =>
        GameObject.FindGameObjectWithTag("Player")?.SendMessage(message, new InputValue(value));

    static void Hold(bool pressed)
    {
        if (Gamepad.current != null)
            Gamepad.current.selectButton.isPressed = pressed;
        if (Keyboard.current != null)
            Keyboard.current.tabKey.isPressed = pressed;
    }

    static void Release() => Hold(false);

    /// <summary>Calls a public method of the first active component of that type, as a button, slider or toggle does.</summary>
    static void Click(string target, string argument)
    {
        var parts = target.Split('.');
        var type = typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == parts[0]);
        var component = type == null ? null : Object.FindObjectOfType(type);
        var method = type?.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == parts[1]);
        if (component == null || method == null)
        {
            Console.WriteLine($"click: no active {target}");
            return;
        }
        var parameters = method.GetParameters();
        // An event trigger (a selection move) passes the EventSystem's event data.
        var arguments = parameters.Length == 0 ? null
            : parameters[0].ParameterType == typeof(BaseEventData) ? new object[] { new BaseEventData(EventSystem.current) }
            : new[] { Convert.ChangeType(argument ?? "0", parameters[0].ParameterType, CultureInfo.InvariantCulture) };
        method.Invoke(component, arguments);
    }

    /// <summary>The sniper's line on screen and his laser, what a player would see of them; null when neither shows.</summary>
    static string Radio()
    {
        var dialog = Object.FindObjectOfType<SniperDialog>();
        var line = dialog ? dialog.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>(true) : null;
        var laser = Object.FindObjectOfType<SniperLaser>();
        var shown = new List<string>();
        if (line && line.gameObject.activeInHierarchy)
            shown.Add($"sniper: \"{line.text}\"");
        if (laser && laser.lr.enabled)
            shown.Add("laser on");
        return shown.Count == 0 ? null : string.Join(", ", shown);
    }

    /// <summary>One line: time, the player's position, health, gold and state, and the active objective.</summary>
    public static string Status()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        if (!player)
            return $"[{Time.time:F2}s] no player";
        var character = player.GetComponent<Character>();
        var objective = Object.FindObjectOfType<ObjectiveDisplayManager>()?.objectiveItems
            .FirstOrDefault(i => i && i.State == ObjectiveItemState.Active)?.label.text ?? "-";
        var enemy = Object.FindObjectOfType<EnemyBehaviour>();
        return $"[{Time.time:F2}s] player {player.transform.position} health {character.health} " +
            $"gold {player.GetComponent<CharacterCollectables>().gold} {character.state} {player.GetComponent<CharacterClimber>().mode} | objective: {objective}" +
            (enemy ? $" | enemy {enemy.transform.position} {enemy.state}" : "");
    }
}
