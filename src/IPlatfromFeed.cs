/// <summary>
/// 广告平台的一种广告位
/// </summary>
public interface IPlatfromFeed
{
    bool AdvPlaIsRead();

    EnumClass.AdvPlatfrom GetAdvPlatfrom();
}
