/// <summary>
/// 本地缓存，经 SharedPreUtils 存取
/// </summary>
public class CacheDataMgr
{
    private static CacheDataMgr instance;

    /// <summary>
    /// Created on the first call and reused after that.
    /// </summary>
    public static CacheDataMgr GetInstance()
    {
        if (instance == null)
        {
            instance = new CacheDataMgr();
        }
        return instance;
    }

    /// <summary>
    /// Delegates to SharedPreUtils' getInt and putInt and holds no values itself.
    /// </summary>
    public int GetInt(string key, int def)
    {
        return SharedPreUtils.GetInstance().getInt(key, def);
    }

    public void SetInt(string key, int value)
    {
        SharedPreUtils.GetInstance().putInt(key, value);
    }
}
