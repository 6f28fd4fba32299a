using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way the host does, from fresh singletons and a fresh profile, and plays it
/// through clicks and drags on the objects the game made.
/// </summary>
static class Play
{
    // Nothing listens here, so the start runs as offline.
    public const string NoServer = "http://127.0.0.1:9/";
    public static string prefs;

    public static void Boot(int _seed = 1, string _server = NoServer, string _prefs = null)
    {
        Player.Reset();
        foreach (Type t in new[] { typeof(Game), typeof(GlobalMngr), typeof(DataMngr), typeof(Battle), typeof(AudioMngr), typeof(SceneMngr) })
        {
            t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Activator.CreateInstance(t));
        }
        typeof(UIManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        prefs = _prefs ?? FreshPrefs();
        Startup.Boot(_server, _seed, prefs);
        Wait(1);
    }

    // Two small countries, as a config the server could have sent; kept in PlayerPrefs before the start.
    public const string SmallConfig = "[{\"order\":0,\"rscIndex\":0,\"element\":\"Element0\",\"maxRow\":3,\"maxCol\":3,\"limitTime\":20,\"limitTimeHard\":30,\"season\":0},"
        + "{\"order\":1,\"rscIndex\":1,\"element\":\"Element1\",\"maxRow\":3,\"maxCol\":4,\"limitTime\":20,\"limitTimeHard\":30,\"season\":1}]";

    public static void BootWith(string _config, int _seed = 1)
    {
        string path = FreshPrefs();
        PlayerPrefs.path = path;
        PlayerPrefs.SetString("MissionConfig", _config);
        Boot(_seed, NoServer, path);
    }

    // Enters the country's battle in normal mode from the home map.
    public static void EnterBattle(int _order)
    {
        OpenCountry(_order);
        Click("UIDialogCountryInfo(Clone)/BtnEnter");
        Wait(0.5f);
        Assert.Equal(GameStateEnum.Embattle, Game.GetInstance().currentStateType);
    }

    public static BattleResult Result { get { return Battle.GetInstance().battleResult; } }
    public static bool ResultShown { get { return UIManager.GetInstance().uiBattleEnd.IsOpen(); } }

    static string FreshPrefs()
    {
        string path = Path.GetTempFileName();
        File.Delete(path);
        return path;
    }

    public static void Wait(float _seconds)
    {
        Player.Run(_seconds);
        Assert.Empty(Player.errors);
    }

    public static GameObject Find(string _name)
    {
        GameObject go = Player.Find(_name);
        Assert.True(go != null, "no active object " + _name);
        return go;
    }

    public static bool Shown(string _name) { return Player.Find(_name) != null; }

    public static void Click(string _name)
    {
        Player.Click(Find(_name));
        Assert.Empty(Player.errors);
    }

    public static void Drag(string _name, float _dx, float _dy, float _seconds = 0.2f)
    {
        Player.Drag(Find(_name), _dx, _dy, _seconds);
        Assert.Empty(Player.errors);
    }

    public static string Text(string _name) { return Find(_name).GetComponent<UILabel>().text; }
    public static string Sprite(string _name) { return Find(_name).GetComponent<UISprite>().spriteName; }
    public static PlayerInfo Profile { get { return DataMngr.GetInstance().playerInfo; } }
    public static string Tr(string _key) { return UIManager.GetInstance().myText.GetText(_key); }

    // The tip a player reads now: the label of the tips window while it shows.
    public static string Tip { get { return Shown("UITips(Clone)/layer_content/label_tips") ? Text("UITips(Clone)/layer_content/label_tips") : null; } }
    public static string Message { get { return Shown("UIMsgBox(Clone)/ContentScrollView/label_msg") ? Text("UIMsgBox(Clone)/ContentScrollView/label_msg") : null; } }

    // Opens the focused country's info dialog from the home map: focus the node, then tap it.
    public static void OpenCountry(int _order)
    {
        Click("MapNode" + _order);
        Wait(0.5f);
        if (!Shown("UIDialogCountryInfo(Clone)")) Click("MapNode" + _order);
        Wait(0.2f);
    }
}
