using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scenes, loads Launch, then plays from typed commands, one a line.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Commands.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            Commands.Execute(line);
    }
}

/// <summary>
/// The player's input: frames N, click Type.Method, scene NAME, drag X Y, release, swipe X, show.
/// </summary>
public static class Commands
{
    static string _scene = "";
    static Vector2 _dragFrom = new Vector2(200, 300);

    /// <summary>Loads Launch and runs frames until Hall is reached.</summary>
    public static void Start()
    {
        SceneManager.LoadScene("Launch");
        for (int i = 0; i < 10 && SceneManager.GetActiveScene().name != "Hall"; i++)
            Frames(1);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
            string scene = SceneManager.GetActiveScene().name;
            if (scene != _scene)
                Console.WriteLine("[scene] " + scene);
            _scene = scene;
        }
    }

    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        try
        {
            switch (words[0])
            {
                case "frames": Frames(int.Parse(words[1])); break;
                case "click": Click(words[1]); break;
                case "scene": SceneManager.LoadScene(string.Join(" ", words, 1, words.Length - 1)); break;
                case "drag": Drag(float.Parse(words[1]), float.Parse(words[2])); break;
                case "release": Release(); break;
                case "swipe": Swipe(float.Parse(words[1])); break;
                case "show": Show(); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
        }
    }

    // Calls a public method without arguments on the active component of that type, as a button would;
    // a method whose button is hidden is not called.
    static void Click(string target)
    {
        string[] parts = target.Split('.');
        Type type = typeof(GameManager).Assembly.GetType(parts[0]);
        MethodInfo method = type?.GetMethod(parts.Length > 1 ? parts[1] : "", Type.EmptyTypes);
        UnityEngine.Object component = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
        if (method == null || !component || Scenes.Buttons.TryGetValue(target, out GameObject button) && !button.activeInHierarchy)
        {
            Console.WriteLine("nothing to click: " + target);
            return;
        }
        method.Invoke(component, null);
    }

    static JoySticks Stick()
    {
        JoySticks stick = UnityEngine.Object.FindObjectOfType<JoySticks>();
        if (!stick)
            Console.WriteLine("no joystick here");
        return stick;
    }

    static void Drag(float x, float y)
    {
        JoySticks stick = Stick();
        if (!stick)
            return;
        stick.OnBeginDrag(new PointerEventData { position = _dragFrom });
        stick.OnDrag(new PointerEventData { position = _dragFrom + new Vector2(x, y) });
    }

    static void Release()
    {
        JoySticks stick = Stick();
        if (stick)
            stick.OnEndDrag(new PointerEventData { position = _dragFrom });
    }

    // A finger moved across the middle of the screen over a few frames.
    static void Swipe(float x)
    {
        var from = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Engine.SetInput(from, true, false);
        Frames(1);
        for (int i = 1; i <= 4; i++)
        {
            Engine.SetInput(from + new Vector3(x * i / 4, 0, 0), false, i == 4);
            Frames(1);
        }
    }

    static void Show()
    {
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            Console.WriteLine(text.name + ": " + text.text);
    }
}
