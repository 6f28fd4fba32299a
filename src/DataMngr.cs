/*
 * Holds level configuration and saved player progress, and generates and checks match-three
 * boards. Init parses the level list, loads each level's field texture, then restores the player
 * record from PlayerPrefs or creates a default one, and, when online, uploads it and starts a
 * remote config version check through Main's coroutines. Progress methods read and write
 * normalPassed and hardPassed and save through SavePlayerInfo. Board methods work on int grids
 * where -1 is an empty cell and other values are piece types from 0 up to the level count minus
 * one; generators reroll a cell until IsLine finds no run of three through it, and CheckMatch
 * collects every run of three or more.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

/// <summary>
/// 数据管理器
/// </summary>
class DataMngr : Subject {

    // Data
    public Dictionary<int, CountryData> allCountryData;
    public PlayerInfo playerInfo;
    public Dictionary<int, Texture2D> countryTexture;
    public bool firstTime;

    private int localVersion;

    // 构造函数
    public DataMngr() {
        
    }

    // 单例模式
    private static DataMngr instance = new DataMngr();
    public static DataMngr GetInstance() {
        return instance;
    }

    // 管理器的初始化
    // 一般情况下,最好不要写在构造函数中
    public void Init() {
        // 读取国家数据
        // 将  数据整合成我们需要的格式
        this.allCountryData = new Dictionary<int, CountryData>();
        // The dictionary is keyed by each level's order, so a duplicate order makes Dictionary.Add
        // throw.
        var list = JsonMapper.ToObject<List<CountryData>>(GlobalMngr.GetInstance().missionData);
        this.countryTexture = new Dictionary<int, Texture2D>();
        for (int i = 0; i < list.Count; ++i) {
            this.allCountryData.Add(list[i].order, list[i]);
            // Textures are keyed by rscIndex and LoadCountryTexture uses Add, so two levels
            // sharing an rscIndex also throw.
            LoadCountryTexture(list[i].rscIndex);
        }

        // 获取玩家数据
        if (String.IsNullOrEmpty(PlayerPrefs.GetString("PlayerInfo", String.Empty))) {
            // Nothing saved means a new player; the default record is saved at once, so the next
            // start takes the restore branch.
            this.firstTime = true;
            playerInfo = new PlayerInfo();
            playerInfo.id = SystemInfo.deviceUniqueIdentifier;
            playerInfo.deviceModel = SystemInfo.deviceModel;
            playerInfo.deviceName = SystemInfo.deviceName;
            playerInfo.coin = 100;
            playerInfo.heart = 3;
            // -1 marks no level passed, which makes level order 0 the one in progress for
            // GetMissionStatus.
            playerInfo.normalPassed = -1;
            playerInfo.hardPassed = -1;
            playerInfo.normalRecords = new Dictionary<string, int>();
            playerInfo.hardRecords = new Dictionary<string, int>();
            playerInfo.allRecords = new Dictionary<string, List<Record>>();
            SavePlayerInfo();
        }
        else {
            this.firstTime = false;
            string _playerInfo = PlayerPrefs.GetString("PlayerInfo", String.Empty);
            // The stored string is the encrypted JSON written by SavePlayerInfo, so it is
            // decrypted before parsing.
            string _temp = MyEncrypt.DecryptDES(_playerInfo);
            playerInfo = JsonMapper.ToObject<PlayerInfo>(_temp);
        }
        // 判断当前是否全部通过，如果全部通过，最大上限可以为5
        playerInfo.maxHearts = playerInfo.normalPassed == allCountryData.Count - 1 ? 5 : 3;

        if (Application.internetReachability != NetworkReachability.NotReachable) {
            // 上传玩家数据
            UploadPlayerInfo();

            // 检查remote版本
            localVersion = PlayerPrefs.GetInt("ConfigVersion", 0);
            // With no stored version yet, the local version starts at 1, so a remote reply of 1
            // counts as nothing new.
            if (localVersion == 0) {
                this.localVersion = 1;
                PlayerPrefs.SetInt("ConfigVersion", this.localVersion);
            }
            Main.instance.CheckConfigVersion(CheckConfigVersionCallback);
        }
    }

    private void UploadPlayerInfo() {
        string _keyStr = playerInfo.id;
        string _jsonInfo = JsonMapper.ToJson(playerInfo);
        WWWForm _form = new WWWForm();
        _form.AddField("Id", _keyStr);
        _form.AddField("Value", _jsonInfo);
        Main.instance.UploadPlayerInfo(_form);
    }

    private void CheckConfigVersionCallback(int _version) {
        // 0 comes back on a network or parse error, and an equal version means nothing new;
        // neither starts a download.
        if (_version == 0 || _version == this.localVersion) {
            Debug.Log("Check version failed:" + _version);
            return;
        }

        Debug.Log("Check version success:" + _version);
        // localVersion changes now but is written to PlayerPrefs only once content arrives, so
        // after a failed download the next start still sees the old version and asks again.
        this.localVersion = _version;
        Main.instance.UpdateMissionConfig(DownloadMissionConfigCallback);
    }

    private void DownloadMissionConfigCallback(string _content) {
        // This marker is what UpdateMissionConfigAction passes on a request error.
        if (_content == "False") {
            return;
        }
        PlayerPrefs.SetString("MissionConfig", _content);
        PlayerPrefs.SetInt("ConfigVersion", this.localVersion);
        Debug.Log("Download MissionConfig from remote.");
    }

    public void Update() {
        // Runs the Subject base class's ApplyNotify once per frame; Game.Update calls this.
        this.ApplyNotify();
    }

    // 通知
    public void SendMsg(UIMsgEnum msg, object param) {
        // Forwards a UI message to the Subject base as its int value.
        this.Notify((int)msg, param);
    }

    public void ChangePlayerHeart(int _heart) {
        playerInfo.heart += _heart;
        // Clamped to 0..maxHearts: with 3 hearts and a max of 3, +1 leaves 3; with 1 heart, -2
        // gives 0. The UI is then told and the record saved.
        playerInfo.heart = Mathf.Clamp(playerInfo.heart, 0, playerInfo.maxHearts);
        SendMsg(UIMsgEnum.PLAYER_HEART, playerInfo.heart);
        SavePlayerInfo();
    }

    // 获取
    // 获取关卡进度状态
    public MissionStatus GetMissionStatus(int _order) {
        // 获取关卡状态
        if (CheckEasyModePassed()) {    // 简单模式通关
            // 已经通关的关卡
            if (playerInfo.hardPassed >= _order) {
                // Once easy mode is done, hard progress decides: with hardPassed 2, orders 0 to 2
                // are passed, 3 is in progress and 4 upward are locked.
                return MissionStatus.PassedHard;
            }
            else if (playerInfo.hardPassed + 1 == _order) { // 正在进行的关卡
                return MissionStatus.Passing;
            }

            // 未开启的关卡
            return MissionStatus.Lock;
        }
        else {  // 简单模式未通关
            // 已经通关的关卡
            if (playerInfo.normalPassed >= _order) {
                // Before that, normal progress decides the same way; with normalPassed -1 only
                // order 0 is in progress.
                return MissionStatus.PassedNormal;
            }
            else if (playerInfo.normalPassed + 1 == _order) { // 正在进行的关卡
                return MissionStatus.Passing;
            }

            // 未开启的关卡
            return MissionStatus.Lock;
        }
    }

    // 判断该关卡是否已经通关
    public bool IsCountryPassed(int _index) {
        if (playerInfo == null) {
            return false;
        }
        else {
            // Looks the level up by the given key and compares its order with normalPassed;
            // callers pass an order, which is also the key.
            return playerInfo.normalPassed >= allCountryData[_index].order;
        }
    }

    // 判断简单模式是否已经通关
    public bool CheckEasyModePassed() {
        // Easy mode counts as finished once order Count - 1 is passed, which relies on orders
        // running from 0 to Count - 1.
        return playerInfo.normalPassed >= allCountryData.Count - 1;
    }

    // 设置关卡已经通过
    public void SetCountryPassed(int _order) {
        playerInfo.normalPassed = allCountryData[_order].order; // 保存关卡通行状态
        // Passing the last level raises maxHearts to 5, the same rule Init applies at start.
        if (_order == allCountryData.Count - 1) {
            playerInfo.maxHearts = 5;
        }
        SavePlayerInfo();

        SendMsg(UIMsgEnum.PASSED_LEVEL, _order);
    }

    // 设置困难模式关卡已经通过
    public void SetCountryPassedHard(int _index) {
        playerInfo.hardPassed = allCountryData[_index].order;
        SavePlayerInfo();
    }

    // 数据存储
    // 存储guid等玩家信息
    public void SavePlayerInfo() {
        string _jsonInfo = JsonMapper.ToJson(playerInfo);
        // The whole record, including allRecords, is serialized and encrypted on every call.
        string _tempPlayerInfo = MyEncrypt.EncryptDES(_jsonInfo);
        PlayerPrefs.SetString("PlayerInfo", _tempPlayerInfo);
    }

    // 根据关卡获取消耗金币数
    public int GetConsumeCoinsByOrder(int _order) {
        // Cost grows by powers of five: order 0 costs 1, order 2 costs 25, order 4 costs 625.
        int consume = (int)Mathf.Pow(5, _order);
        return consume;
    }

    // 根据关卡序号获取路径上的结点数据
    public List<CountryData> GetPathNodesByOrder(int _order) {
        // Returns null while there is no player record, as before Init.
        if (playerInfo == null) {
            return null;
        }

        List<CountryData> list = new List<CountryData>();
        foreach (var data in allCountryData) {
            // Keys are level orders, so this keeps every level up to and including _order: with
            // _order 3, levels 0 to 3.
            if (data.Key <= _order) {
                list.Add(data.Value);
            }
        }

        return list;
    }

    public int[,] GenDataForBattleChase(int _maxRow, int _maxCol) {
        // 生成棋局
        int[,] data = GenEmptyData(_maxRow, _maxCol);

        for (int i = 0; i < _maxRow; ++i) {
            for (int k = 0; k < _maxCol; ++k) {
                // Random.Range with ints excludes the upper bound, so piece types run from 0 to
                // the level count minus one.
                data[i, k] = UnityEngine.Random.Range(0, GetInstance().allCountryData.Count);
                // Rerolling until IsLine is false leaves a starting board with no run of three in
                // any row or column.
                while (this.IsLine(data, i, k)) {
                    data[i, k] = UnityEngine.Random.Range(0, GetInstance().allCountryData.Count);
                }
            }
        }
        return data;
    }

    // 生成数据
    public int[,] GenDataForBattleSurvive(int _maxRow, int _maxCol, int _amount) {
        int[,] data = GenEmptyData(_maxRow, _maxCol);
        int _currentAmount = 0;

        for (int i = 0; i < _maxRow; i++) {
            for (int j = 0; j < _maxCol; j++) {
                data[i, j] = -1;
                // Each cell has an even chance of being filled until _amount pieces are placed, so
                // at most _amount are placed and cells late in the scan stay empty once that is
                // reached.
                int _tempNum = UnityEngine.Random.Range(0, 2);
                if (_tempNum == 1 && _currentAmount < _amount) {
                    data[i, j] = UnityEngine.Random.Range(0, GetInstance().allCountryData.Count);
                    while (this.IsLine(data, i, j)) {
                        data[i, j] = UnityEngine.Random.Range(0, GetInstance().allCountryData.Count);
                    }
                    _currentAmount++;
                }
            }
        }

        return data;
    }

    // Cells not filled yet are empty (-1), so they make no run with the cell being rolled.
    private int[,] GenEmptyData(int _maxRow, int _maxCol) {
        int[,] data = new int[_maxRow, _maxCol];
        for (int i = 0; i < _maxRow; i++) {
            for (int j = 0; j < _maxCol; j++) {
                data[i, j] = -1;
            }
        }
        return data;
    }

    /// <summary>
    /// Rolls a piece for one cell that makes no run of three with its neighbours, writes it into
    /// the grid and returns it.
    /// </summary>
    public int GenBulletWithNoMatch(int[,] _data, int _row, int _col) {
        _data[_row, _col] = UnityEngine.Random.Range(0, GetInstance().allCountryData.Count);
        while (this.IsLine(_data, _row, _col)) {
            _data[_row, _col] = UnityEngine.Random.Range(0, GetInstance().allCountryData.Count);
        }

        return _data[_row, _col];
    }


    private bool IsLine(int[,] _data, int _row, int _col) {
        // Gathers up to two cells on each side of the target, first along the row, then along the
        // column. With at most two per side, every window of three consecutive entries includes
        // the target, so only runs through it count, and empty neighbours (-1) never equal a
        // rolled piece. Example: row 4 4 _ 1 with 4 rolled gives 4 4 4 1, a run.
        List<int> list = new List<int>();

        if (_col - 2 >= 0) {
            list.Add(_data[_row, _col - 2]);
        }
        if (_col - 1 >= 0) {
            list.Add(_data[_row, _col - 1]);
        }

        // bullet
        list.Add(_data[_row, _col]);

        // check right
        if (_col + 1 < _data.GetLength(1)) {
            list.Add(_data[_row, _col + 1]);
        }
        if (_col + 2 < _data.GetLength(1)) {
            list.Add(_data[_row, _col + 2]);
        }

        // check
        for (int i = 0; i < list.Count; ++i) {
            if (i + 2 < list.Count && list[i] == list[i + 1] && list[i + 1] == list[i + 2]) {
                return true;
            }
        }

        // The same list is reused for the column pass.
        list.Clear();

        // check
        if (_row - 2 >= 0) {
            list.Add(_data[_row - 2, _col]);
        }
        if (_row - 1 >= 0) {
            list.Add(_data[_row - 1, _col]);
        }

        // bullet
        list.Add(_data[_row, _col]);

        // check
        if (_row + 1 < _data.GetLength(0)) {
            list.Add(_data[_row + 1, _col]);
        }
        if (_row + 2 < _data.GetLength(0)) {
            list.Add(_data[_row + 2, _col]);
        }

        // check
        for (int i = 0; i < list.Count; ++i) {
            if (i + 2 < list.Count && list[i] == list[i + 1] && list[i + 1] == list[i + 2]) {
                return true;
            }
        }

        return false;
    }



    public Dictionary<string, CoordinateData> CheckMatch(int[,] _data) {
        // Keys are row_col strings, so a cell in both a horizontal and a vertical run, or reached
        // from several starting cells, is added once.
        Dictionary<string, CoordinateData> _tempTable = new Dictionary<string, CoordinateData>();
        // 获取棋局
        for (int i = 0; i < _data.GetLength(0); ++i) {
            for (int k = 0; k < _data.GetLength(1); ++k) {

                if(_data[i, k] == -1) {
                    continue;
                }

                // 消除
                Hashtable _tableRight = new Hashtable();
                // Every non-empty cell starts its own scan, so a run of four is found again from
                // its second cell; the shared key table absorbs the repeats.
                this.CheckRight(_data, i, k, _data[i, k], _tableRight);

                Hashtable _tableDown = new Hashtable();
                this.CheckDown(_data, i, k, _data[i, k], _tableDown);

                // More than two entries means a run of at least three starting at this cell.
                if (_tableRight.Count > 2) {
                    foreach (string _key in _tableRight.Keys) {
                        if (_tempTable.ContainsKey(_key)) {
                            continue;
                        }
                        else {
                            _tempTable.Add(_key, _tableRight[_key] as CoordinateData);
                        }
                    }
                }

                if (_tableDown.Count > 2) {
                    foreach (string _key in _tableDown.Keys) {
                        if (_tempTable.ContainsKey(_key)) {
                            continue;
                        }
                        else {
                            _tempTable.Add(_key, _tableDown[_key] as CoordinateData);
                        }
                    }
                }
            }
        }
        return _tempTable;
    }

    private void CheckRight(int[,] _data, int _row, int _col, int _type, Hashtable _table) {
        // The key is row and column with a separator, so row 1 col 12 and row 11 col 2 differ.
        _table.Add(_row.ToString() + "_" + _col.ToString(), new CoordinateData(_row, _col));
        // Recurses one cell right while the next cell holds the same non-empty piece, adding each
        // to the table; the walk stops at the edge or the first different cell. For row 3 3 3 5
        // from column 0, the table gets 0_0, 0_1 and 0_2.
        int _right = _col + 1;
        if (_right < _data.GetLength(1)) {
            int _nextNum = _data[_row, _right];
            if (_nextNum != -1 && _nextNum == _data[_row, _col]) {
                CheckRight(_data, _row, _right, _type, _table);
            }
        }

    }

    /// <summary>
    /// Same walk as CheckRight, downward along the column.
    /// </summary>
    private void CheckDown(int[,] _data, int _row, int _col, int _type, Hashtable _table) {
        _table.Add(_row.ToString() + "_" + _col.ToString(), new CoordinateData(_row, _col));
        int _down = _row + 1;
        if (_down < _data.GetLength(0)) {
            int _nextNum = _data[_down, _col];
            if (_nextNum != -1 && _nextNum == _data[_row, _col]) {
                CheckDown(_data, _down, _col, _type, _table);
            }
        }
    }

    public List<CoordinateData> GenSquareBullets(int[,] _data, int _amount) {
        List<CoordinateData> _tempList = new List<CoordinateData>();
        List<CoordinateData> _returnList = new List<CoordinateData>();

        // Every empty cell becomes a candidate.
        for(int i = 0; i < _data.GetLength(0); ++i) {
            for(int k = 0; k < _data.GetLength(1); ++k) {
                if(_data[i, k] == -1) {
                    _tempList.Add(new CoordinateData(i, k));
                }
            }
        }

        // The request is capped at the number of empty cells; a full board or a zero request
        // returns null, while a negative request returns an empty list.
        if(_amount > _tempList.Count) {
            _amount = _tempList.Count;
        }

        if(_amount == 0) {
            return null;
        }
        for (int i = 0; i < _amount; i++) {
            // Each chosen cell is removed from the candidates, so no cell is picked twice.
            int _index = UnityEngine.Random.Range(0, _tempList.Count);
            CoordinateData _coData = _tempList[_index];
            _tempList.RemoveAt(_index);

            // Pieces here are placed without an IsLine check, so they can form runs for CheckMatch
            // to find.
            _data[_coData.row, _coData.col] = UnityEngine.Random.Range(0, GetInstance().allCountryData.Count);
            _coData.type = _data[_coData.row, _coData.col];
            _returnList.Add(_coData);
        }
        return _returnList;
    }

    public void LoadCountryTexture(int _cityIndex) {
        string _tempPath = string.Format("Img/Field/country_field_{0}", _cityIndex);
        // Dictionary.Add throws if the same index is loaded twice; a resource that does not load
        // is stored as null.
        this.countryTexture.Add(_cityIndex, Resources.Load(_tempPath, typeof(Texture2D)) as Texture2D);
    }

    public Texture2D GetCountryTexture(int _cityIndex) {
        if (this.countryTexture.ContainsKey(_cityIndex)) {
            return this.countryTexture[_cityIndex];
        }
        return null;
    }
}
