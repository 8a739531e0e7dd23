/// <summary>
/// 关卡目标分数：第1关 1000，第n关(n≥2) 3000×(n−1)
/// </summary>
public class LevelDataMgr
{
    private static LevelDataMgr instance;

    public static LevelDataMgr GetInstance()
    {
        if (instance == null)
        {
            instance = new LevelDataMgr();
        }
        return instance;
    }

    public int GetLevelScore(int lv)
    {
        if (lv <= 1)
        {
            return 1000;
        }
        // Level 2 gives 3000 and level 5 gives 12000. Zero and negative levels give 1000.
        return 3000 * (lv - 1);
    }
}
