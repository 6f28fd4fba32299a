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
}
