/*
 * Handles a star click: it clears the same-colour group when it has at least two stars, then
 * compacts the board. UpdateUD drops stars down into gaps in each column and reports the columns
 * that became fully empty. UpdateLR then shifts the remaining columns left over those empty ones.
 * The board is GameManager's StarList, indexed [row, col]; row 0 is at the top because SetPos
 * places higher rows lower on screen. Each moved Star's own row and col are updated to match its
 * new cell.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 *星星管理类
 */
public class StarManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, and Star's click handler calls through it.
    /// </summary>
    public static StarManager instance;

    private void Awake()
    {
        instance = this;
    }

    /**
     * 销毁相同颜色的星星
     */
    public void DesSameColorStar(Star selectStar)
    {
        List<Star> cleardStartList = StarDataManager.GetInstance().getBlocksInSameColor(selectStar);
        int score = cleardStartList.Count;
        // A lone star (count 1) clears nothing and gives no score.
        if (cleardStartList.Count > 1)
        {
            for (int i = 0; i < cleardStartList.Count; i++)
            {
                // The cell is nulled before the compaction below, so UpdateUD sees the gap
                // straight away.
                GameManager.GetInstance().StarList[cleardStartList[i].row, cleardStartList[i].col] = null;
                cleardStartList[i].Clear();
            }



            // Group size picks the combo level: 11 or more gives 2, 8–10 gives 1, 6–7 gives 0, and
            // 2–5 gives none. For example, 9 stars gives level 1.
            if (cleardStartList.Count > 10)
            {
                EventBus.GetInstance().Emit("--refresh-des-state--", 2);
                AudioCtrl.GetInstance().PlayComboAudio(2);
            }
            else if (cleardStartList.Count > 7)
            {
                AudioCtrl.GetInstance().PlayComboAudio(1);

                EventBus.GetInstance().Emit("--refresh-des-state--", 1);
            }
            else if (cleardStartList.Count > 5)
            {
                EventBus.GetInstance().Emit("--refresh-des-state--", 0);
                AudioCtrl.GetInstance().PlayComboAudio(0);
            }

            //更新上下
            List<int> nullColumn = UpdateUD();
            //更新左右
            UpdateLR(nullColumn);

            //刷新分数
            EventBus.GetInstance().Emit("--refresh-score--", score);
        }
    }

    /**
     * 上下移动星星
     */
    public List<int> UpdateUD()
    {
        List<int> nullColumn = new List<int>();
        for (int col = 0; col < GameManager.GetInstance().MAX_COL; col++)
        {
            int count = 0;
            // The scan runs bottom-up, counting empty cells, and each star drops by the empties
            // found below it. Example: star at row 0, null at 1, star at 2, nulls at 3 and 4; the
            // row-2 star moves to row 4 and the row-0 star to row 3.
            for (int row = GameManager.GetInstance().MAX_ROW - 1; row >= 0; row--)
            {
                Star currentStar = StarDataManager.GetInstance().LookupStar(GameManager.GetInstance().StarList, row, col);
                if (currentStar == null)
                {
                    count++;
                    continue;
                }
                else
                {
                    if (count != 0)
                    {
                        currentStar.row += count;
                        currentStar.SetPos();
                        // The new cell is written before the old one is cleared; they differ
                        // because count is nonzero.
                        GameManager.GetInstance().StarList[currentStar.row, col] = currentStar;
                        GameManager.GetInstance().StarList[currentStar.row - count, col] = null;
                    }
                }
            }

            // Every row was empty, so the whole column is gone.
            if (count == GameManager.GetInstance().MAX_ROW)
            {
                nullColumn.Add(col);
            }
        }
        return nullColumn;
    }

    /**
     * 左右移动星星
     */
    public void UpdateLR(List<int> nullColumn)
    {
        // count is the number of empty columns seen so far, and each later column shifts left by
        // that many. Example: nullColumn {1,3} moves column 2 to 1 and column 4 to 2.
        int count = 0;
        for (int col = 0; col < GameManager.GetInstance().MAX_COL; col++)
        {
            if (nullColumn.Contains(col))
            {
                count++;
            }
            else
            {
                if (count != 0)
                {
                    for (int row = GameManager.GetInstance().MAX_ROW - 1; row >= 0; row--)
                    {
                        Star currentStar = StarDataManager.GetInstance().LookupStar(GameManager.GetInstance().StarList, row, col);
                        if (currentStar != null)
                        {
                            currentStar.col -= count;
                            currentStar.SetPos();
                            // Columns go in ascending order, so the target column is already empty
                            // or already moved.
                            GameManager.GetInstance().StarList[row, currentStar.col] = currentStar;
                            GameManager.GetInstance().StarList[row, currentStar.col + count] = null;
                        }
                    }
                }
            }
        }
    }
}
