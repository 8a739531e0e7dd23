/// <summary>
/// 事件名
/// </summary>
public class EventDef
{
    /// <summary>
    /// These strings act as EventBus keys, so each one must stay distinct.
    /// </summary>
    public const string WX_LOGIN_SUCCESS = "--wx-login-success--";
    public const string WX_LOGIN_FAIL = "--wx-login-fail--";
    public const string START_GAME = "--start-game--";
    public const string PLAY_INSTER_AD = "--play-inster-ad--";
}
