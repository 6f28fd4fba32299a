/*
 * Persistent MonoBehaviour that drives the frame loop and runs coroutines for other classes. Its
 * Update stays idle until GlobalMngr.state reaches 1, then starts Game once and moves state to 2,
 * after which Game, UI and audio update every frame. Network calls post the player record, read
 * the remote config version and fetch new mission config, each handing its result to a callback.
 */
using UnityEngine;
using System.Collections;

public class Main : MonoBehaviour {

    public static Main instance;

    void Awake() {
        // Other classes reach the coroutine helpers through this static reference, set when the
        // component wakes.
        instance = this;
    }

    void Start() {
    }

    void Update() {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            Application.Quit();
            return;
        }

        if (GlobalMngr.GetInstance().state == 1) {   // 网络监测没有问题
            Game.GetInstance().Start();
            // Moving to 2 keeps Game.Start from running again.
            GlobalMngr.GetInstance().state++;
        }

        if (GlobalMngr.GetInstance().state != 2) {   // 必须满足此状态,才可以运行
            return;
        }

        Game.GetInstance().Update();
        UIManager.GetInstance().RefreshUI();

        // 音频
        AudioMngr.GetInstance().Update();
    }

    public void DoDelayAction(float _delay, System.Action _callback) {
        StartCoroutine(DelayAction(_delay, _callback));
    }

    IEnumerator DelayAction(float _delay, System.Action _callback) {
        // WaitForSeconds uses scaled time, so a zero time scale holds the callback back.
        yield return new WaitForSeconds(_delay);

        if (_callback != null) {
            _callback();
        }
    }

    // Other
    public void UploadPlayerInfo(WWWForm _form) {
        StartCoroutine(UploadPlayerInfoAction(_form));
    }

    IEnumerator UploadPlayerInfoAction(WWWForm _form) {
        WWW www = new WWW(GlobalMngr.GetInstance().serverURL + "UploadPlayerInfo.php", _form);
        yield return www;

        if (string.IsNullOrEmpty(www.error)) {
            Debug.Log("Upload PlayerInfo Success.");
        }
        else {
            Debug.Log("Upload PlayerInfo Failed.");
        }
    }

    public void CheckConfigVersion(System.Action<int> _callback) {
        StartCoroutine(CheckConfigVersionAction(_callback));
    }

    /// <summary>
    /// Any network error, or a reply that is not a number, gives 0, which the caller takes as a
    /// failed check.
    /// </summary>
    IEnumerator CheckConfigVersionAction(System.Action<int> _callback) {
        WWW www = new WWW(GlobalMngr.GetInstance().serverURL + "CheckConfigVersion.php");
        yield return www;

        int content = 0;
        if (string.IsNullOrEmpty(www.error)) {
            int.TryParse(www.text.Trim(), out content);
        }
        else {
            content = 0;
        }

        _callback(content);
    }

    public void UpdateMissionConfig(System.Action<string> _callback) {
        StartCoroutine(UpdateMissionConfigAction(_callback));
    }

    IEnumerator UpdateMissionConfigAction(System.Action<string> _callback) {
        WWW www = new WWW(GlobalMngr.GetInstance().serverURL + "UpdateMissionConfig.php");
        yield return www;

        string content = string.Empty;
        if (string.IsNullOrEmpty(www.error)) {
            content = www.text.Trim();

            Debug.Log("Update MissionConfig Success.");
        }
        else {
            // This marker tells DownloadMissionConfigCallback to store nothing.
            content = "False";

            Debug.LogError("Update MissionConfig Failed.");
        }

        _callback(content);
    }

    public void WinHomeMoveCamEnd(object _param) {
        // _param must be a MapNode; any other non-null object becomes null through as and throws.
        if (_param != null) {
            (_param as MapNode).OnClickAction();
        }
    }

    void OnApplicationQuit() {
        // Quitting during a match battle costs one heart, which also saves the record; otherwise
        // the record is only saved.
        if (Game.GetInstance().currentStateType == GameStateEnum.Embattle && Battle.GetInstance().battleModeType == BattleModeType.Match) {
            DataMngr.GetInstance().ChangePlayerHeart(-1);
        }
        else {
            DataMngr.GetInstance().SavePlayerInfo();
        }
    }
}
