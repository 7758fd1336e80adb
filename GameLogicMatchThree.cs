using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 三消规则：棋盘数据、发色、查找连线和可走的一步
/// </summary>
public class GameLogicMatchThree
{
    // 棋盘，12 x 12个棋格，只有GameSizeDefine的列数和行数部分在用
    private GridCell[,] gameGrid = new GridCell[Const.MAX_COLS_COUNT, Const.MAX_ROWS_COUNT];
    private GameSizeItem gameSizeDefine = new GameSizeItem();

    /// <summary>
    /// Hashes the string keys the same way in every run, so that with the same random numbers the
    /// matches are handled in the same order.
    /// </summary>
    private class FixedKeyComparer : IEqualityComparer
    {
        bool IEqualityComparer.Equals(object a, object b)
        {
            return a.Equals(b);
        }

        public int GetHashCode(object key)
        {
            int hash = 0;
            foreach (char c in key.ToString())
            {
                hash = hash * 31 + c;
            }
            return hash;
        }
    }

    private static readonly FixedKeyComparer keyComparer = new FixedKeyComparer();

    public GameLogicMatchThree()
    {
        for (int x = 0; x < Const.MAX_COLS_COUNT; x++)
        {
            for (int y = 0; y < Const.MAX_ROWS_COUNT; y++)
            {
                gameGrid[x, y] = new GridCell(x, y);
            }
        }
    }

    public GridCell[,] GameGrid
    {
        get { return gameGrid; }
    }

    public GameSizeItem GameSizeDefine
    {
        get { return gameSizeDefine; }
        set { gameSizeDefine = value; }
    }

    /// <summary>
    /// Deals a random colour to every board cell so that no line of three stands; cells off the
    /// board get no colour. A rebuild deals the same way.
    /// </summary>
    public void InitTableBunTypes(bool isRebuild = false)
    {
        for (int y = 0; y < Const.MAX_ROWS_COUNT; y++)
        {
            for (int x = 0; x < Const.MAX_COLS_COUNT; x++)
            {
                gameGrid[x, y].BunType = BunColour.BunTypeUnknown;
                if (!IsOnBoard(x, y))
                {
                    continue;
                }
                // Cells are dealt left to right and upwards, so only the two to the left and the
                // two below can complete a line with this one.
                BunColour colour;
                do
                {
                    colour = (BunColour)Random.Range(0, gameSizeDefine.bunTypeCount);
                } while ((IsColourAt(x - 1, y, colour) && IsColourAt(x - 2, y, colour)) ||
                         (IsColourAt(x, y - 1, colour) && IsColourAt(x, y - 2, colour)));
                gameGrid[x, y].BunType = colour;
            }
        }
    }

