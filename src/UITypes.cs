public enum MyUIType
{
    Win,
    Dialog,
    Tips,
    InputBlock,
    Mask,
}

/// <summary>
/// Messages DataMngr sends; listeners register for them by their int ids.
/// </summary>
public enum UIMsgEnum
{
    PLAYER_HEART = 0,
    PASSED_LEVEL = 1,
}

/// <summary>
/// One message box button: its caption and what it runs.
/// </summary>
public class MsgStruct
{
    public string btnStr;
    public EventDelegate.Callback mCallBack;
}
