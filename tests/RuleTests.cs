/*
 * Checks helpers the board and sign-in rest on, with no scene loaded: Constant's weighted pick, id
 * and name checks, time, group and position helpers, LevelDataMgr's score targets, and JSONObject
 * parsing, field access and building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The rules the board and the sign-in rest on: Constant's helpers, the level targets and the
/// parsing of what the server sends.
/// </summary>
public class RuleTests
{
    [Fact]
    public void GetIndexPicksByWeight()
    {
        // A zero weight is never picked: all fifty draws with weights 0 and 5 give index 1.
        Assert.All(Enumerable.Range(0, 50), i => Assert.Equal(1, Constant.GetIndex(new List<int> { 0, 5 })));
        int[] counts = new int[2];
        for (int i = 0; i < 2000; i++)
        {
            counts[Constant.GetIndex(new List<int> { 30, 70 })]++;
        }
        // With weights 30 and 70 over 2000 draws index 0 is expected about 600 times; 450..750
        // leaves room for chance.
        Assert.InRange(counts[0], 450, 750);
    }

    [Fact]
    public void IdCardsAndChineseNames()
    {
        // 18 digits, 17 digits plus X, or 15 digits pass; 19 digits, a Y check character or
        // full-width digits fail.
        Assert.True(Constant.IsIDCard("110101199001011234"));
        Assert.True(Constant.IsIDCard("11010119900101123X"));
        Assert.True(Constant.IsIDCard("110101900101123"));
        Assert.False(Constant.IsIDCard("1101011990010112345"));
        Assert.False(Constant.IsIDCard("11010119900101123Y"));
        Assert.False(Constant.IsIDCard("１１０１０１９００１０１１２３"));
        Assert.True(Constant.IsChineseCharacter("张三"));
        Assert.False(Constant.IsChineseCharacter("张3"));
        Assert.False(Constant.IsChineseCharacter(""));
    }

    [Fact]
    public void DaysGroupsAndPositions()
    {
        long now = Constant.GetTimeStamp(true);
        // GetTimeStamp(true) is in milliseconds and the default in seconds.
        Assert.InRange(now / 1000 - Constant.GetTimeStamp(), -1, 1);
        Assert.False(Constant.IsDiffDate(now, now - 1));
        Assert.True(Constant.IsDiffDate(now, now - 24L * 3600 * 1000));
        // GetGroup keeps the text before the first underscore, or the whole string if there is
        // none.
        Assert.Equal("huawei", Constant.GetGroup("huawei_001_a"));
        Assert.Equal("common", Constant.GetGroup("common"));
        // The position is passed as quoted JSON text; an unknown position counts as special,
        // bubble doesn't.
        Assert.True(Constant.ADVideoIsSpecial("\"pos_unknown\""));
        Assert.False(Constant.ADVideoIsSpecial("\"bubble\""));
        Assert.NotEqual(Constant.GetEventKay(), Constant.GetEventKay());
    }

    [Fact]
    public void LevelTargets()
    {
        Assert.Equal(1000, LevelDataMgr.GetInstance().GetLevelScore(1));
        Assert.Equal(3000, LevelDataMgr.GetInstance().GetLevelScore(2));
        Assert.Equal(27000, LevelDataMgr.GetInstance().GetLevelScore(10));
    }

    [Fact]
    public void ServerRepliesParse()
    {
        JSONObject reply = new JSONObject("{\"code\":200000,\"data\":{\"token\":\"t1\",\"remain_packet\":\"12\",\"finger_tap\":[[8,\"1-100\"],[\"5-10\",\"2-50\",\"3-50\"]],\"ok\":true,\"msg\":\"好\"}}");
        JSONObject data = reply["data"];

        Assert.Equal(200000, reply["code"].i);
        // ToString keeps a string value's quotes while str gives it bare; ToInt also reads a
        // quoted number.
        Assert.Equal("\"t1\"", data["token"].ToString());
        Assert.Equal("t1", data["token"].str);
        Assert.Equal(12, data["remain_packet"].ToInt());
        Assert.Equal(2, data["finger_tap"].Count);
        Assert.Equal(3, data["finger_tap"][1].list.Count);
        Assert.Equal(8, data["finger_tap"][0][0].ToInt());
        Assert.Equal("5-10", data["finger_tap"][1][0].ToString().Replace("\"", ""));
        Assert.True(data["ok"].b);
        // A missing key yields null rather than throwing.
        Assert.Null(data["missing"]);
        Assert.Contains("好", data.ToString());

        JSONObject built = new JSONObject();
        built.AddField("handler", "h1");
        built.AddField("data", data);
        // After RemoveField the rest survives a round trip through ToString and parsing.
        built.RemoveField("handler");
        Assert.False(built.HasField("handler"));
        Assert.Equal("t1", new JSONObject(built.ToString())["data"]["token"].str);
    }
}
