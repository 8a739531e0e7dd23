/// <summary>
/// Declares no members, so its only value is the unnamed default, 0.
/// </summary>
public enum AppleCollectUICloseType
{
}
