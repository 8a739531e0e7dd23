/*
 * Checks tile clearing, gravity and the level end against expected boards built by the test
 * itself. Tags snapshots the colour tag of every cell of GameManager.StarList (null where empty).
 * Group flood-fills the same-colour region from a cell, and Settle computes the board after
 * removal. AssertBoard compares tags cell by cell and also requires each Star's row and col to
 * match its index. Paint fixes colours so that a case does not depend on the random starting
 * board, and Tap drives the "tap" command, requiring empty output.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 1 and 2: clearing tiles and the level end, on the board of a signed-in start.
/// </summary>
public class BoardTests
{
    private static GameManager Grid
    {
        get { return GameManager.GetInstance(); }
    }

    private static string[,] Tags()
    {
        string[,] tags = new string[10, 10];
        for (int r = 0; r < 10; r++)
        {
            for (int c = 0; c < 10; c++)
            {
                Star star = Grid.StarList[r, c];
                tags[r, c] = star == null ? null : star.tag;
            }
        }
        return tags;
    }

    private static void Paint(System.Func<int, int, string> tag)
    {
        for (int r = 0; r < 10; r++)
        {
            for (int c = 0; c < 10; c++)
            {
                Grid.StarList[r, c].gameObject.tag = tag(r, c);
            }
        }
    }

    private static void Tap(int row, int col)
    {
        Assert.Equal("", Program.Run(new[] { "tap", row.ToString(), col.ToString() }));
    }

    /// <summary>
    /// The cells of the same colour joined to (row, col).
    /// </summary>
    private static HashSet<(int, int)> Group(string[,] tags, int row, int col)
    {
        // Depth-first search with an explicit stack: a popped cell is dropped if it is off the
        // board, has a different tag from the start cell, or is already in the group (Add returns
        // false). Each cell is therefore expanded at most once, and a lone tile gives a group of
        // 1.
        HashSet<(int, int)> group = new HashSet<(int, int)>();
        Stack<(int, int)> todo = new Stack<(int, int)>();
        todo.Push((row, col));
        while (todo.Count > 0)
        {
            (int r, int c) = todo.Pop();
            if (r < 0 || r > 9 || c < 0 || c > 9 || tags[r, c] != tags[row, col] || !group.Add((r, c)))
            {
                continue;
            }
            todo.Push((r - 1, c));
            todo.Push((r + 1, c));
            todo.Push((r, c - 1));
            todo.Push((r, c + 1));
        }
        return group;
    }

    /// <summary>
    /// The board after removing a group: columns packed to the bottom, empty columns closed up leftwards.
    /// </summary>
    private static string[,] Settle(string[,] tags, HashSet<(int, int)> removed)
    {
        List<List<string>> columns = new List<List<string>>();
        for (int c = 0; c < 10; c++)
        {
            // Keeps a column's remaining tags in top-to-bottom order; a column left with none is
            // not added, so the columns after it move one place left.
            List<string> column = Enumerable.Range(0, 10).Where(r => !removed.Contains((r, c)) && tags[r, c] != null).Select(r => tags[r, c]).ToList();
            if (column.Count > 0)
            {
                columns.Add(column);
            }
        }
        string[,] settled = new string[10, 10];
        for (int c = 0; c < columns.Count; c++)
        {
            for (int i = 0; i < columns[c].Count; i++)
            {
                // A column of n tiles fills rows 10-n to 9 in the same order; for example, 3 tiles
                // land in rows 7, 8 and 9. Columns past columns.Count stay all null.
                settled[10 - columns[c].Count + i, c] = columns[c][i];
            }
        }
        return settled;
    }

    private static void AssertBoard(string[,] expected)
    {
        for (int r = 0; r < 10; r++)
        {
            for (int c = 0; c < 10; c++)
            {
                Star star = Grid.StarList[r, c];
                Assert.Equal(expected[r, c], star == null ? null : star.tag);
                if (star != null)
                {
                    // A tile in the right cell but with stale row or col fields would fail here
                    // even if its colour matches.
                    Assert.Equal((r, c), (star.row, star.col));
                }
            }
        }
    }

    [Fact]
    public void TappingAGroupClearsItFallsAndScores()
    {
        Game.SignIn();
        string[,] before = Tags();
        (int row, int col) = Enumerable.Range(0, 100).Select(i => (i / 10, i % 10)).First(p => Group(before, p.Item1, p.Item2).Count > 1);
        HashSet<(int, int)> group = Group(before, row, col);

        Tap(row, col);

        AssertBoard(Settle(before, group));
        // Score for n tiles: (10 + (n - 2) * 5) * n. For example, n = 2 gives 20 and n = 3 gives
        // 45.
        int points = (10 + (group.Count - 2) * 5) * group.Count;
        Assert.Equal(points.ToString(), Game.Main.curScoreText.text);
        Assert.Equal(group.Count + " 星星 " + points, Game.Main.currentSelectTips.text);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void ALoneTileChangesNothing()
    {
        Game.SignIn();
        // A red/blue checkerboard has no two touching tiles of one colour, so (4, 4) is alone; the
        // yellow pair sits at row 0, columns 8 and 9.
        Paint((r, c) => r == 0 && c > 7 ? "yellow" : (r + c) % 2 == 0 ? "red" : "blue");
        string[,] before = Tags();

        Tap(4, 4);

        AssertBoard(before);
        Assert.Equal("0", Game.Main.curScoreText.text);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void AnEmptiedColumnClosesUpLeftwards()
    {
        Game.SignIn();
        // Column 0 is all green and forms one group. Removing it moves columns 1 to 9 left, so
        // column 9 becomes empty, and the old (9, 1) cell, red since (9 + 1) % 2 == 0, becomes (9,
        // 0).
        Paint((r, c) => c == 0 ? "green" : (r + c) % 2 == 0 ? "red" : "blue");
        string[,] before = Tags();

        Tap(9, 0);

        AssertBoard(Settle(before, Group(before, 9, 0)));
        Assert.Null(Grid.StarList[9, 9]);
        Assert.Equal("red", Grid.StarList[9, 0].tag);
    }

    [Fact]
    public void ClearingTheBoardPassesTheLevelWithTheBonusForTilesLeft()
    {
        Game.SignIn();
        // Row 9, columns 0 to 2, gets tags 1 to 3 of Scene.StarTags; every other cell is red and
        // forms one group reachable from (0, 9).
        Paint((r, c) => r == 9 && c < 3 ? Scene.StarTags[c + 1] : "red");

        Tap(0, 9);
        FrameDriver.Run(5f);

        // 97 tiles give (10 + 95 * 5) * 97 = 47045; 3 left give 2000 - 3 * 20 * 3 = 1820.
        Assert.Equal("3", Game.Main.endLeaveNumLab.text);
        Assert.Equal("1820", Game.Main.rewardNumLab.text);
        // 47045 for the tap plus the 1820 bonus gives 48865, which is also stored as the current
        // and best score.
        Assert.Equal(48865, Grid.score);
        Assert.Equal(2, Grid.lv);
        Assert.Equal(2, PlayerPrefs.GetInt("cur_lv"));
        Assert.Equal(48865, PlayerPrefs.GetInt("cur_score"));
        Assert.Equal(48865, PlayerPrefs.GetInt("max_sorce"));
        Assert.Equal("第2关", Game.Main.curLvText.text);
        Assert.Equal("3000", Game.Main.targetScoreText.text);
        Assert.NotNull(Grid.StarList[0, 9]);
        // The level banner faded out at the first level and is opaque again for the second.
        Assert.Equal(1f, Game.Main.midLevelLab.color.a);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void ALevelEndBelowTheTargetRetriesFromTheLevelsStartScore()
    {
        Game.SignIn();
        Paint((r, c) => (r + c) % 2 == 0 ? "red" : "blue");
        // Removing the yellow pair from the top row leaves every other tile where it was, so the
        // checkerboard has no group left and the level ends with 98 tiles.
        Grid.StarList[0, 0].gameObject.tag = "yellow";
        Grid.StarList[0, 1].gameObject.tag = "yellow";

        Tap(0, 0);
        Assert.Equal("20", Game.Main.curScoreText.text);
        FrameDriver.Run(5f);

        Assert.Equal("98", Game.Main.endLeaveNumLab.text);
        // The bonus formula goes below zero for 98 tiles (2000 - 98 * 20 * 98), and the label is
        // expected to show 0.
        Assert.Equal("0", Game.Main.rewardNumLab.text);
        // The level end is expected to restore the score to the level's start score, 0, keeping
        // level 1 and leaving no saved cur_lv.
        Assert.Equal(0, Grid.score);
        Assert.Equal(1, Grid.lv);
        Assert.Equal("0", Game.Main.curScoreText.text);
        Assert.False(PlayerPrefs.HasKey("cur_lv"));
        Assert.Equal(0, Game.Errors);
    }
}
