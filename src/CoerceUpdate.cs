/// <summary>
/// 强制更新：新版本安装包地址
/// </summary>
public class CoerceUpdate
{
    public static string DownLoadApkUrl;
}
