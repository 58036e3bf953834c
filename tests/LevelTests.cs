/*
 * Play-through tests of the level scenes, driven through the Play, Engine, Scenes and Store
 * helpers. Each test calls Play.Begin first and sets PlayerPrefs or Play.SaveProgress before
 * Play.Level, so the level that loads shows those values. It then acts by swipes, cell taps and
 * button presses, and checks the board grid, scene objects, texts and saved data. Engine.Run
 * advances game time between steps so that delayed notices, pages and effects have settled before
 * the next check.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    [Fact]
    public void LevelStartsOnItsBoardWithThreePawnsAndSavedProgress()
    {
        Play.Begin();
        // The Cross count is stored before the level loads, and the Cross button's label is later
        // expected to read it back as 3.
        PlayerPrefs.SetInt("Cross", 3);
        // Map 0, star 1 and 15 crystals are saved, and the bottle is expected to be half full, so
        // this star's bottle holds 30 crystals (15 / 30 = 0.5).
        Play.SaveProgress(0, 1, 15);
        Play.Level(1);
        // Level 1 is a 5 by 5 board, so it has 25 boxes.
        Assert.Equal(25, Play.Find("Boxes").transform.childCount);
        // The board object's first three children are expected to be the three starting pawns, in
        // this order.
        Assert.Equal(new[] { "Block_01", "Block_red", "Block_black" }, Enumerable.Range(0, 3).Select(i => ChessBoard.Instance.transform.GetChild(i).gameObject.name));
        Assert.False(Play.Shows("StartSign"));
        Assert.Equal("3", Play.Find("Cross").transform.GetChild(0).GetComponent<Text>().text);
        Assert.True(Play.Shows("Earned"));
        Assert.Equal(0.5f, Play.Find("Bottle").GetComponent<Image>().fillAmount);
        // Levels play M_land, while the menu plays M_map.
        Assert.Equal("M_land", Play.Find("AudioManager").GetComponent<AudioSource>().clip.name);

        // Level 3 has a 6 by 6 board (36 boxes) with 8 holes, and level 4 has 4 holes.
        Play.Level(3);
        Assert.Equal(36, Play.Find("Boxes").transform.childCount);
        Assert.Equal(8, Play.Find("Holes").transform.childCount);
        Play.Level(4);
        Assert.Equal(4, Play.Find("Holes").transform.childCount);
    }

    [Fact]
    public void SwipeSlidesBlocksAndScoresWhatLeavesACrystal()
    {
        Play.Begin();
        Play.Level(1);
        // The board is cleared first so that the checks below count only the pawns placed here.
        Play.Clear();
        Play.Put(PawnTypes.Block_04, 0, 0);
        Play.Put(PawnTypes.Block_red, 3, 0);
        Play.Put(PawnTypes.Block_02, 0, 2);
        // Block_04 slides right into the red special at (3,0), and the asserts expect both to
        // leave as one crystal that scores 5. Block_02 slides to the edge at x 4.
        Play.Swipe(SwipeDirection.Right, 3);
        Assert.Null(Play.At(3, 0));
        Assert.Equal(PawnTypes.Block_02, Play.At(4, 2));
        Assert.Equal(ChessBoard.Instance.GetPosition(4, 2), (Vector2)Play.Board[4, 2].GetPawnObj().transform.position);
        Assert.Equal(1, GamePlayEffectManager.Instance.gem);
        Assert.Equal("5", Play.Text("Score"));
        // The one surviving block plus the two new pawns that each turn is expected to add; the
        // reset test shows the same, with 3 pawns at start and 5 after one swipe.
        Assert.Equal(1 + 2, ChessBoard.Instance.transform.childCount);
    }

    [Fact]
    public void GodComesEveryTwelfthTurnMovesAndATapTurnsItsNeighbours()
    {
        Play.Begin();
        Play.Level(1);
        // Clearing before each of the twelve turns keeps the spawned pawns from filling the board,
        // and the Single call then proves exactly one god arrived.
        for (int turn = 0; turn < 12; turn++)
        {
            Play.Clear();
            Play.Swipe(turn % 2 == 0 ? SwipeDirection.Up : SwipeDirection.Down, 0.5f);
        }
        PawnItem god = Play.Board.Cast<PawnItem>().Single(pawn => pawn != null && pawn.IsGod());
        PositionInBoard born = god.GetPositionInBoard();
        // A god's object has one child per pawn type, and the child at the god's own type index is
        // expected to play Stand.
        Assert.Equal("Stand", god.GetPawnObj().transform.GetChild((int)god.GetPawnType()).GetComponent<SkeletonAnimation>().AnimationName);
        Play.Swipe(SwipeDirection.Up);
        // The first swipe leaves the god in its birth cell, and Assert.Same checks that it is the
        // very same position object. The next swipe moves it exactly one cell, a distance of 1
        // summed over x and y.
        Assert.Same(born, god.GetPositionInBoard());
        Play.Swipe(SwipeDirection.Down);
        PositionInBoard cell = god.GetPositionInBoard();
        Assert.Equal(1, System.Math.Abs(cell.GetX() - born.GetX()) + System.Math.Abs(cell.GetY() - born.GetY()));

        // A red god is expected to turn its neighbours into red specials, and any other god into
        // black ones.
        PawnTypes special = god.GetPawnType() == PawnTypes.God_red ? PawnTypes.Block_red : PawnTypes.Block_black;
        // side is the right neighbour, or the left one when the god is on the last column (x 4),
        // so it always stays on the 5 wide board.
        int x = cell.GetX(), y = cell.GetY(), side = x < 4 ? x + 1 : x - 1;
        // A block is put there if the cell is empty, so the tap has a pawn to turn.
        if (Play.At(side, y) == null)
        {
            Play.Put(PawnTypes.Block_01, side, y);
        }
        Play.TapCell(x, y);
        Assert.Null(Play.At(x, y));
        Assert.Equal(0, ChessBoard.Instance.curGodInBroad);
        Assert.Equal(special, Play.At(side, y));
    }

    [Fact]
    public void ItemsArmTakeOneActOnTheTapAndGiveTheButtonsBack()
    {
        Play.Begin();
        // One of each item is stocked before the level loads.
        PlayerPrefs.SetInt("Dra", 1);
        PlayerPrefs.SetInt("Cross", 1);
        PlayerPrefs.SetInt("Red", 1);
        PlayerPrefs.SetInt("Green", 1);
        Play.Level(1);
        Play.Clear();
        Play.Put(PawnTypes.Block_02, 1, 1);
        Play.Put(PawnTypes.Block_01, 1, 3);
        Play.Put(PawnTypes.Block_03, 3, 1);
        Play.Put(PawnTypes.Block_black, 4, 4);

        // Pressing Dragon takes the item at once (Dra drops to 0) and shows a notice, and the next
        // tapped pawn is removed.
        Play.Press("Dragon");
        Assert.Equal(0, PlayerPrefs.GetInt("Dra"));
        Assert.True(Play.Shows("Notice"));
        Play.TapCell(1, 1);
        Assert.Null(Play.At(1, 1));
        // After 1.5 seconds the notice is gone and the other item buttons can be pressed again.
        Engine.Run(1.5f);
        Assert.False(Play.Shows("Notice"));
        Assert.True(Play.Find("Cross").GetComponent<Button>().interactable);

        Play.Press("Cross");
        // The cross acts along the tapped cell's column and row. Block_01 at (1,3) shares x 1 and
        // goes, while Block_03 at (3,1) shares neither x 1 nor y 2 and stays.
        Play.TapCell(1, 2);
        Assert.Null(Play.At(1, 3));
        Assert.Equal(PawnTypes.Block_03, Play.At(3, 1));
        Engine.Run(1.5f);

        // Red and Green act even on a tap at the empty (0,0). Red turns the black special at (4,4)
        // red, and green then raises Block_03 at (3,1) to Block_04 but leaves the red special as
        // it is.
        Play.Press("Red");
        Play.TapCell(0, 0);
        Engine.Run(1.5f);
        Assert.Equal(PawnTypes.Block_red, Play.At(4, 4));

        Play.Press("Green");
        Play.TapCell(0, 0);
        Engine.Run(1.5f);
        Assert.Equal(PawnTypes.Block_04, Play.At(3, 1));
        Assert.Equal(PawnTypes.Block_red, Play.At(4, 4));
        Assert.Equal("0", Play.Find("Green").transform.GetChild(0).GetComponent<Text>().text);
        // The Block_04 at (3,1) slides left to the edge at (0,1).
        Play.Swipe(SwipeDirection.Left);
        Assert.Equal(PawnTypes.Block_04, Play.At(0, 1));

        PlayerPrefs.SetInt("Cross", 3);
        Play.Level(3);
        // Three crosses are used on the 6 by 6 board at column 2, rows 0 to 2. Each waits 1.5
        // seconds so it ends before the next press and Find meets only the new CrossB.
        float[] lines = new float[3];
        for (int y = 0; y < 3; y++)
        {
            Play.Press("Cross");
            Play.TapCell(2, y);
            lines[y] = Play.Find("CrossB(Clone)").transform.position.x;
            Engine.Run(1.5f);
        }
        // The middle row's effect x is expected to sit halfway between rows 0 and 2, within 0.1,
        // so the effect steps evenly from row to row.
        Assert.Equal((lines[0] + lines[2]) / 2, lines[1], 0.1f);
    }
}

public class ProgressTests
{
    [Fact]
    public void CrystalsFillTheBottleAndAFullBottleEarnsAStar()
    {
        Play.Begin();
        // With a bottle of 30, one crystal fills it to 29/30 and the second completes it.
        Play.SaveProgress(0, 0, 28);
        Play.Level(1);
        Play.EarnCrystal();
        Assert.Equal(29f / 30, Play.Find("Bottle").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(29, GameManager.LoadUserInfor().GetCry());
        Play.EarnCrystal();
        // Six seconds give the rank-up page time to open; the new star empties the bottle and is
        // saved as 1.
        Engine.Run(6);
        Assert.True(Play.Shows("RankUpPage"));
        Assert.True(Play.Find("Star1").transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(0, Play.Find("Bottle").GetComponent<Image>().fillAmount);
        Assert.Equal(1, GameManager.LoadUserInfor().GetStar());
        Play.Press("OK");
        Assert.False(Play.Shows("RankUpPage"));
    }

    [Fact]
    public void TheThirdStarUnlocksTheNextMapAfterTwoOkScreens()
    {
        Play.Begin();
        // Two stars and 39 crystals: one more crystal earns the third star, which moves the saved
        // map to 1.
        Play.SaveProgress(0, 2, 39);
        Play.Level(1);
        Play.EarnCrystal();
        Engine.Run(6);
        Assert.Equal(1, GameManager.LoadUserInfor().GetMap());
        Play.Press("OK");
        // The second OK screen is expected to refuse the press until 2.5 seconds have run. Its OK
        // then loads Level2 within one step.
        Assert.False(Scenes.Press("OK"));
        Engine.Run(2.5f);
        Play.Press("OK");
        Engine.Step();
        Assert.Equal("Level2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GameOverShowsTheScoreTheCrystalsAndTheSavedBest()
    {
        Play.Begin();
        Play.Level(2);
        Play.EarnCrystal();
        // Every empty cell except (0,0) gets Block_01, so the board is not yet full when the
        // swipes begin.
        for (int x = 0; x < 5; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                if (Play.At(x, y) == null && (x, y) != (0, 0))
                {
                    Play.Put(PawnTypes.Block_01, x, y);
                }
            }
        }
        for (int turn = 0; turn < 10 && !Play.Shows("GameOverPage"); turn++)
        {
            // turn % 4 + 1 cycles through the SwipeDirection values 1 to 4, for at most ten
            // swipes.
            Play.Swipe((SwipeDirection)(turn % 4 + 1), 2);
        }
        Assert.True(Play.Shows("GameOverPage"));
        int score = GamePlay.Instance.score;
        Assert.True(score >= 5);
        Assert.Equal(score.ToString(), Play.Text("YourScore"));
        Assert.Equal("+" + GamePlayEffectManager.Instance.gem, Play.Text("Gem"));
        // No best is saved yet, so this first score is the new best. Level 2 stores it as map
        // index 1.
        Assert.Equal(score.ToString(), Play.Text("Best"));
        Assert.True(Play.Shows("NewBest"));
        Assert.Equal(score, GameManager.LoadHightScore(1));
        // Map takes no press while the game over page is up.
        Assert.False(Scenes.Press("Map"));
        Play.Press("Continue");
        Assert.False(Play.Shows("GameOverPage"));
        // Continue restarts with a score of 0, and after one second the board holds the three
        // starting pawns.
        Assert.Equal("0", Play.Text("Score"));
        Engine.Run(1);
        Assert.Equal(3, ChessBoard.Instance.transform.childCount);
    }

    [Fact]
    public void ResetAsksThenStartsANewGameOnANewBoard()
    {
        Play.Begin();
        Play.Level(1);
        Play.Swipe(SwipeDirection.Up);
        Play.Press("Reset");
        Play.Press("No");
        Assert.False(Play.Shows("ResetPage"));
        // One swipe added two pawns to the starting three. No keeps all five, while Yes deals a
        // fresh board of three on the same 25 boxes.
        Assert.Equal(5, ChessBoard.Instance.transform.childCount);
        Play.Press("Reset");
        Play.Press("Yes");
        Assert.False(Play.Shows("ResetPage"));
        Assert.Equal(3, ChessBoard.Instance.transform.childCount);
        Assert.Equal(25, Play.Find("Boxes").transform.childCount);
        Assert.Equal(3, Play.Board.Cast<PawnItem>().Count(pawn => pawn != null));
    }

    [Fact]
    public void BookTurnsItsPagesLocksLaterCardsAndStopsTheLevelsButtons()
    {
        Play.Begin();
        // At map 1, book pages after the second show Card0 art, and after four Next presses the
        // last page disables Next and shows GodInfo4.
        Play.SaveProgress(1, 0, 0);
        Play.Level(2);
        Play.Press("Book");
        // Map takes no press while the book is open.
        Assert.False(Scenes.Press("Map"));
        Image card = Play.Find("CardArt").GetComponent<Image>();
        Assert.Equal("Card1", card.sprite.name);
        Play.Press("Next");
        Assert.Equal("Card2", card.sprite.name);
        Play.Press("Next");
        Assert.Equal("Card0", card.sprite.name);
        Play.Press("Next");
        Play.Press("Next");
        Assert.False(Play.Find("Next").GetComponent<Button>().interactable);
        Assert.Equal("GodInfo4", Play.Find("GodInfo").GetComponent<Image>().sprite.name);
        Play.Press("Story");
        Assert.Equal("Story0", Play.Find("StoryArt").GetComponent<Image>().sprite.name);
        Play.Press("Next");
        Assert.Equal("Story1", Play.Find("StoryArt").GetComponent<Image>().sprite.name);
        Play.Press("Crystal");
        // The crystal tab hides Next; at map 1 the first crystal shows its unlocked art and the
        // second shows BookCrystal0.
        Assert.False(Play.Shows("Next"));
        Assert.Equal("BookCrystal1", Play.Find("Crystal1").GetComponent<Image>().sprite.name);
        Assert.Equal("BookCrystal0", Play.Find("Crystal2").GetComponent<Image>().sprite.name);
        Play.Press("Close");
        Assert.False(Play.Shows("BookPage"));
        Play.Press("Map");
    }

    [Fact]
    public void MapGoesBackToTheMenuAndTheOldBoardGetsNoSwipes()
    {
        Play.Begin();
        Play.Press("Play");
        Engine.Run(2);
        Play.Press("Map");
        Engine.Step();
        Assert.True(Play.Shows("MenuPanel"));
        Play.Press("Play");
        Engine.Run(2);
        Play.Clear();
        Play.Swipe(SwipeDirection.Up);
        // Only the two pawns spawned by this one swipe are expected, so the level left through Map
        // has added none.
        Assert.Equal(2, ChessBoard.Instance.transform.childCount);
    }

    [Fact]
    public void ATappedFlierGivesItsItem()
    {
        Play.Begin();
        Play.Level(1);
        // A flier is expected between 35 and 52.1 seconds into the level.
        Engine.Run(34);
        while (Object.FindObjectOfType<CharFly>() == null)
        {
            Engine.Step();
        }
        Assert.InRange(Time.time, 35, 52.1f);
        CharFly flier = Object.FindObjectOfType<CharFly>();
        // A second flier placed far off at (-10,-4) must not be taken by a tap at the first one's
        // position, so exactly one flier should remain.
        Object.Instantiate(GamePlayEffectManager.Instance.charFly, new Vector2(-10, -4), Quaternion.identity);
        Engine.Run(0.5f);
        // type 2 is read as the Dragon flier, and any other type as Cross.
        string item = flier.type == 2 ? "Dragon" : "Cross";
        Scenes.Tap(flier.transform.position.x, flier.transform.position.y);
        Assert.Single(Object.FindObjectsOfType<CharFly>());
        Engine.Run(1.5f);
        Assert.Equal(1, PlayerPrefs.GetInt("Dra") + PlayerPrefs.GetInt("Cross"));
        Assert.Equal("1", Play.Find(item).transform.GetChild(0).GetComponent<Text>().text);
    }

    [Fact]
    public void TheShopSellsOnlyWhatWasPaid()
    {
        Play.Begin();
        Play.Level(1);
        Play.Press("Buy1");
        // An unpaid purchase fails and gives nothing.
        Assert.Contains("OnPurchaseFailed", Play.Log);
        Assert.Equal(0, PlayerPrefs.GetInt("Cross"));
        Store.MarkPaid("com.oblatix.sincircus.megapack");
        Play.Press("Buy1");
        Store.MarkPaid("com.oblatix.yougod.redrose");
        Play.Press("Buy2");
        Store.MarkPaid("com.oblatix.yougod.greensphere");
        Play.Press("Buy3");
        // Paid packs are expected to add 30 Cross, 35 Red and 45 Green.
        Assert.Equal(new[] { 30, 35, 45 }, new[] { "Cross", "Red", "Green" }.Select(PlayerPrefs.GetInt));
        Play.Press("Restore");
        Assert.Contains("Not supported on this platform", Play.Log);
    }
}
