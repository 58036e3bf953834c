// Drives the game as the example does: a fresh engine, its own save folder, a seeded Random, the
// example's scenes and input; reads what the player would see.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Sets up a fresh run and then drives and reads the game: Begin must run first, as it resets the
/// engine, clears InputManager's static Swipe field, points saves at a folder, seeds Random and
/// captures Console output before starting the scenes. Board reads ChessBoard's private listPawns
/// array by reflection; At, Count, Clear and Put read or change it, while Swipe, EarnCrystal,
/// TapCell and Press feed input and let the engine run.
/// </summary>
public static class Play
{
    static StringWriter log;

    public static string Begin(bool online = false, int seed = 1, string folder = null)
    {
        Engine.Reset();
        // A static field outlives scene objects, so it is nulled here to keep an earlier run's
        // swipe from reaching this one.
        typeof(InputManager).GetField("Swipe", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // A new folder per call keeps saves apart; passing a returned folder back in reuses its
        // saves.
        folder = folder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = folder;
        UnityEngine.Random.InitState(seed);
        log = new StringWriter();
        Console.SetOut(log);
        Scenes.Start(online);
        return folder;
    }

    public static string Log
    {
        get { return log.ToString(); }
    }

    // Leaves a level the game's way, so its board gets no more swipes.
    public static void Level(int number)
    {
        // Outside a level there is no GamePlay, so the call is skipped.
        GamePlay.Instance?.BackMap();
        SceneManager.LoadScene("Level" + number);
        Engine.Run(2);
    }

    public static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    public static string Text(string name)
    {
        return Find(name).GetComponent<Text>().text;
    }

    public static bool Shows(string name)
    {
        return Find(name) != null;
    }

    public static PawnItem[,] Board
    {
        // The live array is returned, so writes to it, as in Clear, change the board itself.
        get { return (PawnItem[,])typeof(ChessBoard).GetField("listPawns", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ChessBoard.Instance); }
    }

    public static PawnTypes? At(int x, int y)
    {
        return Board[x, y]?.GetPawnType();
    }

    public static int Count(PawnTypes type)
    {
        return Board.Cast<PawnItem>().Count(pawn => pawn != null && pawn.GetPawnType() == type);
    }

    // Empties every cell but the holes.
    public static void Clear()
    {
        PawnItem[,] board = Board;
        // The children are listed first, then destroyed.
        foreach (Transform pawn in Enumerable.Range(0, ChessBoard.Instance.transform.childCount).Select(ChessBoard.Instance.transform.GetChild).ToArray())
        {
            UnityEngine.Object.Destroy(pawn.gameObject);
        }
        for (int x = 0; x < board.GetLength(0); x++)
        {
            for (int y = 0; y < board.GetLength(1); y++)
            {
                // Cells whose pawn IsNone are holes and stay; every other filled cell is emptied.
                if (board[x, y] != null && !board[x, y].IsNone())
                {
                    board[x, y] = null;
                }
            }
        }
        // The counters are zeroed to match the emptied board.
        ChessBoard.Instance.countBlock = 0;
        ChessBoard.Instance.countSpecialBlock = 0;
        ChessBoard.Instance.curGodInBroad = 0;
        Engine.Step();
    }

    public static void Put(PawnTypes type, int x, int y)
    {
        ChessBoard.Instance.CreateNewPawn(type, x, y);
    }

    // A swipe drawn across the board's centre along one of its tilted axes, then the slide.
    public static void Swipe(SwipeDirection direction, float wait = 1)
    {
        // Right is (1.4, 0.8); turned by -30 degrees it becomes about (1.61, -0.01), a swipe along
        // the board's tilted x axis.
        Vector2 along = direction == SwipeDirection.Right ? new Vector2(1.4f, 0.8f)
            : direction == SwipeDirection.Left ? new Vector2(-1.4f, -0.8f)
            : direction == SwipeDirection.Up ? new Vector2(-1.4f, 0.8f)
            : new Vector2(1.4f, -0.8f);
        // The swipe runs from (0, 1) to (along.x, 1 + along.y).
        Scenes.Swipe(0, 1, along.x, 1 + along.y);
        Engine.Run(wait);
    }

    // A crystal from Block_04 landing on a red special, which then flies to the bottle.
    public static void EarnCrystal(float wait = 3)
    {
        Clear();
        Put(PawnTypes.Block_04, 1, 1);
        Put(PawnTypes.Block_red, 2, 1);
        Swipe(SwipeDirection.Right, wait);
    }

    public static void TapCell(int x, int y)
    {
        Vector2 cell = ChessBoard.Instance.GetPosition(x, y);
        Scenes.Tap(cell.x, cell.y);
    }

    public static void Press(string name)
    {
        // A false result fails the test, naming the control.
        Assert.True(Scenes.Press(name), name + " did not respond");
    }

    public static void SaveProgress(int map, int star, float crystals)
    {
        // Other fields keep their default values.
        UserInfo user = UserInfo.GetDefault();
        user.SetMap(map);
        user.SetStar(star);
        user.SetCry(crystals);
        GameManager.Instance.UpdateUserInfor(user);
    }
}