    /// <summary>
    /// Every horizontal and vertical run of three or more matchable cells of one colour. Runs that
    /// share a cell make one MatchCross centred on the shared piece; a lone run is Match3, Match4
    /// or Match5 centred on its middle piece. Keys are strings, hashBun maps "x,y" to the piece.
    /// </summary>
    public Hashtable GetMatchList(GridCell[,] grid)
    {
        List<List<GridCell>> runs = new List<List<GridCell>>();
        int cols = grid.GetLength(0);
        int rows = grid.GetLength(1);
        for (int y = 0; y < rows; y++)
        {
            List<GridCell> line = new List<GridCell>();
            for (int x = 0; x < cols; x++)
            {
                line.Add(grid[x, y]);
            }
            AddRuns(runs, line);
        }
        int horizontalCount = runs.Count;
        for (int x = 0; x < cols; x++)
        {
            List<GridCell> line = new List<GridCell>();
            for (int y = 0; y < rows; y++)
            {
                line.Add(grid[x, y]);
            }
            AddRuns(runs, line);
        }

        // 有公共棋格的连线合为一组，组号取组内最小的序号
        int[] group = new int[runs.Count];
        for (int i = 0; i < runs.Count; i++)
        {
            group[i] = i;
        }
        for (int i = 0; i < runs.Count; i++)
        {
            for (int j = i + 1; j < runs.Count; j++)
            {
                if (null != SharedCell(runs[i], runs[j]))
                {
                    int from = Mathf.Max(group[i], group[j]), to = Mathf.Min(group[i], group[j]);
                    for (int k = 0; k < runs.Count; k++)
                    {
                        if (group[k] == from)
                        {
                            group[k] = to;
                        }
                    }
                }
            }
        }

        Hashtable hash = new Hashtable(keyComparer);
        for (int i = 0; i < runs.Count; i++)
        {
            if (group[i] != i)
            {
                continue;
            }
            MatchItemData item = new MatchItemData();
            item.hashBun = new Hashtable(keyComparer);
            item.isHorizontal = i < horizontalCount;
            List<GridCell> first = runs[i];
            item.bunCenter = first[first.Count / 2].Bun;
            int members = 0;
            for (int j = i; j < runs.Count; j++)
            {
                if (group[j] != i)
                {
                    continue;
                }
                members++;
                GridCell shared = SharedCell(first, runs[j]);
                if (j != i && null != shared && members == 2)
                {
                    item.bunCenter = shared.Bun;
                }
                foreach (GridCell cell in runs[j])
                {
                    item.hashBun[cell.x + "," + cell.y] = cell.Bun;
                }
            }
            if (members > 1)
            {
                item.itemType = MatchType.MatchCross;
            }
            else if (first.Count == 3)
            {
                item.itemType = MatchType.Match3;
            }
            else if (first.Count == 4)
            {
                item.itemType = MatchType.Match4;
            }
            else
            {
                item.itemType = MatchType.Match5;
            }
            hash[(item.isHorizontal ? "H" : "V") + first[0].x + "," + first[0].y] = item;
        }
        return hash;
    }

    // 一行或一列中连续三个以上同色且可消的棋格
    private void AddRuns(List<List<GridCell>> runs, List<GridCell> line)
    {
        int start = 0;
        for (int i = 1; i <= line.Count; i++)
        {
            bool sameRun = i < line.Count && IsMatchable(line[i]) && IsMatchable(line[start]) &&
                           line[i].BunType == line[start].BunType;
            if (sameRun)
            {
                continue;
            }
            if (i - start >= 3 && IsMatchable(line[start]))
            {
                runs.Add(line.GetRange(start, i - start));
            }
            start = i;
        }
    }

    // 有颜色、未锁定、棋子就位不在移动
    private bool IsMatchable(GridCell cell)
    {
        return cell.BunType != BunColour.BunTypeUnknown && !cell.IsLocked && null != cell.Bun && !cell.Bun.IsMoving;
    }

    private GridCell SharedCell(List<GridCell> a, List<GridCell> b)
    {
        foreach (GridCell cell in a)
        {
            if (b.Contains(cell))
            {
                return cell;
            }
        }
        return null;
    }

    public void LockCellWithMatchList(Hashtable hash)
    {
        foreach (MatchItemData item in hash.Values)
        {
            foreach (SpriteBun bun in item.hashBun.Values)
            {
                gameGrid[bun.Cell.x, bun.Cell.y].IsLocked = true;
            }
        }
    }

    public bool IsLockedCellByXY(int x, int y)
    {
        return gameGrid[x, y].IsLocked;
    }

    /// <summary>
    /// Two pieces may be swapped when they are neighbours in a row or a column (not diagonal) and
    /// both cells are on the board, coloured and unlocked.
    /// </summary>
    public bool CanMoveByAandB(SpriteBun a, SpriteBun b)
    {
        if (null == a || null == b || null == a.Cell || null == b.Cell)
        {
            return false;
        }
        if (Mathf.Abs(a.Cell.x - b.Cell.x) + Mathf.Abs(a.Cell.y - b.Cell.y) != 1)
        {
            return false;
        }
        return IsMovable(gameGrid[a.Cell.x, a.Cell.y]) && IsMovable(gameGrid[b.Cell.x, b.Cell.y]);
    }

    private bool IsMovable(GridCell cell)
    {
        return IsOnBoard(cell.x, cell.y) && cell.BunType != BunColour.BunTypeUnknown && !cell.IsLocked;
    }

