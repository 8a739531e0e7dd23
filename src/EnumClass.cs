/*
 * Enums for ad kinds, the ad platform, numbered ad slot types and kinds of manual acceleration
 * tips.
 */
namespace EnumClass
{
    public enum AdType
    {
        reward,
        instl,
        flow,
        fullvideo,
        splash
    }

    public enum AdvPlatfrom
    {
        Topon
    }

    /// <summary>
    /// ad/adevent 的 ad_type 编号
    /// </summary>
    public enum SlotType
    {
        /// <summary>
        /// The values are explicit, so reordering members keeps the numbers.
        /// </summary>
        inter = 4,
        full_screen = 5,
        flow = 6
    }

    public enum ManualAccelerateTipsType
    {
        NoInterface,
        RewardRedPacket,
        LayingProgress
    }
}
