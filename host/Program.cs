using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The Unity player's part: builds the startup scene, adds Intro, applies the settings, then runs
/// frames and the typed commands until the input ends.
/// </summary>
public static class Startup
{
    public static int Main(string[] _args)
    {
        string server = "http://127.0.0.1:8080/";
        string prefs = "player.prefs";
        int seed = Environment.TickCount;
        for (int i = 0; i + 1 < _args.Length; i += 2)
        {
            switch (_args[i])
            {
                case "--server": server = _args[i + 1]; break;
                case "--prefs": prefs = _args[i + 1]; break;
                case "--seed": seed = int.Parse(_args[i + 1]); break;
                // The ad stand-in: completed (default), skipped or none.
                case "--ad":
                    Vungle.standInAvailable = _args[i + 1] != "none";
                    Vungle.standInCompleted = _args[i + 1] == "completed";
                    break;
                default: Console.Error.WriteLine("unknown option " + _args[i]); return 2;
            }
        }

        Boot(server, seed, prefs);
        Player.Step();
        string line;
        while (!Player.quit && (line = Console.ReadLine()) != null)
        {
            Command(line, Console.Out);
        }
        // The end of input quits the way Escape does.
        if (!Player.quit)
        {
            Application.Quit();
            Player.Step();
        }
        return 0;
    }

    public static void Boot(string _server, int _seed, string _prefs)
    {
        PlayerPrefs.path = _prefs;
        UnityEngine.Random.InitState(_seed);
        BuildScene();
        new GameObject("Startup").AddComponent<Intro>();
        GlobalMngr.GetInstance().serverURL = _server;
    }

    // What the startup scene holds for Intro, UIManager and Game to find.
    public static void BuildScene()
    {
        GameObject uiRoot = new GameObject("UIRoot");
        GameObject uiCamera = new GameObject("Camera");
        uiCamera.transform.parent = uiRoot.transform;
        uiCamera.AddComponent<Camera>();
        uiCamera.AddComponent<AudioSource>();
        new GameObject("CommonAudioSource");
        new GameObject("CamAbove").AddComponent<Camera>();
        new GameObject("CamBelow").AddComponent<Camera>();
        new GameObject("CacheRoot");
    }

    public static void Command(string _line, TextWriter _out)
    {
        string[] w = _line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
        {
            return;
        }
        _out.WriteLine("> " + _line.Trim());
        try
        {
            bool named = w.Length > 1 && w[0] != "wait" && w[0] != "key";
            GameObject go = named ? Player.Find(w[1]) : null;
            if (named && go == null)
            {
                _out.WriteLine("no active object " + w[1]);
                return;
            }
            switch (w[0])
            {
                case "wait": Player.Run(Number(w[1])); break;
                case "click": Player.Click(go); break;
                case "drag": Player.Drag(go, Number(w[2]), Number(w[3]), w.Length > 4 ? Number(w[4]) : 0.2f); break;
                case "slide": go.GetComponent<UIProgressBar>().value = Number(w[2]); Player.Step(); break;
                case "key": Player.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
                case "screen": _out.Write(Player.Print(go)); break;
                case "quit": Application.Quit(); Player.Step(); break;
                default: _out.WriteLine("commands: wait S, click NAME, drag NAME DX DY [S], slide NAME V, key NAME, screen [NAME], quit"); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            _out.WriteLine("bad command: " + _line.Trim());
        }
    }

    static float Number(string _s)
    {
        return float.Parse(_s, CultureInfo.InvariantCulture);
    }
}
