/*
 * Singleton that holds global tunables, the element and season colour tables, and the text data
 * loaded at startup. LoadData resets a counter expecting two items, then loads the mission config
 * and the localisation text. Each loader calls LoadDataFinished, and the stored callback runs once
 * the count reaches the total. Both loaders here finish synchronously, so the callback fires
 * inside LoadData itself. Init must run before the colour getters return anything but white.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class GlobalMngr
{
    /// <summary>
    /// Advanced by the startup flow (CheckUpdateState increments it when loading finishes); Init
    /// resets it to 0.
    /// </summary>
    public int state { get; set; }

    private UnityEngine.Color[] allElemColor;
    private UnityEngine.Color[] allSeasonColor;

    public bool loadDataFinished = false;
    private Action loadDataCallback;
    /// <summary>
    /// The number of loaders LoadData expects and how many have reported so far; the callback fires
    /// when the two become equal.
    /// </summary>
    private int totalData;
    private int currentLoadAmount;

    /// <summary>
    /// Reward and restore values. Init writes these same defaults back, so any change made before
    /// Init is overwritten.
    /// </summary>
    public int obtainCoinInMatchMode = 2;
    public int obtainCoinInSurviveMode = 1;
    public int restoreHeartEXP = 30;
    public string serverURL = "http://203.0.113.10/";
    /// <summary>
    /// Raw mission config text, filled from PlayerPrefs or from the bundled resource.
    /// </summary>
    public string missionData = string.Empty;
    public string localizationData = string.Empty;

    #region Instance
    private static GlobalMngr instance = new GlobalMngr();
    public static GlobalMngr GetInstance()
    {
        return instance;
    }
    #endregion

    /// <summary>
    /// Resets the state and tunables and builds the colour tables. Each 0–255 channel value is
    /// divided by 255 into Unity's 0–1 range, e.g. 236/255 ≈ 0.925.
    /// </summary>
    public void Init()
    {
        state = 0;
        obtainCoinInMatchMode = 2;
        obtainCoinInSurviveMode = 1;
        restoreHeartEXP = 30;

        // The index is the element type id passed to GetElemColor; 16 entries, indices 0–15.
        allElemColor = new UnityEngine.Color[16];
        allElemColor[0] = new UnityEngine.Color(236.0f / 255.0f, 135.0f / 255.0f, 192.0f / 255.0f);     //板块0-tank
        allElemColor[1] = new UnityEngine.Color(150.0f / 255.0f, 122.0f / 255.0f, 220.0f / 255.0f);     //板块1-jack
        allElemColor[2] = new UnityEngine.Color(255.0f / 255.0f, 193.0f / 255.0f, 84.0f / 255.0f);     //板块2-hand
        allElemColor[3] = new UnityEngine.Color(79.0f / 255.0f, 193.0f / 255.0f, 233.0f / 255.0f);     //板块3-trun
        allElemColor[4] = new UnityEngine.Color(131.0f / 255.0f, 175.0f / 255.0f, 155.0f / 255.0f);     //板块4-croxx
        allElemColor[5] = new UnityEngine.Color(102.0f / 255.0f, 198.0f / 255.0f, 141.0f / 255.0f);     //板块5-cross
        allElemColor[6] = new UnityEngine.Color(237.0f / 255.0f, 41.0f / 255.0f, 70.0f / 255.0f);     //是否是关卡开始块
        allElemColor[7] = new UnityEngine.Color(152.0f / 255.0f, 203.0f / 255.0f, 73.0f / 255.0f);     //是否是关卡结束块
        allElemColor[8] = new UnityEngine.Color(240.0f / 255.0f, 95.0f / 255.0f, 116.0f / 255.0f);     //板块5-档板不同结构
        allElemColor[9] = new UnityEngine.Color(255.0f / 255.0f, 151.0f / 255.0f, 36.0f / 255.0f);     //板块5-档板相同结构
        allElemColor[10] = new UnityEngine.Color(172.0f / 255.0f, 146.0f / 255.0f, 236.0f / 255.0f);     //板块5-T型转弯不同结构
        allElemColor[11] = new UnityEngine.Color(93.0f / 255.0f, 156.0f / 255.0f, 236.0f / 255.0f);     //板块5-T型转弯相同结构
        allElemColor[12] = new UnityEngine.Color(32.0f / 255.0f, 178.0f / 255.0f, 170.0f / 255.0f);     //板块5-T型转弯带档板不同结构
        allElemColor[13] = new UnityEngine.Color(87.0f / 255.0f, 186.0f / 255.0f, 80.0f / 255.0f);     //板块5-T型转弯带档板相同结构
        allElemColor[14] = new UnityEngine.Color(249.0f / 255.0f, 205.0f / 255.0f, 173.0f / 255.0f);     //可消除的废料
        allElemColor[15] = new UnityEngine.Color(252.0f / 255.0f, 157.0f / 255.0f, 154.0f / 255.0f);     //很难消除的废料

        // Indices 0–3 run spring to winter, the same order GetSeasonSound uses.
        allSeasonColor = new UnityEngine.Color[4];
        allSeasonColor[0] = new UnityEngine.Color(109.0f / 255.0f, 194.0f / 255.0f, 210.0f / 255.0f);     //春
        allSeasonColor[1] = new UnityEngine.Color(135.0f / 255.0f, 214.0f / 255.0f, 219.0f / 255.0f);     //夏
        allSeasonColor[2] = new UnityEngine.Color(255.0f / 255.0f, 129.0f / 255.0f, 59.0f / 255.0f);     //秋
        allSeasonColor[3] = new UnityEngine.Color(185.0f / 255.0f, 245.0f / 255.0f, 248.0f / 255.0f);     //冬
    }

    /// <summary>
    /// Stores the callback and resets the counter before starting the loaders, so a second call
    /// starts a fresh count of two.
    /// </summary>
    public void LoadData(System.Action _callback)
    {
        loadDataCallback = _callback;
        // Must equal the number of loaders below that call LoadDataFinished. A loader added
        // without raising this value would make the callback fire early.
        totalData = 2;
        currentLoadAmount = 0;

        LoadMissionData();          //关卡数据
        LoadLocalizationData();     //多语言数据
    }

    private void LoadMissionData()
    {
        LoadMissionDataFromLocal();
        LoadDataFinished();
    }

    /// <summary>
    /// The PlayerPrefs copy takes priority. When the key is missing or empty, the bundled
    /// Data/MissionConfig text is read and cached into PlayerPrefs, so later changes to the
    /// resource are not picked up while the cached copy exists.
    /// </summary>
    public void LoadMissionDataFromLocal()
    {
        missionData = PlayerPrefs.GetString("MissionConfig", string.Empty);
        if (string.IsNullOrEmpty(missionData))
        {
            missionData = (Resources.Load("Data/MissionConfig") as TextAsset).text;
            PlayerPrefs.SetString("MissionConfig", missionData);
        }

        UnityEngine.Debug.Log("Load MissionConfig from local.");
    }

    /// <summary>
    /// Chooses CN for Simplified, TW for Traditional, and EN for every other language, including
    /// the generic Chinese value reported on non-iOS platforms.
    /// </summary>
    private void LoadLocalizationData()
    {
        string path = string.Empty;
        SystemLanguage language = ComManager.GetSystemLanguage();
        if (language == SystemLanguage.ChineseSimplified)
        {
            path = "Data/LocalizationCN";
        }
        else if (language == SystemLanguage.ChineseTraditional)
        {
            path = "Data/LocalizationTW";
        }
        else
        {
            path = "Data/LocalizationEN";
        }

        localizationData = (Resources.Load(path) as TextAsset).text;
        LoadDataFinished();
    }

    /// <summary>
    /// Increments before comparing, so with totalData at 2 the callback fires on the second call. A
    /// further call does not fire it again, and a null callback only counts.
    /// </summary>
    private void LoadDataFinished()
    {
        currentLoadAmount++;
        if (currentLoadAmount == totalData && loadDataCallback != null)
        {
            loadDataCallback();
        }
    }

    #region Get UI Value

    /// <summary>
    /// An out-of-range index, or a call before Init, returns white instead of throwing; e.g.
    /// GetElemColor(16) is white.
    /// </summary>
    public UnityEngine.Color GetElemColor(int _type)
    {
        if (allElemColor == null || _type < 0 || _type >= allElemColor.Length)
        {
            return UnityEngine.Color.white;
        }

        return allElemColor[_type];
    }

    public UnityEngine.Color GetSeasonColor(int _type)
    {
        if (allSeasonColor == null || _type < 0 || _type >= allSeasonColor.Length)
        {
            return UnityEngine.Color.white;
        }

        return allSeasonColor[_type];
    }

    /// <summary>
    /// Any value outside 0–3 falls back to the spring track.
    /// </summary>
    public string GetSeasonSound(int _type)
    {
        switch (_type)
        {
            case 0:
                return "sound_bg_spring";
            case 1:
                return "sound_bg_summer";
            case 2:
                return "sound_bg_autumn";
            case 3:
                return "sound_bg_winter";
            default:
                return "sound_bg_spring";
        }
    }

    /// <summary>
    /// Fixed background colour for the home camera, built fresh on each call.
    /// </summary>
    public Color GetHomeCamColor()
    {
        return new Color(56.0f / 255.0f, 100.0f / 255.0f, 126.0f / 255.0f);
    }

    #endregion
}
