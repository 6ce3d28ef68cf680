/// <summary>
/// Numbers the messages from 2000 up, one per member, so LeftBtn is 2004 and MinScore 2008; the
/// classes below give int names to some of them, such as ENTER_RING for SetScore, 2007.
/// </summary>
public enum EventMsg
{
    NextLevel = 2000,
    Replay,
    AdsFinish,
    SelectLevel,
    LeftBtn,
    RightBtn,
    GetGameConfig,
    SetScore,
    MinScore
}

public static class ReceiveLogicMsg
{
    public const int CLICK_LEFT_AIR = (int)EventMsg.LeftBtn;
    public const int CLICK_RIGHT_AIR = (int)EventMsg.RightBtn;
    public const int ENTER_RING = (int)EventMsg.SetScore;
    public const int EXIT_RING = (int)EventMsg.MinScore;
    public const int START_GAME = (int)EventMsg.GetGameConfig;
    public const int LOAD_GAME_LEVEL_CONFIG = 1013;
}

public static class SendLogicMsg
{
    public const int PASS_GAME = 2100;
}
