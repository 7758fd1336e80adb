/*
 * Plays the game scene through the host from the first move to the end of a game. StartGame loads
 * the scene in a chosen mode, and Paint overwrites the settled board with a known colour layout.
 * Run then sends swaps, drags, taps, clicks, keys and waits, after which the test reads the board
 * dump, the label dump, the score and the state of each piece. Coordinates are x, y with row 0 at
 * the bottom, but board dumps and Paint arguments list rows top first, so the last string is row
 * 0. HasMove, together with HasLineOfThree, checks a hinted piece independently of the game's own
 * move search. Many steps rely on the waits being long enough for falls and animations to finish
 * before the next command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A game played through the host, from the first swap to its end.</summary>
public class PlayTest : EngineTest
{
    // A 5 x 5 classic board with no line, top row first; its one move is at the top left.
    static readonly string[] Plain = { "ABADE", "CAEAB", "EABCD", "BCDEA", "DEABC" };

    void StartGame(int mode)
    {
        StartHost();
        // Mode 1 is the time-attack game and mode 0 the classic one; mode 2 gets a base score of
        // 20 per piece and the others 10.
        LoadingController.paramInt = mode;
        LoadingController.score = mode == 2 ? 20 : 10;
        // The 1.5 s wait lets the scene load and the board settle before a test paints over it.
        Run("scene EasyClixClassic", "wait 1.5");
    }

    static GridCell Cell(int x, int y)
    {
        return BunTableController.Instance.GetCellByXy(x, y);
    }

    /// <summary>
    /// Walks the board column by column and bottom to top, using the loaded board's column count
    /// and the static row count.
    /// </summary>
    static IEnumerable<GridCell> Cells()
    {
        for (int x = 0; x < BunTableController.Instance.normalGridColumnCount; x++)
        {
            for (int y = 0; y < BunTableController.normalGridRowCount; y++)
            {
                yield return Cell(x, y);
            }
        }
    }

    /// <summary>Gives the settled board these colours (rows top first, A = colour 0), cell and piece alike.</summary>
    static void Paint(params string[] rows)
    {
        for (int y = 0; y < rows.Length; y++)
        {
            for (int x = 0; x < rows[y].Length; x++)
            {
                // Rows are given top first, so row y reads rows[Length - 1 - y]; with five rows, y
                // = 0 is rows[4]. Both the cell's colour and its piece's sprite are set, because
                // tests compare the two.
                int colour = rows[rows.Length - 1 - y][x] - 'A';
                Cell(x, y).BunType = (BunColour)colour;
                Cell(x, y).Bun.SetBunTypeTo(colour);
            }
        }
    }

    /// <summary>Whether the piece at x, y (row 0 at the bottom) makes a line when swapped with a neighbour.</summary>
    static bool HasMove(string[] rows, int x, int y)
    {
        // Works on a copy of the rows, so swapping in place leaves the caller's strings untouched,
        // and turns y into a top-first row index.
        char[][] grid = rows.Select(r => r.ToCharArray()).ToArray();
        int row = rows.Length - 1 - y;
        foreach (var (dx, dy) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
        {
            // dy points up the board, so it is subtracted from the top-first row index.
            int nx = x + dx, ny = row - dy;
            if (nx < 0 || ny < 0 || ny >= grid.Length || nx >= grid[ny].Length)
            {
                continue;
            }
            (grid[row][x], grid[ny][nx]) = (grid[ny][nx], grid[row][x]);
            bool line = HasLineOfThree(grid.Select(r => new string(r)).ToArray());
            (grid[row][x], grid[ny][nx]) = (grid[ny][nx], grid[row][x]);
            if (line)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Runs frames until done() holds, for at most two seconds.</summary>
    static void FramesUntil(Func<bool> done)
    {
        // At most 120 frames are run, and done is checked before each one, so a condition that
        // already holds costs no frames.
        for (int i = 0; i < 120 && !done(); i++)
        {
            EngineHost.Frame();
        }
    }

    static ulong Score
    {
        get { return UserDataController.Instance.CurrentGameScore; }
    }

    [Fact]
    public void SwapMakingALineScoresAndRefills()
    {
        StartGame(0);
        // The bottom row becomes EDADC; swapping its A at (2, 0) with the D above gives EDDDC, a
        // line of three D worth 10 × 3 = 30 in mode 0.
        Paint(Plain[0], Plain[1], Plain[2], Plain[3], "EDADC");
        Run("swap 2 0 2 1", "wait 0.4");
        Assert.Equal(30UL, Score);
        // Once the three D are cleared, each of those columns drops by one: C, A and E from row 1
        // land in row 0, giving ECAEC.
        Assert.Equal("ECAEC", Rows(Run("board"))[4]);

        Run("wait 1.5");
        // After the refill the dump has no '.' (an empty cell), and the score label shows the
        // stored score.
        Assert.DoesNotContain('.', Run("board"));
        Assert.Contains("Label-ScoreNumber=" + Score, Run("show"));
        Assert.True(BunTableController.Instance.IsQuieted());

        // The pooled pop-up that showed +30 shows a doubled score alone.
        BunLabelBarController.Instance.AddScoreLabel(Vector3.zero, 60, 0, true);
        Assert.Contains("LabelScore(Clone)=+30X2\n", Run("show").Replace("\r", ""));
    }

    [Fact]
    public void SwapMakingNoLineGoesBack()
    {
        StartGame(0);
        Paint(Plain);
        // Plain's bottom row DEABC swapped at x = 3 and 4 gives DEACB, which has no line.
        SpriteBun a = Cell(3, 0).Bun, b = Cell(4, 0).Bun;
        Vector3 home = a.transform.position;
        Run("swap 3 0 4 0", "wait 0.1");
        // After 0.1 s the piece is still on its way out.
        Assert.True(a.IsMoving);
        Run("wait 0.5");

        // After 0.6 s in all, the colours, the cell owners and the positions are as before, no
        // score is given, and each piece's sprite again starts with its own colour letter.
        Assert.Equal(Plain, Rows(Run("board")));
        Assert.Same(a, Cell(3, 0).Bun);
        Assert.Same(b, Cell(4, 0).Bun);
        Assert.True(home == a.transform.position);
        Assert.False(a.IsMoving || b.IsMoving);
        Assert.Equal(0UL, Score);
        Assert.All(new[] { a, b }, p => Assert.StartsWith("bun-" + (char)('A' + p.bunType), p.BunSprite.GetCurrentSpriteDef().name));
    }

    [Fact]
    public void DragSwapsEndingTheGuideAndADiagonalTapMovesTheSelection()
    {
        StartGame(0);
        // A fresh game shows the guide finger.
        Assert.NotNull(GameObject.Find("Finger(Clone)"));
        Paint(Plain[0], Plain[1], Plain[2], Plain[3], "EDADC");
        // Dragging from (2, 1) down to (2, 0) makes the same scoring swap as above, and that move
        // removes both the finger and the guide tip.
        Run("drag 2 1 2 0", "wait 0.5");
        Assert.Equal(30UL, Score);
        Assert.Null(GameObject.Find("Finger(Clone)"));
        Assert.Null(GameObject.Find("GuideTip(Clone)"));

        Run("wait 2");
        ulong before = Score;
        Paint(Plain[0], Plain[1], Plain[2], Plain[3], "EDADC");
        // Tapping (3, 1) and then the diagonal cell (2, 0) moves the selection to (2, 0) without a
        // swap; the third tap, at (2, 1), swaps and scores 30 more.
        Run("cell 3 1", "cell 2 0", "cell 2 1", "wait 0.5");
        Assert.Equal(before + 30UL, Score);
    }

    [Fact]
    public void LinesOfFourAndFiveAndCrossesLeaveSpecialPieces()
    {
        StartGame(0);
        // EDADD swapped at x = 2 gives EDDDD, four D in a row, which leaves an Explode piece at
        // (3, 0) that the dump shows in lower case.
        Paint(Plain[0], Plain[1], Plain[2], Plain[3], "EDADD");
        Run("swap 2 0 2 1", "wait 0.4");
        Assert.Equal(BunEffect.Explode, Cell(3, 0).Bun.Effect);
        Assert.Equal('d', Rows(Run("board"))[4][3]);

        StartGame(0);
        // In the bottom row AABAC, swapping x = 2 and x = 3 gives AAABC. That row of A at x = 0..2
        // meets the column of A at x = 2, rows 0..2, and the shared cell (2, 0) becomes a Cross
        // piece.
        Paint("ABCDE", "CDEAB", "EAACD", "BCAEA", "AABAC");
        Run("swap 2 0 3 0", "wait 0.4");
        Assert.Equal(BunEffect.Cross, Cell(2, 0).Bun.Effect);

        StartGame(0);
        // DDADD swapped at x = 2 gives five D in a row and leaves a bomb (IsRandType) at (2, 0).
        Paint(Plain[0], Plain[1], Plain[2], Plain[3], "DDADD");
        Run("swap 2 0 2 1", "wait 0.4");
        SpriteBun bomb = Cell(2, 0).Bun;
        Assert.True(bomb.IsRandType);
        Run("wait 1.5");
        ulong before = Score;
        // Tapping the bomb spends it and sets moving every piece of its colour and no other, and
        // the score rises by 10 × 12 for each such piece.
        Run("cell 2 0");
        Assert.False(bomb.IsRandType);
        List<SpriteBun> pieces = Cells().Select(c => c.Bun).Where(p => null != p).ToList();
        Assert.All(pieces, p => Assert.Equal(p.bunType == bomb.bunType, p.IsMoving));
        Assert.Equal(before + (ulong)(10 * 12 * pieces.Count(p => p.IsMoving)), Score);
    }

    [Fact]
    public void EffectPiecesClearTheirAreaWhenMatched()
    {
        StartGame(0);
        Paint(Plain[0], Plain[1], Plain[2], Plain[3], "EDADD");
        Run("swap 2 0 2 1", "wait 2");
        // Repainting keeps the Explode effect at (3, 0); the bottom row DEADD swapped at x = 2
        // gives DEDDD, a line that runs through it.
        Paint(Plain[0], Plain[1], Plain[2], "BCDDA", "DEADD");
        Assert.Equal(BunEffect.Explode, Cell(3, 0).Bun.Effect);
        SpriteBun[] block = { Cell(2, 1).Bun, Cell(3, 1).Bun, Cell(4, 1).Bun };
        SpriteBun outside = Cell(1, 1).Bun;
        Run("swap 2 0 2 1");
        // The blast is checked while under way: the row-1 pieces at x = 2..4 move, but (1, 1),
        // outside that span, does not.
        FramesUntil(() => block[1].IsMoving);
        Assert.All(block, p => Assert.True(p.IsMoving));
        Assert.False(outside.IsMoving);

        StartGame(0);
        Paint("ABCDE", "CDEAB", "EAACD", "BCAEA", "AABAC");
        Run("swap 2 0 3 0", "wait 2");
        // The Cross piece stays at (2, 0) in the row AEACB; swapping the E at (1, 0) with the A
        // above gives AAACB, a line through it.
        Paint("ABCDE", "CDEAB", "EABCD", "BADEC", "AEACB");
        Assert.Equal(BunEffect.Cross, Cell(2, 0).Bun.Effect);
        // The cross clears its column (x = 2 at rows 2 and 4) and its row (x = 4 at row 0), but
        // leaves row 1 at x = 0 and x = 4 alone.
        SpriteBun[] cross = { Cell(2, 2).Bun, Cell(2, 4).Bun, Cell(4, 0).Bun };
        SpriteBun[] apart = { Cell(0, 1).Bun, Cell(4, 1).Bun };
        Run("swap 1 0 1 1");
        FramesUntil(() => cross[0].IsMoving);
        Assert.All(cross, p => Assert.True(p.IsMoving));
        Assert.All(apart, p => Assert.False(p.IsMoving));
    }

    [Fact]
    public void ChainedLinesRaiseTheComboLeaveABombAndEarnAHint()
    {
        StartGame(0);
        // Every row starts with a line of three, so clearing them chains to a combo of five: 510
        // points, one more hint dot and a RandCombo8 bomb.
        Paint("BBBDE", "CCCAB", "EAAAD", "BDDDA", "EEEBC");
        Run("wait 0.2");
        Assert.Equal(510UL, Score);
        Assert.Contains("Label-TipCount=....\n", Run("show").Replace("\r", ""));
        Assert.Contains("Label-ComboTip=COMBO+5", Run("show"));
        SpriteBun bomb = Cells().Select(c => c.Bun).Single(p => null != p && p.IsRandType);
        Assert.Equal(RandType.RandCombo8, bomb.MyRandType);

        // Tapped at once: the pieces of the three columns that were still in place are cleared, no others.
        int x = bomb.Cell.x;
        // The bomb clears its own column and two more, two apart: x = 0 gives 0, 2, 4; x = 2 gives
        // 2, 4, 0; x = 4 gives 4, 2, 0.
        int[] columns = x + 4 < 5 ? new[] { x, x + 2, x + 4 } : x + 2 < 5 ? new[] { x, x + 2, x - 2 } : new[] { x, x - 2, x - 4 };
        // Only pieces not already falling are judged, and at least one must lie in another chosen
        // column so that the last check has something to test.
        List<GridCell> still = Cells().Where(c => !c.Bun.IsMoving).ToList();
        Assert.Contains(still, c => c.x != x && columns.Contains(c.x));
        Run("cell " + x + " " + bomb.Cell.y);
        Assert.False(bomb.IsRandType);
        Assert.All(still, c => Assert.Equal(columns.Contains(c.x), c.Bun.IsMoving));
    }

    [Fact]
    public void SpecialPiecesAppearOnlyInTheLastMinute()
    {
        StartGame(0);
        // Two taps on the same cell come before any painting; lines made while most of the time is
        // left must leave no special piece.
        Run("cell 0 0", "cell 0 0", "wait 1");
        for (int round = 0; round < 3; round++)
        {
            Paint("ABCDE", "CCCAB", "EABCD", "BDDDA", "EEEBC");
            Run("wait 2");
            Assert.DoesNotContain(Cells(), c => c.Bun.IsRandType || c.Bun.Effect != BunEffect.Normal);
        }
        // With 50 seconds left, at least one special piece must appear within ten rounds.
        UserDataController.Instance.TimeRemainLength = 50;
        bool special = false;
        for (int round = 0; round < 10 && !special; round++)
        {
            Paint("ABCDE", "CCCAB", "EABCD", "BDDDA", "EEEBC");
            Run("wait 2");
            special = Cells().Any(c => c.Bun.IsRandType || c.Bun.Effect != BunEffect.Normal);
        }
        Assert.True(special);
    }

    [Fact]
    public void HintsArePaidFreeOrABombWhenNoMoveIsLeft()
    {
        StartGame(1);
        // In mode 1 a paid hint spends one dot and pulses exactly one piece, whose scale moves off
        // normal, and HasMove confirms that piece can make a line.
        Run("click Button_GetTip", "wait 0.2");
        Assert.Contains("Label-TipCount=..\n", Run("show").Replace("\r", ""));
        GridCell pulsed = Cells().Single(c => c.Bun.transform.localScale != BunTableController.normalScaleVector3);
        Assert.True(HasMove(Rows(Run("board")), pulsed.x, pulsed.y));

        StartGame(1);
        // Without a request no piece pulses after 5 s, but by 8 s a free hint pulses one movable
        // piece and the dot count is unchanged.
        Run("wait 5");
        Assert.DoesNotContain(Cells(), c => c.Bun.transform.localScale != BunTableController.normalScaleVector3);
        Run("wait 3");
        GridCell free = Cells().Single(c => c.Bun.transform.localScale != BunTableController.normalScaleVector3);
        Assert.True(HasMove(Rows(Run("board")), free.x, free.y));
        Assert.Contains("Label-TipCount=...\n", Run("show").Replace("\r", ""));

        // This six-colour 6 by 6 layout is painted over the board, and within 0.5 s exactly one
        // piece becomes a Randing bomb.
        Paint("ABCDEF", "EFABCD", "CDEFAB", "ABCDEF", "EFABCD", "CDEFAB");
        Run("wait 0.5");
        Assert.Single(Cells(), c => c.Bun.IsRandType && c.Bun.MyRandType == RandType.Randing);
    }

    [Fact]
    public void ScoreIsBaseTimesPiecesTimesComboAndAComboOfFiveEarnsAHint()
    {
        StartGame(2);
        // 20 base × 4 pieces × (combo 2 + 1) × 2 for the doubling flag = 480; 20 × 3 × (4 + 1) =
        // 300; the combo-5 call adds 20 × 3 × 6 = 360 and raises the hint count from 3 to 4.
        Assert.Equal(20 * 4 * 3 * 2, UserDataController.Instance.AddScoreByBunCount(4, 2, true));
        Assert.Equal(20 * 3 * 5, UserDataController.Instance.AddScoreByBunCount(3, 4));
        Assert.Equal(3, UserDataController.Instance.UserTipCount);
        UserDataController.Instance.AddScoreByBunCount(3, 5);
        Assert.Equal(4, UserDataController.Instance.UserTipCount);
        Assert.Equal((ulong)(480 + 300 + 360), Score);
    }

    [Fact]
    public void TimeRunsDownBlinksUnderAnEighthAndEndsTheGame()
    {
        StartGame(0);
        // About four seconds after the scene loads, 175 to 177 seconds remain and the time bar
        // reads 0.98 of full.
        Run("wait 2.5");
        float left = UserDataController.Instance.TimeRemainLength;
        Assert.InRange(left, 175f, 177f);
        Assert.Contains("TimeRemainBar=0.98", Run("show"));

        GameObject bar = GameObject.Find("Foreground");
        // At 20 seconds left, the bar's Foreground carries the blink effect and is no longer
        // white.
        UserDataController.Instance.TimeRemainLength = 20;
        Run("wait 0.3");
        Assert.True(SyvolinEffectByBlinkColor.SyvolinEffectIsColorBlinkedWithObject(bar));
        Assert.NotEqual(Color.white.ToString(), bar.GetComponent<UISlicedSprite>().color.ToString());

        // Once the time is nearly gone, the game fails, the game-over panel shows and the level's
        // audio stops.
        UserDataController.Instance.TimeRemainLength = 0.05f;
        Run("wait 0.5");
        Assert.Equal(PlayStatus.fail, LoadingController.gameStatus);
        Assert.NotNull(GameObject.Find("Panel-GameOver"));
        Assert.False(GameLevelController.Instance.audio.isPlaying);
    }

    [Fact]
    public void TimeOutEndsTheGameWhenOnlyABombIsLeftToPlay()
    {
        StartGame(0);
        Run("cell 0 0", "cell 0 0", "wait 1");
        // On this no-line layout a bomb appears within 0.5 s, and running out of time still fails
        // the game.
        Paint("ABCDE", "CDEAB", "EABCD", "BCDEA", "DEABC");
        Run("wait 0.5");
        Assert.Single(Cells(), c => c.Bun.IsRandType);
        UserDataController.Instance.TimeRemainLength = 0.05f;
        Run("wait 0.5");
        Assert.Equal(PlayStatus.fail, LoadingController.gameStatus);
    }

    [Fact]
    public void StarsCompareTimeLeftWithTimePlayed()
    {
        StartGame(0);
        UserDataController user = UserDataController.Instance;
        // Each case gives time played, time left and stars: 60 % or more of played gives 3, at
        // least 40 % gives 2, less gives 1, and none left gives 0.
        var cases = new[] { (100f, 60f, 3), (100f, 59f, 2), (100f, 40f, 2), (100f, 39f, 1), (100f, 0f, 0) };
        foreach (var (played, left, stars) in cases)
        {
            user.TimeTotalPlayed = played;
            user.TimeRemainLength = left;
            user.SaveUserDataAndLevelStar();
            Assert.Equal(stars, user.GameStar);
        }
    }

    [Fact]
    public void StageClearShowsTheResultSavesItAndStartsTheNextLevel()
    {
        StartGame(0);
        Paint(Plain[0], Plain[1], Plain[2], Plain[3], "EDADC");
        // Setting the score to 2680 before the 30-point swap brings it to 2710, and within 0.5 s
        // the stage-clear panel shows with three stars.
        UserDataController.Instance.CurrentGameScore = 2680;
        Run("swap 2 0 2 1", "wait 0.5");
        Assert.NotNull(GameObject.Find("Panel-StageClear"));
        Run("wait 2");
        string shown = Run("show");
        Assert.Contains("LabelLevelInfo=1", shown);
        Assert.Contains("LabelScoreInfo=2710", shown);
        Assert.Equal("points_star3", GameObject.Find("Grade3").GetComponent<UISprite>().spriteName);
        Assert.Equal(1f, GameObject.Find("LabelScoreInfo").GetComponent<UILabel>().alpha);

        // Next saves the game status and the level entry (2710 points, 3 stars) and starts level 2
        // with a full board, and the test then loads both saves back.
        Run("click Button-StageClear-Next", "wait 1");
        GameStatusSaverLoader status = new GameStatusSaverLoader();
        Assert.True(status.LoadGameStatusFromFile());
        Assert.Equal(2710UL, status.myData.nowScore);
        LevelsData.dataItem saved = new LevelsData(Const.FILE_LEVEL_DATA).GetDataItem(0);
        Assert.Equal(2710UL, saved.score);
        Assert.Equal(3, saved.star);
        shown = Run("show");
        Assert.Contains("status playing", shown);
        Assert.Contains("Label-LevelNumber=2", shown);
        Assert.Contains("Label-MaxNumber=3387", shown);
        Assert.DoesNotContain('.', Run("board"));
    }

    [Fact]
    public void MilestoneLevelsUseTheLargerBoards()
    {
        StartHost();
        LoadingController.level = 11;
        // Level 11 loads a six-colour board and level 12 a five-colour one.
        Run("scene EasyClixClassic", "wait 1.5");
        Assert.Equal(6, BunTableController.normalBunTypeCount);
        LoadingController.level = 12;
        Run("scene EasyClixClassic", "wait 1.5");
        Assert.Equal(5, BunTableController.normalBunTypeCount);
    }

    [Fact]
    public void GameOverRecordsTheNameInTheModesBoardAndReturnsToTheMenu()
    {
        StartGame(1);
        // The mode 1 score of 3 goes to the time-attack board under the typed name, and the scene
        // returns to the menu only after a short delay.
        UserDataController.Instance.CurrentGameScore = 3;
        UserDataController.Instance.TimeRemainLength = 0.05f;
        Run("wait 1");
        string shown = Run("show");
        Assert.Contains("Label-HighLevelInfo=1", shown);
        Assert.Contains("Label-HighScoreInfo=3", shown);
        Assert.Contains("Label-TotalTimeInfo=4", shown);

        Run("type Bob", "click Button-GameOver-Submit", "wait 0.1");
        Assert.Equal("EasyClixClassic", Scene);
        Run("wait 0.4");
        Assert.Equal("mainMenu", Scene);
        SyvolinLocalLeaderboard board = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_TIMEATTACK, 20);
        Assert.Contains(board.MyList, r => r.GetName == "Bob" && r.GetScore == 3);
        // The classic board is left untouched and still holds its twenty entries of one default
        // name.
        Assert.Equal(20, new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_CLASSIC, 20).MyList.Count(r => r.GetName == "ElleLia"));

        StartGame(0);
        UserDataController.Instance.CurrentGameScore = 50;
        UserDataController.Instance.TimeRemainLength = 0.05f;
        Run("wait 1");
        Assert.Contains("Label-TotalTimeInfo=50", Run("show"));
        // An empty name is stored as NO NAME, both in the classic board and as the default name in
        // PlayerPrefs.txt.
        Run("type ", "click Button-GameOver-Submit", "wait 0.5");
        Assert.Contains(new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_CLASSIC, 20).MyList, r => r.GetName == "NO NAME" && r.GetScore == 50);
        Assert.Contains("defaultUserName=NO NAME", File.ReadAllText(Path.Combine(dataPath, "PlayerPrefs.txt")));
    }

    [Fact]
    public void PauseMenuStopsTimeAndResumes()
    {
        StartGame(0);
        // Pausing stops the audio and keeps the remaining time unchanged across a one-second wait.
        Run("click Button_ShowMenu", "wait 0.6");
        Assert.Equal(PlayStatus.pausing, LoadingController.gameStatus);
        Assert.False(GameLevelController.Instance.audio.isPlaying);
        float left = UserDataController.Instance.TimeRemainLength;
        Run("wait 1");
        Assert.Equal(left, UserDataController.Instance.TimeRemainLength);

        Run("click Button-Continue-CloseX", "wait 0.6");
        Assert.Equal(PlayStatus.playing, LoadingController.gameStatus);
        Assert.Null(GameObject.Find("Panel-PopupMenu"));
        Assert.True(GameLevelController.Instance.audio.isPlaying);

        // The Menu key opens the pause menu and Escape closes it again.
        Run("key Menu", "wait 0.6");
        Assert.NotNull(GameObject.Find("Panel-PopupMenu"));
        Assert.Equal(PlayStatus.pausing, LoadingController.gameStatus);
        Run("key Escape", "wait 0.6");
        Assert.Equal(PlayStatus.playing, LoadingController.gameStatus);
    }

    [Fact]
    public void PauseMenuSavesAndQuitsQuitsOrRestarts()
    {
        string record = Path.Combine(dataPath, Const.FILE_RECORD_CLASSIC);
        StartGame(0);
        // Save-and-quit with no score goes back to the menu without writing the classic record
        // file.
        Run("click Button_ShowMenu", "click Button-Menu-SaveQuit", "wait 0.1");
        Assert.Equal("LevelMain", Scene);
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.False(File.Exists(record));

        StartGame(0);
        UserDataController.Instance.CurrentGameScore = 120;
        // With a score, save-and-quit writes the record: 120 points at level 0.
        Run("click Button_ShowMenu", "click Button-Menu-SaveQuit", "wait 0.1");
        GameStatusSaverLoader saved = new GameStatusSaverLoader(Const.FILE_RECORD_CLASSIC);
        Assert.True(saved.LoadGameStatusFromFile());
        Assert.Equal(120UL, saved.myData.nowScore);
        Assert.Equal(0, saved.myData.nowLevel);

        // The file is deleted so that the plain quit below can be shown not to write one.
        File.Delete(record);
        StartGame(0);
        UserDataController.Instance.CurrentGameScore = 120;
        Run("click Button_ShowMenu", "click Button-Menu-Quit", "wait 0.1");
        Assert.Equal("LevelSubitem", Scene);
        Assert.False(File.Exists(record));

        StartHost();
        LoadingController.level = 4;
        // Restarting at level 4 reloads the same scene at zero score, and the label shows 5, one
        // above the level index.
        Run("scene EasyClixClassic", "wait 1.5", "click Button_ShowMenu", "click Button-Menu-Restart", "wait 1.5");
        Assert.Equal("EasyClixClassic", Scene);
        Assert.Contains("Label-LevelNumber=5", Run("show"));
        Assert.Equal(0UL, Score);
    }

    [Fact]
    public void StageClearQuitSavesTheStarFirst()
    {
        StartGame(0);
        UserDataController.Instance.CurrentGameScore = 3000;
        // With 3000 points the stage-clear panel is up after 1.5 s; Quit goes to LevelSubitem and
        // still records the score for level 0.
        Run("wait 1.5", "click Button-StageClear-Quit", "wait 0.1");
        Assert.Equal("LevelSubitem", Scene);
        Assert.Equal(3000UL, new LevelsData(Const.FILE_LEVEL_DATA).GetDataItem(0).score);
    }

    [Fact]
    public void RebuildRerollsTheColoursCellByCellAndPlayResumes()
    {
        StartGame(0);
        Paint(Plain);
        Run("click Button_ShowMenu", "wait 0.6", "click Button-Menu-Rebuild", "wait 0.6");
        Assert.Equal(PlayStatus.rebuilding, LoadingController.gameStatus);
        Assert.NotNull(GameObject.Find("Label-Rebuild"));
        // Cells are rerolled one by one, so partway through the rebuild at least one cell's colour
        // differs from its piece's.
        Assert.Contains(Cells(), c => (int)c.BunType != c.Bun.bunType);
        Run("wait 1.5");
        Assert.Equal(PlayStatus.playing, LoadingController.gameStatus);
        // After 1.5 s play resumes on a new, full layout in which every piece matches its cell.
        string[] rows = Rows(Run("board"));
        Assert.NotEqual(Plain, rows);
        Assert.DoesNotContain(rows, r => r.Contains('.'));
        Assert.All(Cells(), c => Assert.Equal((int)c.BunType, c.Bun.bunType));
        Run("click Button-Continue-CloseX", "wait 1");
        Assert.Equal(PlayStatus.playing, LoadingController.gameStatus);
        Assert.True(BunTableController.Instance.IsQuieted());
    }
}
