/*
 * Unit tests of the board rules in GameLogicMatchThree. Each test builds a small board from rows
 * of letters, then checks how runs are found and grouped, how locked or moving pieces are left
 * out, which neighbour moves are allowed, how a swap is tried, how a hint is found and how cell
 * colours are checked against their pieces. Board sets both each cell's colour and a new piece
 * linked to that cell, so the grid and the pieces agree until a test changes one of them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The board rules of GameLogicMatchThree, as BunTableController calls them.</summary>
public class BoardRulesTest : EngineTest
{
    /// <summary>A board from rows written top row first: a letter is a colour (A = 0) with a piece on it.</summary>
    static GameLogicMatchThree Board(params string[] rows)
    {
        GameLogicMatchThree logic = new GameLogicMatchThree();
        // Width comes from the first row and height from the row count; a row shorter than the
        // first would throw, since x runs to rows[0].Length.
        logic.GameSizeDefine = new GameSizeItem(rows[0].Length, rows.Length, 100f, 1f, 5);
        for (int y = 0; y < rows.Length; y++)
        {
            for (int x = 0; x < rows[0].Length; x++)
            {
                // Rows are read bottom-up, so y = 0 is the last string. For example, Board("AB",
                // "CD") puts C at (0,0) and A at (0,1).
                char c = rows[rows.Length - 1 - y][x];
                // A dot leaves the cell as the grid made it, with no piece.
                if (c == '.')
                {
                    continue;
                }
                GridCell cell = logic.GameGrid[x, y];
                // The colour is the letter's offset from 'A' ('C' gives 2). It is written to the
                // cell and to the piece so the two agree.
                cell.BunType = (BunColour)(c - 'A');
                cell.Bun = new GameObject("bun").AddComponent<SpriteBun>();
                cell.Bun.bunType = c - 'A';
                cell.Bun.Cell = cell;
            }
        }
        return logic;
    }

    static List<MatchItemData> Matches(GameLogicMatchThree logic)
    {
        // GetMatchList returns a collection keyed per match; only its values are used, cast to
        // MatchItemData.
        return logic.GetMatchList(logic.GameGrid).Values.Cast<MatchItemData>().ToList();
    }

    static SpriteBun Bun(GameLogicMatchThree logic, int x, int y)
    {
        return logic.GameGrid[x, y].Bun;
    }

    [Fact]
    public void NewTableHasNoLineAndNoColourOffTheBoard()
    {
        GameLogicMatchThree logic = new GameLogicMatchThree();
        logic.GameSizeDefine = new GameSizeItem(7, 7, 100f, 1f, 3);
        logic.InitTableBunTypes();

        // The whole maximum grid is scanned: cells outside the 7×7 board must stay BunTypeUnknown,
        // and cells inside must hold colours 0 to 2.
        for (int x = 0; x < Const.MAX_COLS_COUNT; x++)
        {
            for (int y = 0; y < Const.MAX_ROWS_COUNT; y++)
            {
                BunColour c = logic.GameGrid[x, y].BunType;
                if (x >= 7 || y >= 7)
                {
                    Assert.Equal(BunColour.BunTypeUnknown, c);
                    continue;
                }
                Assert.InRange((int)c, 0, 2);
                // Looking only two cells left and two cells down still catches every run of three
                // once, because the scan reaches each run's last cell.
                Assert.False(x >= 2 && logic.GameGrid[x - 1, y].BunType == c && logic.GameGrid[x - 2, y].BunType == c);
                Assert.False(y >= 2 && logic.GameGrid[x, y - 1].BunType == c && logic.GameGrid[x, y - 2].BunType == c);
            }
        }
    }

    [Fact]
    public void RunsAreSortedByLengthWithTheirCentre()
    {
        // The top row (y = 4) has A at x 0 to 4, which is a run of five centred on (2,4). Column x
        // = 5 has B from y = 1 to 4, which is a run of four. The bottom row has B at x 0 to 2,
        // which is a run of three centred on (1,0).
        GameLogicMatchThree logic = Board(
            "AAAAAB",
            "CDCDCB",
            "DCDCDB",
            "CDCDCB",
            "BBBDCD");
        List<MatchItemData> items = Matches(logic);

        Assert.Equal(3, items.Count);
        MatchItemData five = items.Single(i => i.itemType == MatchType.Match5);
        Assert.True(five.isHorizontal);
        Assert.Equal(5, five.hashBun.Count);
        Assert.Same(Bun(logic, 2, 4), five.bunCenter);
        MatchItemData four = items.Single(i => i.itemType == MatchType.Match4);
        Assert.False(four.isHorizontal);
        // hashBun is keyed by "x,y", so "5,4" is the top piece of the vertical run.
        Assert.Same(Bun(logic, 5, 4), four.hashBun["5,4"]);
        MatchItemData three = items.Single(i => i.itemType == MatchType.Match3);
        Assert.Same(Bun(logic, 1, 0), three.bunCenter);
    }

    [Fact]
    public void CrossingRunsMakeOneCrossCentredOnTheSharedPiece()
    {
        // Column x = 0 and the bottom row both hold three A's and share (0,0), giving one cross of
        // 5 pieces instead of two runs.
        GameLogicMatchThree logic = Board(
            "ABC",
            "ACB",
            "AAA");
        MatchItemData cross = Matches(logic).Single();

        Assert.Equal(MatchType.MatchCross, cross.itemType);
        Assert.Equal(5, cross.hashBun.Count);
        Assert.Same(Bun(logic, 0, 0), cross.bunCenter);

        // Two rows of A joined by column x = 0 chain into a single cross: 3 + 3 + 3 pieces minus
        // the 2 shared corners gives 7.
        MatchItemData chained = Matches(Board("AAA", "ABC", "AAA")).Single();
        Assert.Equal(MatchType.MatchCross, chained.itemType);
        Assert.Equal(7, chained.hashBun.Count);
    }

    [Fact]
    public void LockedOrMovingCellsAreNotMatched()
    {
        GameLogicMatchThree logic = Board("AAAB");
        // Locking the cells of the one run (x 0 to 2) must leave the B at x = 3 unlocked and make
        // the run unmatchable.
        logic.LockCellWithMatchList(logic.GetMatchList(logic.GameGrid));
        Assert.True(logic.IsLockedCellByXY(0, 0));
        Assert.False(logic.IsLockedCellByXY(3, 0));
        Assert.Empty(Matches(logic));

        GameLogicMatchThree moving = Board("BAAA");
        // A moving piece at x = 2 breaks the run of A's at x 1 to 3, so nothing matches.
        Bun(moving, 2, 0).IsMoving = true;
        Assert.Empty(Matches(moving));
    }

    [Fact]
    public void OnlyUnlockedNeighboursMayMove()
    {
        GameLogicMatchThree logic = Board(
            "AB",
            "CD");
        // Right and up neighbours may swap; the diagonal (1,1) may not.
        Assert.True(logic.CanMoveByAandB(Bun(logic, 0, 0), Bun(logic, 1, 0)));
        Assert.True(logic.CanMoveByAandB(Bun(logic, 0, 0), Bun(logic, 0, 1)));
        Assert.False(logic.CanMoveByAandB(Bun(logic, 0, 0), Bun(logic, 1, 1)));

        // Locking the target cell alone forbids the swap.
        logic.GameGrid[1, 0].IsLocked = true;
        Assert.False(logic.CanMoveByAandB(Bun(logic, 0, 0), Bun(logic, 1, 0)));
    }

    [Fact]
    public void SwapIsTestedWithoutChangingTheGrid()
    {
        // The top row is "AABA". Swapping the B at (2,1) with the A below it would give AAAA, so
        // the swap is allowed; the grid types afterwards show it was only tried.
        GameLogicMatchThree logic = Board("AABA", "CCAC");
        SpriteBun b = Bun(logic, 2, 1);
        b.TargetBun = Bun(logic, 2, 0);
        Assert.True(logic.IsCanSwap(b));
        Assert.Equal(BunColour.BunTypeB, logic.GameGrid[2, 1].BunType);
        Assert.Equal(BunColour.BunTypeA, logic.GameGrid[2, 0].BunType);

        // Swapping the A at (0,1) with the C below it forms no run in either row or column, so it
        // is refused.
        SpriteBun a = Bun(logic, 0, 1);
        a.TargetBun = Bun(logic, 0, 0);
        Assert.False(logic.IsCanSwap(a));
    }

    [Fact]
    public void TipFindsAMoveOrNone()
    {
        GameLogicMatchThree logic = Board(
            "ABC",
            "BAB",
            "ACA");
        // The hint piece carries its partner in TargetBun, and that pair must be a legal swap that
        // makes a run.
        SpriteBun tip = logic.GetEduTipFast();
        Assert.NotNull(tip);
        Assert.True(logic.CanMoveByAandB(tip, tip.TargetBun));
        Assert.True(logic.IsCanSwap(tip));
        // Both hint methods must pick the same piece on this board.
        Assert.Same(tip, logic.GetOneTipFast());

        // A 2×2 board of four colours has no move, so the hint is null.
        Assert.Null(Board("AB", "CD").GetOneTipFast());
    }

    [Fact]
    public void TypesAreCheckedAgainstThePiecesAndRepaired()
    {
        GameLogicMatchThree logic = Board("AB");
        Assert.True(logic.CheckTableBunTypesAndRepairTypes(false));

        // This changes only the piece, so the cell (A) and its piece (3) now disagree.
        Bun(logic, 0, 0).bunType = 3;
        Assert.False(logic.CheckTableBunTypesAndRepairTypes(false));
        // With false the mismatch is reported but the cell keeps A.
        Assert.Equal(BunColour.BunTypeA, logic.GameGrid[0, 0].BunType);
        // With true it still reports the mismatch, but copies the piece's type into the cell (D),
        // after which the check passes.
        Assert.False(logic.CheckTableBunTypesAndRepairTypes(true));
        Assert.Equal(BunColour.BunTypeD, logic.GameGrid[0, 0].BunType);
        Assert.True(logic.CheckTableBunTypesAndRepairTypes(false));
    }
}