    /// <summary>
    /// True when exchanging the colours of bun's cell and its TargetBun's cell makes a line. The
    /// grid is left as it was.
    /// </summary>
    public bool IsCanSwap(SpriteBun bun)
    {
        if (null == bun || null == bun.TargetBun || null == bun.Cell || null == bun.TargetBun.Cell)
        {
            return false;
        }
        return IsLineBySwap(gameGrid[bun.Cell.x, bun.Cell.y], gameGrid[bun.TargetBun.Cell.x, bun.TargetBun.Cell.y]);
    }

    private bool IsLineBySwap(GridCell a, GridCell b)
    {
        BunColour t = a.BunType;
        a.BunType = b.BunType;
        b.BunType = t;
        bool bRet = IsLineAt(a) || IsLineAt(b);
        b.BunType = a.BunType;
        a.BunType = t;
        return bRet;
    }

    // 经过此棋格的横向或纵向同色连线是否达到三个（锁定的棋格不算）
    private bool IsLineAt(GridCell cell)
    {
        BunColour c = cell.BunType;
        if (c == BunColour.BunTypeUnknown)
        {
            return false;
        }
        return CountSame(cell, -1, 0, c) + CountSame(cell, 1, 0, c) >= 2 ||
               CountSame(cell, 0, -1, c) + CountSame(cell, 0, 1, c) >= 2;
    }

    private int CountSame(GridCell cell, int dx, int dy, BunColour c)
    {
        int n = 0;
        int x = cell.x + dx, y = cell.y + dy;
        while (IsColourAt(x, y, c) && !gameGrid[x, y].IsLocked)
        {
            n++;
            x += dx;
            y += dy;
        }
        return n;
    }

    private bool IsColourAt(int x, int y, BunColour c)
    {
        return IsOnBoard(x, y) && gameGrid[x, y].BunType == c;
    }

    private bool IsOnBoard(int x, int y)
    {
        return x >= 0 && y >= 0 && x < gameSizeDefine.columns && y < gameSizeDefine.rows;
    }

    /// <summary>
    /// A piece whose swap with its right or upper neighbour makes a line, or null when the board
    /// has no move.
    /// </summary>
    public SpriteBun GetOneTipFast()
    {
        GridCell target;
        GridCell cell = FindTip(out target);
        return null == cell ? null : cell.Bun;
    }

    /// <summary>
    /// The same as GetOneTipFast, with the neighbour to swap with set as the piece's TargetBun.
    /// </summary>
    public SpriteBun GetEduTipFast()
    {
        GridCell target;
        GridCell cell = FindTip(out target);
        if (null == cell)
        {
            return null;
        }
        cell.Bun.TargetBun = target.Bun;
        return cell.Bun;
    }

    private GridCell FindTip(out GridCell target)
    {
        for (int x = 0; x < gameSizeDefine.columns; x++)
        {
            for (int y = 0; y < gameSizeDefine.rows; y++)
            {
                GridCell cell = gameGrid[x, y];
                GridCell[] neighbours = { x + 1 < gameSizeDefine.columns ? gameGrid[x + 1, y] : null,
                                          y + 1 < gameSizeDefine.rows ? gameGrid[x, y + 1] : null };
                foreach (GridCell other in neighbours)
                {
                    if (null != other && IsMovable(cell) && IsMovable(other) && null != cell.Bun && null != other.Bun &&
                        IsLineBySwap(cell, other))
                    {
                        target = other;
                        return cell;
                    }
                }
            }
        }
        target = null;
        return null;
    }

    /// <summary>
    /// True when every board cell's colour equals its piece's bunType; pieces cycling as bombs are
    /// left out. With repair, a cell that differs takes its piece's type.
    /// </summary>
    public bool CheckTableBunTypesAndRepairTypes(bool repair)
    {
        bool bRet = true;
        for (int x = 0; x < gameSizeDefine.columns; x++)
        {
            for (int y = 0; y < gameSizeDefine.rows; y++)
            {
                SpriteBun bun = gameGrid[x, y].Bun;
                if (null == bun || bun.IsRandType || (int)gameGrid[x, y].BunType == bun.bunType)
                {
                    continue;
                }
                bRet = false;
                if (repair)
                {
                    gameGrid[x, y].BunType = (BunColour)bun.bunType;
                }
            }
        }
        return bRet;
    }
}
