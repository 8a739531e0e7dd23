/// <summary>
/// Placeholder credentials that must be replaced with real ids before a build can initialise the
/// SDKs or sign in.
/// </summary>
public class UnionAdConfigs {

    public const string appId = "YOUR_AD_APP_ID";
    public const string appKey = "YOUR_AD_APP_KEY";
    public const string td_id = "YOUR_TD_APP_ID";
    public const string wx_id = "YOUR_WX_APP_ID";
}
