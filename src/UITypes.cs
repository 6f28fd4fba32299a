public enum MyUIType
{
    Win,
    Dialog,
    Tips,
    InputBlock,
    Mask,
}

/// <summary>
/// Messages DataMngr sends; GameEvent names the same ids for the listeners.
/// </summary>
public enum UIMsgEnum
{
    PLAYER_HEART = 0,
    PASSED_LEVEL = 1,
}

public enum GameEvent
{
    ChangeHeart = UIMsgEnum.PLAYER_HEART,
    PassedLevel = UIMsgEnum.PASSED_LEVEL,
}

/// <summary>
/// One message box button: its caption and what it runs.
/// </summary>
public class MsgStruct
{
    public string btnStr;
    public EventDelegate.Callback mCallBack;
}
