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
        PlayerPrefs.SetInt("Cross", 3);
        Play.SaveProgress(0, 1, 15);
        Play.Level(1);
        Assert.Equal(25, Play.Find("Boxes").transform.childCount);
        Assert.Equal(new[] { "Block_01", "Block_red", "Block_black" }, Enumerable.Range(0, 3).Select(i => ChessBoard.Instance.transform.GetChild(i).gameObject.name));
        Assert.False(Play.Shows("StartSign"));
        Assert.Equal("3", Play.Find("Cross").transform.GetChild(0).GetComponent<Text>().text);
        Assert.True(Play.Shows("Earned"));
        Assert.Equal(0.5f, Play.Find("Bottle").GetComponent<Image>().fillAmount);
        Assert.Equal("M_land", Play.Find("AudioManager").GetComponent<AudioSource>().clip.name);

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
        Play.Clear();
        Play.Put(PawnTypes.Block_04, 0, 0);
        Play.Put(PawnTypes.Block_red, 3, 0);
        Play.Put(PawnTypes.Block_02, 0, 2);
        Play.Swipe(SwipeDirection.Right, 3);
        Assert.Null(Play.At(3, 0));
        Assert.Equal(PawnTypes.Block_02, Play.At(4, 2));
        Assert.Equal(ChessBoard.Instance.GetPosition(4, 2), (Vector2)Play.Board[4, 2].GetPawnObj().transform.position);
        Assert.Equal(1, GamePlayEffectManager.Instance.gem);
        Assert.Equal("5", Play.Text("Score"));
        Assert.Equal(1 + 2, ChessBoard.Instance.transform.childCount);
    }

    [Fact]
    public void GodComesEveryTwelfthTurnMovesAndATapTurnsItsNeighbours()
    {
        Play.Begin();
        Play.Level(1);
        for (int turn = 0; turn < 12; turn++)
        {
            Play.Clear();
            Play.Swipe(turn % 2 == 0 ? SwipeDirection.Up : SwipeDirection.Down, 0.5f);
        }
        PawnItem god = Play.Board.Cast<PawnItem>().Single(pawn => pawn != null && pawn.IsGod());
        PositionInBoard born = god.GetPositionInBoard();
        Assert.Equal("Stand", god.GetPawnObj().transform.GetChild((int)god.GetPawnType()).GetComponent<SkeletonAnimation>().AnimationName);
        Play.Swipe(SwipeDirection.Up);
        Assert.Same(born, god.GetPositionInBoard());
        Play.Swipe(SwipeDirection.Down);
        PositionInBoard cell = god.GetPositionInBoard();
        Assert.Equal(1, System.Math.Abs(cell.GetX() - born.GetX()) + System.Math.Abs(cell.GetY() - born.GetY()));

        PawnTypes special = god.GetPawnType() == PawnTypes.God_red ? PawnTypes.Block_red : PawnTypes.Block_black;
        int x = cell.GetX(), y = cell.GetY(), side = x < 4 ? x + 1 : x - 1;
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

        Play.Press("Dragon");
        Assert.Equal(0, PlayerPrefs.GetInt("Dra"));
        Assert.True(Play.Shows("Notice"));
        Play.TapCell(1, 1);
        Assert.Null(Play.At(1, 1));
        Engine.Run(1.5f);
        Assert.False(Play.Shows("Notice"));
        Assert.True(Play.Find("Cross").GetComponent<Button>().interactable);

        Play.Press("Cross");
        Play.TapCell(1, 2);
        Assert.Null(Play.At(1, 3));
        Assert.Equal(PawnTypes.Block_03, Play.At(3, 1));
        Engine.Run(1.5f);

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
        Play.Swipe(SwipeDirection.Left);
        Assert.Equal(PawnTypes.Block_04, Play.At(0, 1));
    }
}
