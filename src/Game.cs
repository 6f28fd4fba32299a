/*
 * Runs the game state machine and the per-frame loop. Start finds CacheRoot, builds a SquareLine
 * pool and enters Login; Update then ticks DataMngr and the current state and reports coin changes
 * to observerCoin. ChangeState ends the old state and begins the one indexed by the GameStateEnum
 * value.
 */
using UnityEngine;

public class Game {

    // Game Object
    public GameObject cacheRoot;
    private GameState currentState;     // 状态机
    /// <summary>
    /// Indexed by the int value of GameStateEnum, so entries must keep its order; each state object
    /// is reused every time it is entered.
    /// </summary>
    private GameState[] stateArray = new GameState[7]{   // 状态机集合
        new CheckUpdateState(),  // 更新状态
        new LoginState(),    // 登陆状态
        new HomeState(),    // 首页状态
        new LevelLoadState(),    // 关卡加载状态
        new BattleBeginState(), // 战斗开始状态
        new EmbattleState(), // 战斗进行状态
        new BattleEndState() // 战斗结束状态
    };

    // 数据
    private int currentCoin;    // 当前铜板数量

    // 接口
    public delegate void observerCoinFun(int _coin);
    public observerCoinFun observerCoin;

    public MyPool<SquareLine> linePool;

    public Game() {
        this.currentStateType = GameStateEnum.CheckUpdate;
    }

    private static Game instance = new Game();
    public static Game GetInstance() {
        return instance;
    }

    // 上一个状态
    public GameStateEnum prevStateType { get; set; }

    // 当前状态
    public GameStateEnum currentStateType { get; set; }

    // 启动
    public void Start() {
        this.currentCoin = 0;

        this.cacheRoot = GameObject.Find("CacheRoot");

        linePool = new MyPool<SquareLine>(15, InitPoolLine, RecallPoolLine);

        GetInstance().ChangeState(GameStateEnum.Login);
    }


    //*** Frame Loop ***//
    public void Update() {
        DataMngr.GetInstance().Update();

        if (currentState != null) {
            currentState.Update();
        }

        // 统一处理发送
        if (currentCoin != DataMngr.GetInstance().playerInfo.coin) {
            if (observerCoin != null) {
                observerCoin(DataMngr.GetInstance().playerInfo.coin);
            }
            currentCoin = DataMngr.GetInstance().playerInfo.coin;
        }
    }

    //*** State Manager ***//
    public void ChangeState(int _state) {
        Debug.Log("=====>>State0:" + _state);
        // The old state is ended even when the new index is out of range, which leaves no current
        // state and keeps the previous type values.
        if (currentState != null) {
            currentState.End();
        }

        if (_state >= 0 && _state < stateArray.Length) {
            this.prevStateType = this.currentStateType;
            this.currentStateType = (GameStateEnum)_state;
            Debug.Log("=====>>State:" + this.currentStateType);
            currentState = stateArray[_state];
            currentState.Begin();
        }
        else {
            currentState = null;
        }
    }

    public void ChangeState(GameStateEnum _state) {
        ChangeState((int)_state);
    }

    public GameState GetCurrentState() {
        return currentState;
    }

    //*** Coin ***//
    public void ChangeCoin(int _value, bool _save = true) {
        Debug.Log("=====>>ChangeCoin:" + _value);
        // With _save false the change stays in memory until the next SavePlayerInfo.
        DataMngr.GetInstance().playerInfo.coin += _value;
        if (_save) {
            DataMngr.GetInstance().SavePlayerInfo();
        }
    }

    private void InitPoolLine(SquareLine _line) {
        _line.Init();
    }

    private void RecallPoolLine(SquareLine _line) {
        _line.Recall();
    }
}
