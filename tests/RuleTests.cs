/*
 * Checks the board rules on small set-ups: how blocks slide and how specials change them, when the
 * game ends, a god on a full board, arming and giving back items, each star's crystal threshold,
 * the new-best badge and how a screen swipe maps to a direction. Most tests clear the board, put
 * pawns on chosen cells and read cells back with Play.At. GameOver is a shared helper that fills
 * the 5 by 5 board to end a game with a set score.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests
{
    [Fact]
    public void BlocksSlideUntilAPawnAGodAHoleOrTheEdgeAndSpecialsChangeThem()
    {
        Play.Begin();
        Play.Level(4);
        Play.Clear();
        Play.Put(PawnTypes.Block_01, 1, 0);
        Play.Put(PawnTypes.Block_01, 0, 1);
        Play.Put(PawnTypes.Block_02, 5, 1);
        Play.Put(PawnTypes.Block_01, 0, 2);
        Play.Put(PawnTypes.God_red, 3, 2);
        Play.Put(PawnTypes.Block_02, 0, 3);
        Play.Put(PawnTypes.Block_red, 4, 3);
        Play.Put(PawnTypes.Block_02, 0, 4);
        Play.Put(PawnTypes.Block_black, 2, 4);
        Play.Put(PawnTypes.Block_01, 1, 5);
        Play.Put(PawnTypes.Block_black, 3, 5);
        // Swiping right on the 6 by 6 board: row 0 stops at x 4 before the hole, row 1 stops
        // against the Block_02, and row 2 stops against the god. In row 3 the red special raises
        // Block_02 to Block_03, in row 4 the black one lowers Block_02 to Block_01, and row 5 is
        // expected to give the one crystal and the score of 1.
        Play.Swipe(SwipeDirection.Right, 3);
        Assert.Equal(PawnTypes.Block_01, Play.At(4, 0));
        Assert.Equal(PawnTypes.Block_01, Play.At(4, 1));
        Assert.Equal(PawnTypes.Block_02, Play.At(5, 1));
        Assert.Equal(PawnTypes.Block_01, Play.At(2, 2));
        Assert.Equal(PawnTypes.God_red, Play.At(3, 2));
        Assert.Equal(PawnTypes.Block_03, Play.At(4, 3));
        Assert.Equal(PawnTypes.Block_01, Play.At(2, 4));
        Assert.Equal(1, GamePlayEffectManager.Instance.gem);
        Assert.Equal("1", Play.Text("Score"));
        // At gives PawnTypes.None, not null, for a hole such as (5,0).
        Assert.Equal(PawnTypes.None, Play.At(5, 0));
    }

    [Fact]
    public void GameOverComesWhenBlocksFillEveryCellThatIsNotAHole()
    {
        Play.Begin();
        Play.Level(3);
        Play.Clear();
        // Cells are indexed x = i / 6, y = i % 6, and 36 cells less level 3's 8 holes leave 28
        // free.
        List<(int, int)> free = Enumerable.Range(0, 36).Select(i => (i / 6, i % 6)).Where(cell => Play.At(cell.Item1, cell.Item2) == null).ToList();
        Assert.Equal(28, free.Count);
        // One gap keeps the game going. Filling it brings OutOfMoves within half a second and the
        // game over page 1.5 seconds later.
        free.Skip(1).ToList().ForEach(cell => Play.Put(PawnTypes.Block_02, cell.Item1, cell.Item2));
        Engine.Run(2);
        Assert.False(Play.Shows("OutOfMoves") || Play.Shows("GameOverPage"));
        Play.Put(PawnTypes.Block_02, free[0].Item1, free[0].Item2);
        Engine.Run(0.5f);
        Assert.True(Play.Shows("OutOfMoves"));
        Engine.Run(1.5f);
        Assert.True(Play.Shows("GameOverPage"));
    }

    [Fact]
    public void AGodOnAFullBoardBlocksSwipesUntilItsTapTurnsTheEightCellsRoundIt()
    {
        Play.Begin();
        Play.Level(1);
        Play.Clear();
        Play.Put(PawnTypes.God_black, 2, 2);
        for (int i = 0; i < 25; i++)
        {
            if (i != 12)
            {
                Play.Put(PawnTypes.Block_02, i / 5, i % 5);
            }
        }
        // While the god is boxed in, swipes are refused with Notice4 and the turn counter does not
        // move.
        Play.Swipe(SwipeDirection.Up);
        Assert.True(Play.Shows("Notice"));
        Assert.Equal("Notice4", Play.Find("Notice").GetComponent<SpriteRenderer>().sprite.name);
        int turn = ChessBoard.Instance.curTurn;
        Play.Swipe(SwipeDirection.Down);
        Assert.Equal(turn, ChessBoard.Instance.curTurn);

        Play.TapCell(2, 2);
        Assert.False(Play.Shows("Notice"));
        for (int x = 0; x < 5; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                bool round = System.Math.Abs(x - 2) <= 1 && System.Math.Abs(y - 2) <= 1;
                // Expected result: the centre empty, black specials on the eight cells where both
                // x and y differ from 2 by at most 1, and Block_02 everywhere else.
                Assert.Equal((x, y) == (2, 2) ? null : round ? PawnTypes.Block_black : PawnTypes.Block_02, Play.At(x, y));
            }
        }
        Play.Swipe(SwipeDirection.Down);
        Assert.Equal(PawnTypes.Block_01, Play.At(2, 3));
    }

    [Fact]
    public void ItemsDoNothingAtZeroAndUndoOrASecondItemGivesTheArmedOneBack()
    {
        Play.Begin();
        PlayerPrefs.SetInt("Cross", 1);
        PlayerPrefs.SetInt("Red", 1);
        Play.Level(1);
        Play.Press("Dragon");
        // At zero, Dragon does nothing: no notice appears and input stays unblocked.
        Assert.False(Play.Shows("Notice") || GamePlay.Instance.isBlockInput);
        Play.Press("Cross");
        Assert.Equal((0, 1), (PlayerPrefs.GetInt("Cross"), PlayerPrefs.GetInt("Red")));
        // Pressing Red while Cross is armed gives Cross back and takes Red. Undo then gives Red
        // back and sets sprite to -1.
        Play.Press("Red");
        Assert.Equal((1, 0), (PlayerPrefs.GetInt("Cross"), PlayerPrefs.GetInt("Red")));
        Assert.Equal("1", Play.Find("Cross").transform.GetChild(0).GetComponent<Text>().text);
        Play.Press("Undo");
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("Cross"), PlayerPrefs.GetInt("Red")));
        Assert.False(Play.Shows("Notice") || GamePlay.Instance.isBlockInput);
        Assert.Equal(-1, GamePlayEffectManager.Instance.sprite);
    }

    [Fact]
    public void EachStarAsksForItsMapsNextThreshold()
    {
        Play.Begin();
        Play.SaveProgress(1, 0, 99);
        Play.Level(2);
        // Map 1's first star needs 100 crystals and its next needs 200. Map 3's third star needs
        // 600, and after it the map stays 3 and Level4 stays loaded.
        Assert.Equal(100, GamePlayEffectManager.Instance.maxCrys);
        Play.EarnCrystal(8);
        Assert.Equal(1, GamePlayEffectManager.Instance.curStar);
        Assert.Equal(200, GamePlayEffectManager.Instance.maxCrys);
        Play.Press("OK");

        Play.SaveProgress(3, 2, 599);
        Play.Level(4);
        Assert.Equal(600, GamePlayEffectManager.Instance.maxCrys);
        Play.EarnCrystal(8);
        Play.Press("OK");
        Engine.Run(1);
        Assert.Equal("Level4", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal((3, 3), (GameManager.LoadUserInfor().GetMap(), GameManager.LoadUserInfor().GetStar()));
    }

    [Fact]
    public void TheNewBestBadgeShowsOnlyForANewBest()
    {
        Play.Begin();
        // Map 0's best is 3. A score of 2 leaves Best at 3 with no badge, and 4 beats it.
        GameManager.UpdateHighScore(3, 0);
        Play.Level(1);
        GameOver(2);
        Assert.False(Play.Shows("NewBest"));
        Assert.Equal("3", Play.Text("Best"));
        Play.Press("Continue");
        GameOver(4);
        Assert.True(Play.Shows("NewBest"));
        Assert.Equal("4", Play.Text("Best"));
    }

    /// <summary>
    /// Fills all 25 cells after setting the score. Two seconds cover the 0.5 to OutOfMoves and the
    /// 1.5 to the game over page.
    /// </summary>
    static void GameOver(int score)
    {
        Play.Clear();
        GamePlay.Instance.score = score;
        for (int i = 0; i < 25; i++)
        {
            Play.Put(PawnTypes.Block_03, i / 5, i % 5);
        }
        Engine.Run(2);
    }

    [Fact]
    public void SwipesReadAlongTheBoardsTiltedAxesWithinTheBoardsBand()
    {
        Play.Begin();
        Play.Level(1);
        List<SwipeDirection> read = new List<SwipeDirection>();
        InputManager.Swipe += read.Add;
        // Each swipe starts at (0,1) and runs one unit at the given angle. 30 and 50 degrees read
        // Right, 150 and 140 read Up, 210 reads Left and 330 reads Down, so the axes are tilted
        // off the screen's horizontal.
        foreach (float degrees in new[] { 30f, 150f, 210f, 330f, 50f, 140f })
        {
            float radians = degrees * Mathf.Deg2Rad;
            Scenes.Swipe(0, 1, Mathf.Cos(radians), 1 + Mathf.Sin(radians));
        }
        // Made far below the board's band, this swipe adds no direction.
        Scenes.Swipe(8, -14, 9, -13);
        InputManager.Swipe -= read.Add;
        Assert.Equal(new[] { SwipeDirection.Right, SwipeDirection.Up, SwipeDirection.Left, SwipeDirection.Down, SwipeDirection.Right, SwipeDirection.Up }, read);
    }
}
