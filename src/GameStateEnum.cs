/// <summary>
/// Indexes Game.stateArray, so the values follow its slot order.
/// </summary>
public enum GameStateEnum
{
    CheckUpdate = 0,
    Login = 1,
    Home = 2,
    Battle = 3,         // 关卡加载状态
    BattleBegin = 4,
    Embattle = 5,
    BattleEnd = 6,

    // Other names the callers use for the same slots.
    Map = Home,
    LevelChoice = Home,
    EmbattleStart = Embattle,
    EmbattleOver = BattleEnd,
}

/// <summary>
/// State slots passed to ChangeState as plain ints.
/// </summary>
public class GameStateType
{
    public const int HOME = 2;
    // A retry begins at level load, so the last try's panel and pieces go and a fresh board is built.
    public const int BATTLE_BEGIN = 3;
}
