/// <summary>
/// Lazily created singleton that tags EcpmGroupBase with the reward ad type; RewardAd passes it
/// when setting custom data and counting requests.
/// </summary>
public class RewardAdEcpmGroupMgr : EcpmGroupBase
{
    private static RewardAdEcpmGroupMgr instance;

    public static RewardAdEcpmGroupMgr getInstance()
    {
        if (instance == null)
        {
            instance = new RewardAdEcpmGroupMgr();
        }

        return instance;
    }

    protected override string getAdType()
    {
        return EnumClass.AdType.reward.ToString();
    }

}
