/// <summary>
/// Cell kinds; SquareSlot.slotType is an int compared with these.
/// </summary>
public class SlotType
{
    public const int None = 0;
    public const int Target = 1;
    public const int Help = 2;
    public const int Trap = 3;
}

public enum BulletType
{
    ElementNone = -1,
}

public enum MoveDir
{
    none,
    left,
    right,
    up,
    down,
}

public enum MissionStatus
{
    Lock,
    Passing,
    PassedNormal,
    PassedHard,
}

public enum BattleModeType
{
    Match,
    Optimum,
    Survive,
}

public enum BattleResult
{
    TimeIsUp,
    GameOver,
    MissionClear,
    Complete,
    TriggerBomb,
}

public class Constant
{
    // 格子宽度
    public const int Cell_WIDTH = 150;
}
