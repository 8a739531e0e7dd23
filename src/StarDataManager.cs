/*
 * Finds the connected group of same-colour stars around a clicked star by a recursive flood fill
 * over GameManager's StarList grid. Stars match when their GameObject tags are equal, and the
 * search goes up, down, left and right. The singleton's two list fields are replaced on each
 * getBlocksInSameColor call. The result always contains the selected star itself, so an isolated
 * star gives a group of one.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 *星星数据
 */
public class StarDataManager
{
    private static StarDataManager instance;
    public List<Star> currentStarList;
    public List<Star> cleardStartList;


    public static StarDataManager GetInstance()
    {
        if (instance == null)
        {
            instance = new StarDataManager();
        }
        return instance;
    }

    /*
        获取相同颜色
     */
    public List<Star> getBlocksInSameColor(Star selectedBlock)
    {
        // Fresh lists keep earlier searches out of this one; cleardStartList also serves as the
        // visited set.
        currentStarList = new List<Star>();
        cleardStartList = new List<Star>();
        checkFourSides(selectedBlock);

        return cleardStartList;

    }

    /**
     *检查上下左右相同颜色的节点
     */
    void checkFourSides(Star star)
    {
        // Skipping visited stars ends the recursion; otherwise two matching neighbours would call
        // each other forever. Contains is a linear scan, so a group of n stars costs about n²
        // checks.
        if (isChecked(star))
        {
            return;
        }

        currentStarList.Add(star);
        cleardStartList.Add(star);
        checkUp(star);
        checkDown(star);
        checkLeft(star);
        checkRight(star);
    }

    /**
     * 如果已经检验过星星
     */
    public bool isChecked(Star star)
    {
        if (cleardStartList.Contains(star))
        {
            return true;
        }

        return false;
    }


    /**
     * 检查上方
     */
    public void checkUp(Star star)
    {
        if (star.row - 1 < 0) return;

        Star upStar = GameManager.GetInstance().StarList[star.row - 1, star.col];
        // A null cell has been cleared and ends the search in that direction, as does a different
        // tag.
        if (upStar == null || upStar.gameObject.tag != star.gameObject.tag) return;
        checkFourSides(upStar);
    }


    /**
     * 检查下方
     */
    public void checkDown(Star star)
    {
        if (star.row + 1 >= GameManager.GetInstance().MAX_ROW) return;

        Star downStar = GameManager.GetInstance().StarList[star.row + 1, star.col];
        if (downStar == null || downStar.gameObject.tag != star.gameObject.tag) return;
        checkFourSides(downStar);
    }

    /**
     * 检查左方
     */
    public void checkLeft(Star star)
    {
        if (star.col - 1 < 0) return;

        Star leftStar = GameManager.GetInstance().StarList[star.row, star.col - 1];
        if (leftStar == null || leftStar.gameObject.tag != star.gameObject.tag) return;
        checkFourSides(leftStar);
    }


    /**
     * 检查右方
     */
    public void checkRight(Star star)
    {
        if (star.col + 1 >= GameManager.GetInstance().MAX_COL) return;

        Star rightStar = GameManager.GetInstance().StarList[star.row, star.col + 1];
        if (rightStar == null || rightStar.gameObject.tag != star.gameObject.tag) return;
        checkFourSides(rightStar);
    }

    /// <summary>
    /// There is no bounds check, so row and col must lie inside the array.
    /// </summary>
    public Star LookupStar(Star[,] stars, int row, int col)
    {
        if (stars[row, col] != null)
        {
            return stars[row, col];
        }
        else
        {
            return null;
        }
    }
}
