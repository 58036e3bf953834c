/*
 * Runs a grid-based sliding puzzle board in Unity. It reads the level from the current scene to
 * pick a 5x5 or 6x6 board and its fixed holes, spawns pieces into random empty cells, and on each
 * swipe slides every movable piece and then spawns new ones after a delay. The listPawns grid is
 * the shared state that every method reads and edits: null means an empty cell and a PawnItem
 * typed None marks a hole. The counters countBlock, countSpecialBlock and curGodInBroad are
 * adjusted by hand wherever a cell changes, and CheckGameOver and ShowNotiGodInBoard depend on
 * them. A turn runs through MoveAllPawns, then MoveOnePawn for each cell, then the delayed
 * IECreateNewPawn, which calls GodMove and CreateNewPawnAfterMove; god taps (FindGod) and the item
 * actions edit cells and counters directly.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Start builds the board once, and Reset rebuilds it by clearing its state and calling Start
/// again.
/// </summary>
public class ChessBoard : SingletonMonoBehaviour<ChessBoard>
{
    #region Variables
    /// <summary>
    /// Prefab cloned for every piece. The clones are parented to this transform, so Reset can
    /// remove them by walking its children.
    /// </summary>
    public GameObject pawn;
    /// <summary>
    /// Prefab cloned for each hole cell. Its clones are parented to listQuad rather than to this
    /// transform.
    /// </summary>
    public GameObject quad;
    public Transform listQuad;
    /// <summary>
    /// Board grid indexed [x, y], allocated as a CHESS_BOARD_SIZE square by InitChessBoard and
    /// Reset. Movement, spawning, god taps and items all write to it directly.
    /// </summary>
    private PawnItem[,] listPawns;

    /// <summary>
    /// Swipes since the counter was last reset. MoveAllPawns compares it with maxTurnCreateGod, and
    /// it returns to 0 after that check, on a god tap, and when an item removes a god.
    /// </summary>
    public int curTurn;
    /// <summary>
    /// Gods currently on the board. It is incremented in CreateNewPawn and decremented on a tap,
    /// when a neighbouring god's conversion destroys one, and when an item removes one.
    /// </summary>
    public int curGodInBroad;
    /// <summary>
    /// Number of Block_01 to Block_04 pieces on the board. CheckGameOver compares it with the
    /// playable cell count.
    /// </summary>
    public int countBlock;
    /// <summary>
    /// Number of Block_red and Block_black pieces. ChangeCountSpecialBlock also increments it when
    /// a normal block is converted around a god.
    /// </summary>
    public int countSpecialBlock;
    public int levelNumber;
    /// <summary>
    /// Hole cells placed by CreateHoleFirstTime. On levels without holes it stays at its default of
    /// 0.
    /// </summary>
    public int countHole;

    /// <summary>
    /// World positions taken from Constants for the current map and indexed by board x and y.
    /// CrossAction places its cross effects at these points.
    /// </summary>
    private Vector2[] listX;
    private Vector2[] listY;
    #endregion

    /// <summary>
    /// When a swipe brings curTurn to this value, a god is spawned if fewer than maxGodInBroad are
    /// already on the board.
    /// </summary>
    int maxTurnCreateGod = 12;
    int maxGodInBroad = 2;

    #region MonoBehaviour Functions

    /// <summary>
    /// The order matters. InitChessBoard sets the size and allocates the grid, and holes must exist
    /// before pieces so that CreateNewPawn's random search never picks a hole cell.
    /// </summary>
    private void Start()
    {

        InitChessBoard();
        CreateHoleFirstTime();
        CreatePawnsFirstTime();
    }

    private void Update()
    {
        // Every left click or touch checks whether a god lies under the pointer.
        if (Input.GetMouseButtonDown(0))
        {
            FindGod();
        }

    }
    #endregion
    private void InitChessBoard()
    {
        // Levels 1 and 2 get a 5x5 board and every other level gets 6x6.
        // Constants.CHESS_BOARD_SIZE is static, so all later size checks in this class read the
        // value set here.
        levelNumber = GamePlayEffectManager.Instance.getCurScene();
        if (levelNumber==2|| levelNumber == 1)
        {
            Constants.CHESS_BOARD_SIZE = 5;
            listX = Constants.listXMap2;
            listY = Constants.listYMap2;

        }
        else
        {
            Constants.CHESS_BOARD_SIZE = 6;
            listX = Constants.listXMap3_4;
            listY = Constants.listYMap3_4;
        }
        // Allocated only after the size is chosen, because every index bound in this class uses
        // CHESS_BOARD_SIZE.
        listPawns = new PawnItem[Constants.CHESS_BOARD_SIZE, Constants.CHESS_BOARD_SIZE];
        GamePlay.Instance.CreateBox();
    }
    /// <summary>
    /// Destroys every child of this transform, clears the grid and counters, and reruns Start.
    /// Start then re-reads the level, recreates the holes and places the three opening pieces
    /// again.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        listPawns = new PawnItem[Constants.CHESS_BOARD_SIZE, Constants.CHESS_BOARD_SIZE];
        curTurn = 0;
        curGodInBroad = 0;
        countBlock = 0;
        countSpecialBlock = 0;
        Start();
    }

    private void CreatePawnsFirstTime()
    {
        //CreatePawn 3 block: normal type , red type , black type
        CreateNewPawn(PawnTypes.Block_01);
        CreateNewPawn(PawnTypes.Block_red);
        CreateNewPawn(PawnTypes.Block_black);
    }

    /// <summary>
    /// Hole cells are fixed per level. Level 3 blocks two 2x2 corners and level 4 blocks the four
    /// corners. countHole must match the number of calls, because CheckGameOver subtracts it from
    /// the board area; on level 3 that leaves 36 - 8 = 28 playable cells.
    /// </summary>
    private void CreateHoleFirstTime()
    {
        //Create holes depending on the map
        if (levelNumber == 3)
        {
            CreateHoleInBoard(0, 4);
            CreateHoleInBoard(0, 5);
            CreateHoleInBoard(1, 4);
            CreateHoleInBoard(1, 5);
            CreateHoleInBoard(4, 0);
            CreateHoleInBoard(5, 0);
            CreateHoleInBoard(4, 1);
            CreateHoleInBoard(5, 1);
            countHole = 8;
        }
        else if(levelNumber == 4)
        {
            CreateHoleInBoard(0, 5);
            CreateHoleInBoard(5, 0);
            CreateHoleInBoard(5, 5);
            CreateHoleInBoard(0, 0);
            countHole = 4;
        }
    }

    /// <summary>
    /// Draws a random cell first, then replaces it with preX and preY when neither is -1. Every
    /// caller in this class passes explicit coordinates.
    /// </summary>
    private void CreateHoleInBoard(int? preX = -1, int? preY = -1)
    {
        int x = Random.Range(0, Constants.CHESS_BOARD_SIZE);
        int y = Random.Range(0, Constants.CHESS_BOARD_SIZE);

        if (preX != -1 && preY != -1)
        {
            x = preX.Value;
            y = preY.Value;
        }
        // A hole is a non-null PawnItem typed None, not a null cell. ChessBoardHasEmptyPlace, the
        // spawn search and GetSide therefore treat it as occupied, and MoveOnePawn never moves it.
        listPawns[x, y] = new PawnItem();
        listPawns[x, y].SetPawnType(PawnTypes.None);


        // The quad is only the visual marker. The grid entry for the hole holds no game object.
        GameObject obj = Instantiate(quad, listQuad);

        if (obj != null)
        {
            obj.transform.position = GetPosition(x, y);
        }
    }


    /// <summary>
    /// Create pawn object with random position in board
    /// </summary>
    public void CreateNewPawn(PawnTypes? pawnType = null, int? preX = -1, int? preY = -1)
    {
        
        // On a full board nothing is spawned and no game-over check is queued.
        if (!ChessBoardHasEmptyPlace())
        {
            return;
        } 
        if (pawnType == null)
        {
            //random pawn type
            pawnType = (PawnTypes)Random.Range(0, 8);
        }

        int x;
        int y;
        // Keeps drawing until it hits an empty cell. This always ends because the empty-place
        // check above succeeded, though a nearly full board can take many draws.
        do
        {
            x = Random.Range(0, Constants.CHESS_BOARD_SIZE);
            y = Random.Range(0, Constants.CHESS_BOARD_SIZE);
        }
        while (listPawns[x, y] != null);

        // Explicit coordinates, when both are non-null and not -1, replace the drawn cell. No call
        // in this class passes them.
        if (preX != -1 && preX != null && preY != -1 && preY != null)
        {
            x = preX.Value;
            y = preY.Value;
        }

        //Create new object
        GameObject newObj = Instantiate(pawn, GetPosition(x, y), Quaternion.identity, transform);

        // Only the two god types play the appear effect, change the object's layer and raise
        // curGodInBroad.
        if (pawnType == PawnTypes.God_black || pawnType == PawnTypes.God_red)
        {
            Instantiate(GamePlayEffectManager.Instance.godAppear, GetPosition(x, y), Quaternion.identity);
            newObj.layer = 8;
            curGodInBroad++;
        }
       

        //increase count block and count special block
        IncreaseCountBlock((PawnTypes)pawnType, true);
        IncreaseCountSpecialBlock((PawnTypes)pawnType, true);

        //Save pawn item to array
        listPawns[x, y] = new PawnItem(newObj, (PawnTypes)pawnType, new PositionInBoard(x, y));

        //CheckGameOver
        StartCoroutine(CheckGameOver());

    }

    //When create, the count block will increase -->not include god and block special
    private void IncreaseCountBlock(PawnTypes pawnType, bool isCreate)
    {
        // Only the four normal block types are counted. Example: countBlock 5 with a Block_02
        // removed (isCreate false) becomes 4.
        if ((pawnType== PawnTypes.Block_01)||(pawnType==PawnTypes.Block_02)|| (pawnType == PawnTypes.Block_04)||(pawnType==PawnTypes.Block_03))
        {
            if (isCreate)
            {
                countBlock++;
            } else
            {
                countBlock--;
            }        
        }    
    }

    //When create, the count block special will increase 
    private void IncreaseCountSpecialBlock(PawnTypes pawnType, bool isCreate)
    {
        if ((pawnType == PawnTypes.Block_black)||(pawnType==PawnTypes.Block_red))
        {
            if (isCreate)
            {
                countSpecialBlock++;
            }
            else
            {
                countSpecialBlock--;
            }
        }
    }

    /// <summary>
    /// ChangeTypeAItem pairs this with IncreaseCountBlock(..., false), so a normal block converted
    /// to red or black moves one unit from countBlock to countSpecialBlock. Already special pieces
    /// change neither counter.
    /// </summary>
    private void ChangeCountSpecialBlock(PawnTypes pawnType)
    {
        if ((pawnType == PawnTypes.Block_01) || (pawnType == PawnTypes.Block_02) || (pawnType == PawnTypes.Block_04) || (pawnType == PawnTypes.Block_03))
        {
            countSpecialBlock++;
        }
    }

    /// <summary>
    /// Waits half of the longest slide, so spawning starts midway through the animation. GodMove
    /// runs first so gods relocate before new pieces take cells; on a god turn, two regular spawns
    /// are followed by one more.
    /// </summary>
    IEnumerator IECreateNewPawn(float time,bool isTurnHaveGod)
    {
        yield return new WaitForSeconds(time);
        //Nếu là turn đã đủ số lần tạo ra god
        GodMove();
        if (isTurnHaveGod)
        {
            CreateNewPawnAfterMove();
            // Draws enum value 6 or 7, since the upper bound is exclusive.
            CreateNewPawn((PawnTypes)Random.Range(6, 8));
        }
        //nếu chưa đủ số lần tạo god
        else
        {
            CreateNewPawnAfterMove();
        }
    }

    //CreateNewPawn after move
    private void CreateNewPawnAfterMove()
    {
        //chance to add special block
        if (levelNumber==2|| levelNumber == 1)
        {
            if (Random.value > 0.4f && countBlock>1)
            {

                CreateNewPawn((PawnTypes)Random.Range(4, 6));
                CreateNewPawn((PawnTypes)Random.Range(4, 6));
            }
            else
            {

                CreateNewPawn((PawnTypes)Random.Range(0, 4));
                CreateNewPawn((PawnTypes)Random.Range(0, 4));
            }
        }
         
      else
        {
            if (Random.value > 0.6f && countBlock > 1)
            {

                CreateNewPawn((PawnTypes)Random.Range(4, 6));
                CreateNewPawn((PawnTypes)Random.Range(4, 6));
            }
            else
            {

                CreateNewPawn((PawnTypes)Random.Range(0, 4));
                CreateNewPawn((PawnTypes)Random.Range(0, 4));
            }
        }
    }

    //check chessboard has empty place( null data)
    //true if has one empty place, in otherhand false
    private bool ChessBoardHasEmptyPlace()
    {
        // A foreach over the 2D array visits every cell. Holes are non-null, so they never count
        // as empty.
        foreach (PawnItem pawnItem in listPawns)
        {
            if (pawnItem == null)
            {
                //this place has no data
                return true;
            }
        }
        //chess board not has one place that no data
        return false;
    }

    #region Game Play
    IEnumerator CheckGameOver()
    {
        // Waits 0.25 s on a 5x5 board and 0.3 s on a 6x6 board.
        yield return new WaitForSeconds(0.05f * Constants.CHESS_BOARD_SIZE);

        // The game ends when normal blocks fill every playable cell. Example: on level 3, 36 - 8 =
        // 28, so it ends at 28 normal blocks. Special blocks and gods don't count toward the
        // limit. The isGameOver flag stops later queued checks from repeating the ending.
        if (!GamePlayEffectManager.Instance.isGameOver && (Constants.CHESS_BOARD_SIZE * Constants.CHESS_BOARD_SIZE)-countHole <= countBlock)
        {          
            AudioManager.Instance.Shot("S_gameover");
            GamePlayEffectManager.Instance.isGameOver = true;
            GamePlay.Instance.isBlockInput = true;
            // Looks up an object named "Canvas" and disables its GraphicRaycaster, so UI buttons
            // stop receiving clicks.
            GameObject.Find("Canvas").GetComponent<GraphicRaycaster>().enabled = false;           
            // The banner coroutine runs alongside; the score texts below are filled in immediately
            // while it is shown.
            StartCoroutine(IEOutOfMoves());
            DisplayHighScore();
            DisplayScore();
            DisplayCrys();
        }
    }

    private void ShowNotiGodInBoard()
    {
        // True when every playable cell except those holding gods holds a normal block and at
        // least one god exists. Example: 5x5 with no holes and one god gives 25 - (0 + 1) = 24 ==
        // countBlock. Input then stays blocked until FindGod hides the notice.
        if ((Constants.CHESS_BOARD_SIZE * Constants.CHESS_BOARD_SIZE) - (countHole + curGodInBroad) == countBlock && curGodInBroad > 0)
        {
            GamePlay.Instance.isBlockInput = true;
            GamePlayEffectManager.Instance.NotiImg.GetComponent<SpriteRenderer>().sprite = GamePlayEffectManager.Instance.listNoti[4];
            GamePlayEffectManager.Instance.NotiImg.SetActive(true);

        }
    }

    /// <summary>
    /// Shows the out-of-moves banner for 1.5 s, then hands over to the GameOverPage through
    /// UIManager.
    /// </summary>
    IEnumerator IEOutOfMoves()
    {
        GamePlayEffectManager.Instance.OutOfMoves.SetActive(true);
        GameObject.Find("Canvas").transform.GetComponent<GraphicRaycaster>().enabled = false;
        yield return new WaitForSeconds(1.5f);
        GamePlayEffectManager.Instance.OutOfMoves.SetActive(false);
        UIManager.Instance.ShowPage("GameOverPage");
    }

    public void DisplayHighScore()
    {
       int scoreInGame = GamePlay.Instance.score;
        // The save slot is the scene number minus 1, so level 1 uses slot 0.
        int scoreSaved = GameManager.LoadHightScore(GamePlayEffectManager.Instance.getCurScene()-1);
        // A tie counts as a new best and shows the badge. The stored value is written back in both
        // branches.
        if(scoreInGame>=scoreSaved)
        {
            GameManager.UpdateHighScore(scoreInGame,GamePlayEffectManager.Instance.getCurScene() - 1);
            GamePlayEffectManager.Instance.txtBest.text = scoreInGame.ToString();
            GamePlayEffectManager.Instance.newHighScore.SetActive(true);
        }
        else
        {
            GameManager.UpdateHighScore(scoreSaved, GamePlayEffectManager.Instance.getCurScene() - 1);
            GamePlayEffectManager.Instance.txtBest.text = scoreSaved.ToString();
            // The new-high-score badge is hidden when the saved score is higher.
            GamePlayEffectManager.Instance.newHighScore.SetActive(false);
        }
    }

    private void  DisplayScore()
    {
        GamePlayEffectManager.Instance.txtYourScore.text = GamePlay.Instance.score.ToString();
    }

    private void DisplayCrys()
    {
        // Shows the gem amount prefixed with "+".
        GamePlayEffectManager.Instance.txtGem.text = "+"+GamePlayEffectManager.Instance.gem;
    }

    #endregion
    #region Convert between 2D-3D
    //Convert position of item in board to position in word with x,y
    public Vector2 GetPosition(int x, int y)
    {
        // Projects grid cells diagonally: x - y sets the horizontal position and x + y the height,
        // so raising either index moves the cell up. Examples: (1,0) gives (0.929, -0.6125), (0,1)
        // gives (-0.929, -0.6125), and (2,2) gives (0, 1.0).
        float _x = (float)((x - y) * 0.929);
        float _y = (float)((x + y) * 0.5375 - 1.15);
        return new Vector2(_x, _y);
    }

    //Convert position of item in board to position in word with position in board
    public Vector2 GetPosition(PositionInBoard posInBoard)
    {
        int _x = posInBoard.GetX();
        int _y = posInBoard.GetY();

        // Same projection, read from a PositionInBoard.
        return GetPosition(_x, _y);
    }
    #endregion

    #region Movement
    //Move all item in board
    public void MoveAllPawns(SwipeDirection dir)
    {
        // These locals hide the listX and listY fields inside this method.
        List<int> listX = new List<int>();
        List<int> listY = new List<int>();

        //Add x and y from 0 to board size to list
        for (int i = 0; i < Constants.CHESS_BOARD_SIZE; i++)
        {
            listX.Add(i);
            listY.Add(i);
        }


        //When swipe up and right, reverse list
        switch (dir)
        {
            case SwipeDirection.Up:
                listY.Reverse();
                break;
            case SwipeDirection.Right:
                listX.Reverse();
                break;
            default:
                break;
        }


        float moveTime = 0f;
        float maxMoveTime = 0f;


        //Special directions
        if (dir == SwipeDirection.Up || dir == SwipeDirection.Down)
        {
            // Each column is processed along y. PawnChangePos updates the grid at once, so later
            // pieces in the same column see cells the earlier ones have just left.
            foreach (int x in listX)
            {
                foreach (int y in listY)
                {
                    moveTime = MoveOnePawn(listPawns[x, y], dir);
                    // The longest slide of the turn sets the spawn delay.
                    maxMoveTime = moveTime > maxMoveTime ? moveTime : maxMoveTime;
                }
            }
        }
        else
        {
            foreach (int y in listY)
            {
                foreach (int x in listX)
                {

                    moveTime = MoveOnePawn(listPawns[x, y], dir);
                    maxMoveTime = moveTime > maxMoveTime ? moveTime : maxMoveTime;
                }
            }
        }


        //Create new pawn 
        curTurn++;
        if (curTurn >= maxTurnCreateGod)
        {
            if (curGodInBroad < maxGodInBroad)
            {
                StartCoroutine(IECreateNewPawn(maxMoveTime * 0.5f,true));
            }
            else
            {
                StartCoroutine(IECreateNewPawn(maxMoveTime * 0.5f, false));
            }
            curTurn = 0;
        }
        else
        {
            StartCoroutine(IECreateNewPawn(maxMoveTime * 0.5f,false));
        }

    }

    IEnumerator IEShowNoti()
    {
        // Waits 0.35 s on a 5x5 board or 0.42 s on a 6x6 board before checking for the god notice.
        yield return new WaitForSeconds(0.07f * Constants.CHESS_BOARD_SIZE);

        ShowNotiGodInBoard();
    }
    private void GodMove()
    {
        // On a full board no god moves; the notice check runs instead.
        if (!ChessBoardHasEmptyPlace())
        {
            ShowNotiGodInBoard();
            return;
        }
        // listGod keeps a god from moving twice in one pass. The foreach walks the grid in index
        // order, so a god moved into a later cell would otherwise be met again.
        List<PawnItem> listGod = new List<PawnItem>();
        foreach (PawnItem pawnItem in listPawns)
        {
            //Nếu là god
            if (pawnItem != null && pawnItem.IsGod() && !listGod.Contains(pawnItem))
            {
                //Nếu không phải là turn đầu tiên đc tạo ra
                if (!pawnItem.GetIsFirstTime())
                {
                    listGod.Add(pawnItem);

                    int x;
                    int y;
                    // Prefers a random empty orthogonal neighbour. When all neighbours are taken,
                    // the god jumps to any random empty cell instead.
                    List<PositionInBoard> sides = GetSide(pawnItem);
                    if (sides.Count > 0)
                    {
                        //Lấy random phần tử trong cặp kề còn trống 
                        PositionInBoard tplace = sides[Random.Range(0, sides.Count)];
                        x = tplace.GetX();
                        y = tplace.GetY();
                        if (pawnItem.IsGod())
                        {
                            pawnItem.GodMove();
                        }

                    }
                    else
                    {
                        //Nếu type God
                        do
                        {
                            // This search ends because an empty cell was confirmed above. Gods
                            // moved earlier in the pass each free one cell as they take another,
                            // so the number of empty cells does not fall.
                            x = Random.Range(0, Constants.CHESS_BOARD_SIZE);
                            y = Random.Range(0, Constants.CHESS_BOARD_SIZE);
                        } while (listPawns[x, y] != null);
                        if (pawnItem.IsGod())
                        {
                            pawnItem.GodJump();
                        }
                    }

                    // The grid is updated before the tween, so later gods in this pass and the
                    // next spawns already see the new position.
                    PawnChangePos(pawnItem, pawnItem.GetPositionInBoard(), new PositionInBoard(x, y));
                    // A linear 0.28 s tween that, when finished, calls OnCompleteGodMove on this
                    // object with the moved PawnItem.
                    iTween.MoveTo(pawnItem.GetPawnObj(), iTween.Hash("position", (Vector3)GetPosition(x, y), "time", 0.28f,"easetype",iTween.EaseType.linear, "oncomplete", "OnCompleteGodMove", "oncompletetarget", gameObject,"oncompleteparams",pawnItem));
                }
                else
                {
                    pawnItem.SetIsFirstTime(false);
                }
            }
        }
    }

    /// <summary>
    /// Runs after the god's move tween ends. If the piece is still a god, its sorting order and
    /// standing animation are restored.
    /// </summary>
    void OnCompleteGodMove(PawnItem god)
    {
        if (god.IsGod())
        {
            god.InitOrderInLayer();
            god.GodStand();
        }
    }
    private List<PositionInBoard> GetSide(PawnItem pawnGod)
    {
        // Returns the empty orthogonal neighbours in the order +x, -x, +y, -y, checking bounds
        // first. Example: a god at (0,0) on an empty board gets [(1,0), (0,1)].
        int x = pawnGod.GetPositionInBoard().GetX();
        int y = pawnGod.GetPositionInBoard().GetY();
        List<PositionInBoard> sides = new List<PositionInBoard>();

        if ((x + 1 < Constants.CHESS_BOARD_SIZE) && (listPawns[x + 1, y] == null))
        {
            sides.Add(new PositionInBoard(x + 1, y));
        }


        if ((x - 1 >= 0) && (listPawns[x - 1, y] == null))
        {
            sides.Add(new PositionInBoard(x - 1, y));
        }


        if ((y + 1 < Constants.CHESS_BOARD_SIZE) && (listPawns[x, y + 1] == null))
        {
            sides.Add(new PositionInBoard(x, y + 1));
        }


        if ((y - 1 >= 0) && (listPawns[x, y - 1] == null))
        {
            sides.Add(new PositionInBoard(x, y - 1));
        }

        return sides;
    }
    //Move one pawn to target position in board and return time to move
    private float MoveOnePawn(PawnItem pawn, SwipeDirection dir)
    {
        // Empty cells, blocks, gods and holes never slide; they return 0 so they don't affect the
        // spawn delay.
        if (pawn == null || pawn.IsBlockPawn() ||pawn.IsGod() ||pawn.IsNone())
        {
            return 0f;
        }

        PositionInBoard targetPos = GetTargetPosInBoard(pawn.GetPositionInBoard(), dir);
        float targetTime = 0f;
        if (targetPos.GetX() != pawn.GetPositionInBoard().GetX() || targetPos.GetY() != pawn.GetPositionInBoard().GetY())
        {
            // Moves happen along one axis only, so if the x difference is 0 the y difference gives
            // the distance.
            int step = pawn.GetPositionInBoard().GetX() - targetPos.GetX();

            if (step == 0)
            {
                step = pawn.GetPositionInBoard().GetY() - targetPos.GetY();
            }

            step = Mathf.Abs(step);
            // 0.2 s per cell. Example: a 3-cell slide takes 0.6 s.
            targetTime = step * 0.2f;

            //Change position of pawns
            PawnItem targetPawn = PawnChangePos(pawn, pawn.GetPositionInBoard(), targetPos);

            if (pawn.GetPawnObj() != null)
            {
                if(targetPawn.IsBlockPawn())
                {
                    targetPawn.ChangeOrderInLayerBlock();
                }
               
                pawn.InitOrderInLayer();
                // At tween start, iTween passes the mover, the piece it lands on and the travel
                // time to OnStartMoveOnePawn.
                iTween.MoveTo(pawn.GetPawnObj(), iTween.Hash("position", (Vector3)GetPosition(targetPos), "time", targetTime, "onstart", "OnStartMoveOnePawn", "onstarttarget", gameObject, "onstartparams", new object[] {pawn,targetPawn,targetTime }));
            }

        }

        return targetTime;
    }

    //khi pawn di chuyển bắt đầu
    void  OnStartMoveOnePawn(object[] args)
    {
        StartCoroutine(IEPawnChangeType((PawnItem)args[0], (PawnItem)args[1], (float)args[2]));
    }
    
    IEnumerator IEPawnChangeType(PawnItem pawn, PawnItem targetPawn, float time)
    {
        // The reaction is capped at 0.28 s. Example: a 0.6 s slide resolves at 0.28 s.
        if(time > 0.28f)
        {
            time = 0.28f;
        }
        yield return new WaitForSeconds(time);
        // The grid cell already holds the mover, because PawnChangePos overwrote the block. Only
        // the block's object and its count are left to remove here.
        if (targetPawn.IsBlockPawn())
        {
            switch (targetPawn.GetPawnType())
            {
                case PawnTypes.Block_black:
                    {
                        // On a black block, the mover is removed from the grid and destroyed when
                        // PawnTypeDown returns true. On a red block, the same happens when
                        // PawnTypeUp returns false.
                        if (pawn.PawnTypeDown())
                        {
                            listPawns[targetPawn.GetPositionInBoard().GetX(), targetPawn.GetPositionInBoard().GetY()] = null;
                            Destroy(pawn.GetPawnObj());
                            // The removed mover is taken out of the normal block count.
                            countBlock -= 1;
                        }
                        break;
                    }
                case PawnTypes.Block_red:
                    if (!pawn.PawnTypeUp())
                    {
                        listPawns[targetPawn.GetPositionInBoard().GetX(), targetPawn.GetPositionInBoard().GetY()] = null;
                        Destroy(pawn.GetPawnObj());
                        countBlock -= 1;
                    }
                    break;
            }
            // Runs whether or not the mover survived, so landing on any red or black block always
            // consumes it.
            IncreaseCountSpecialBlock(targetPawn.GetPawnType(), false);
            Destroy(targetPawn.GetPawnObj());
        }
    }

    //dallay khi để hiện effec chuyển hình
    void DelayDestroyTargetPawn(PawnItem targetPawn)
    {
        StartCoroutine(IEDelayDestroyTargetPawn(targetPawn));
    }

    IEnumerator IEDelayDestroyTargetPawn(PawnItem targetPawn)
    {
        yield return new WaitForSeconds(0.6f);
        Destroy(targetPawn.GetPawnObj());
    }
    /// <summary>
    /// Converts the eight cells around the god: (x±1, y) and (x±1, y±1) through the x branches,
    /// plus (x, y±1) through the last ChangeTypeCol. Every index is bounds-checked. Example: a god
    /// at (0,0) touches (1,0), (1,1) and (0,1).
    /// </summary>
    private void ChangeTypeAroundGod(PositionInBoard posInBoard,PawnTypes type)
    {

        int x = posInBoard.GetX();
        int y = posInBoard.GetY();

        if (x + 1 < Constants.CHESS_BOARD_SIZE)
        {
            ChangeTypeAItem(x + 1, y, type);
            ChangeTypeCol(x + 1, y, type);
        }

        if (x - 1 >= 0)
        {
            ChangeTypeAItem(x - 1, y, type);
            ChangeTypeCol(x - 1, y, type);

        }

        // ChangeTypeCol touches only (x, y±1), so the god's own cell is never converted; it is
        // cleared below instead.
        ChangeTypeCol(x, y, type);

        //Delete god
        Destroy(listPawns[x, y].GetPawnObj());
        listPawns[x, y] = null;

        // The effect plays on the god's cell after it has been nulled, so this cell always gets
        // the effect.
        EffectBlockAroundGod(posInBoard.GetX(), posInBoard.GetY(), type);

    }

    private void ChangeTypeCol(int x,int y,PawnTypes type)
    {
        if (y + 1 < Constants.CHESS_BOARD_SIZE)
        {
            ChangeTypeAItem(x, y + 1, type);
        }

        if (y - 1 >= 0)
        {
            ChangeTypeAItem(x, y - 1, type);
        }
    }

    /// <summary>
    /// A neighbouring god is destroyed outright and uncounted. Holes are left alone. Any other
    /// piece has its counters moved before its type changes, so the helpers read the old type.
    /// </summary>
    private void ChangeTypeAItem(int row,int col,PawnTypes type)
    {
        if (listPawns[row, col] != null)
        {
            if (listPawns[row, col].IsGod())
            {
                Destroy(listPawns[row, col].GetPawnObj());
                listPawns[row, col] = null;
                curGodInBroad--;
            }
            else
            {
                if (!listPawns[row, col].IsNone())
                {
                    ChangeCountSpecialBlock(listPawns[row, col].GetPawnType());
                    IncreaseCountBlock(listPawns[row, col].GetPawnType(),false);
                    listPawns[row, col].ChangePawnType(type);
                }
            }
        }
        // Called for every visited cell, including empty ones.
        EffectBlockAroundGod(row, col, type);
    }
    private void EffectBlockAroundGod(int x,int y,PawnTypes types)
    {
        GameObject effect = null;
        Vector2 curPos = GetPosition(new PositionInBoard(x,y));
        // Empty cells and non-hole pieces get the red or black effect, and holes get none. A type
        // other than red or black produces no effect.
        if (listPawns[x,y]!=null)
        {
            if (listPawns[x, y].GetPawnType() != PawnTypes.None)
            {
                if (types == PawnTypes.Block_red)
                {
                    effect = Instantiate(GamePlayEffectManager.Instance.effectBlockAroundGodRed);                  
                }
                else if(types == PawnTypes.Block_black)
                {
                    effect = Instantiate(GamePlayEffectManager.Instance.effectBlockAroundGodBlack);
                }
            }
        }
        else
        {
            if (types == PawnTypes.Block_red)
            {
                effect = Instantiate(GamePlayEffectManager.Instance.effectBlockAroundGodRed);
            }
            else if(types == PawnTypes.Block_black)
            {
                effect = Instantiate(GamePlayEffectManager.Instance.effectBlockAroundGodBlack);
            }
        }
        if (effect != null)
        {
            // Placed 0.1065 below the cell's position and removed after 1 s by the coroutine.
            effect.transform.position = new Vector3(curPos.x, curPos.y - 0.1065f);
            StartCoroutine(IEEffectBlockAroundGod(effect));
        }
    }

    IEnumerator IEEffectBlockAroundGod(GameObject effect)
    {
        yield return new WaitForSeconds(1f);
        Destroy(effect);
    }

    //Pawn change position
    private PawnItem PawnChangePos(PawnItem pawn, PositionInBoard fromPos, PositionInBoard toPos)
    {
        // Writes the mover into toPos and then clears fromPos. Equal positions would leave the
        // cell empty; both callers pass distinct cells.
        PawnItem targetPawn = listPawns[toPos.GetX(), toPos.GetY()];
        listPawns[toPos.GetX(), toPos.GetY()] = pawn;
        listPawns[fromPos.GetX(), fromPos.GetY()] = null;

        pawn.SetPositionInBoard(toPos);

        if (targetPawn == null)
        {
            targetPawn = new PawnItem();
        }

        return targetPawn;
    }

    //Get new postion by move direction
    private PositionInBoard GetTargetPosInBoard(PositionInBoard posInBoard, SwipeDirection dir)
    {
        switch (dir)
        {
            case SwipeDirection.Up:
                return new PositionInBoard(posInBoard.GetX(), posInBoard.GetY() + GetStepToMove(posInBoard, dir));
            case SwipeDirection.Down:
                return new PositionInBoard(posInBoard.GetX(), posInBoard.GetY() - GetStepToMove(posInBoard, dir));
            case SwipeDirection.Left:
                return new PositionInBoard(posInBoard.GetX() - GetStepToMove(posInBoard, dir), posInBoard.GetY());
            case SwipeDirection.Right:
                return new PositionInBoard(posInBoard.GetX() + GetStepToMove(posInBoard, dir), posInBoard.GetY());
            default:
                break;
        }
        return new PositionInBoard(0, 0);
    }

    //Get step
    private int GetStepToMove(PositionInBoard currentPos, SwipeDirection dir)
    {
        int step = 0;
        int cur = 0;


        switch (dir)
        {
            case SwipeDirection.Up:
                cur = currentPos.GetY();
                if (cur < Constants.CHESS_BOARD_SIZE - 1)
                {
                    for (int i = cur + 1; i < Constants.CHESS_BOARD_SIZE; i++)
                    {
                        // isX true keeps x fixed and varies y, which is the case for Up and Down.
                        int oneStepMove = GetOneStepMoveOrNot(currentPos, i, true);
                        if (oneStepMove >= 0)
                        {
                            step += oneStepMove;
                        }
                        else
                        {
                            if (oneStepMove == -1)
                            {
                                step++;
                                break;
                            }
                            else if (oneStepMove == -2)
                            {
                                break;
                            }
                            else
                            {
                                break;
                            }

                        }
                    }
                }
                break;
            case SwipeDirection.Down:
                cur = currentPos.GetY();
                if (cur > 0)
                {
                    for (int i = cur - 1; i >= 0; i--)
                    {
                        int oneStepMove = GetOneStepMoveOrNot(currentPos, i, true);
                        if (oneStepMove >= 0)
                        {
                            step += oneStepMove;
                        }
                        else
                        {
                            if (oneStepMove == -1)
                            {
                                step++;
                                break;
                            }
                            else if (oneStepMove == -2)
                            {
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                break;
            case SwipeDirection.Right:
                cur = currentPos.GetX();
                if (cur < Constants.CHESS_BOARD_SIZE - 1)
                {
                    for (int i = cur + 1; i < Constants.CHESS_BOARD_SIZE; i++)
                    {
                        int oneStepMove = GetOneStepMoveOrNot(currentPos, i, false);
                        if (oneStepMove >= 0)
                        {
                            step += oneStepMove;
                        }
                        else
                        {
                            if (oneStepMove == -1)
                            {
                                step++;
                                break;
                            }
                            else if (oneStepMove == -2)
                            {
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }

                break;
            case SwipeDirection.Left:
                cur = currentPos.GetX();
                if (cur > 0)
                {
                    for (int i = cur - 1; i >= 0; i--)
                    {
                        int oneStepMove = GetOneStepMoveOrNot(currentPos, i, false);
                        if (oneStepMove >= 0)
                        {
                            step += oneStepMove;
                        }
                        else
                        {
                            if (oneStepMove == -1)
                            {
                                step++;
                                break;
                            }
                            else if (oneStepMove == -2)
                            {
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                break;
            default:
                break;
        }

        return step;
    }

    /// <summary>
    /// Maps the scanned index onto the right axis: isX true reads (x, oneStep) and false reads
    /// (oneStep, y).
    /// </summary>
    private int GetOneStepMoveOrNot(PositionInBoard currentPos, int oneStep, bool isX)
    {
        if (isX)
        {
            return CheckNull(currentPos.GetX(), oneStep, currentPos);
        }
        return CheckNull(oneStep, currentPos.GetY(), currentPos);
    }


    //CheckNull
    private int CheckNull(int x, int y, PositionInBoard currentPos)
    {
        int curX = currentPos.GetX();
        int curY = currentPos.GetY();
        if (listPawns[x, y] == null)
        {
            return 1; //Đuoi empty --> them 1 bước
        }
        else
        if (listPawns[x, y].IsBlockPawn())
        {
            return -1; //Đuoi block --> them 1 bước roi chan lai
        }
        else
        if (listPawns[x, y].IsGod())
        {
            return -2; //Đuoi god --> chan lai
        }
        else
        if (!listPawns[x, y].IsBlockPawn() )
        {
            return -3; //Đuoi noob --> chan lai
        }
        else
        if (!listPawns[x, y].IsNone() )
        {
            return -3; //Đuoi noob --> chan lai
        }
        //kho vào đây
        return 0;
    }

    /// <summary>
    /// Converts the pointer to world space and looks for colliders on the "God" layer within 0.3
    /// units. It then matches the first hit to the grid piece whose object sits at exactly that
    /// position.
    /// </summary>
    private void FindGod()
    {
        //touch posistion in 3D world
        Vector3 toWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        toWorldPos.z = transform.position.z;

        LayerMask mask = 1 << LayerMask.NameToLayer("God");
        Collider2D[] listGodColliders = Physics2D.OverlapCircleAll(toWorldPos, 0.3f, mask);
        if (listGodColliders.Length > 0)
        {
            //Convert colliders object to vector2 3D
            Vector2 godPos = listGodColliders[0].transform.position;

            // Cells nulled during this loop by ChangeTypeAroundGod are simply read as null later;
            // writing to an array's elements during foreach is allowed.
            foreach (PawnItem item in listPawns)
            {
                    if (item != null && item.GetPawnObj() != null && Vector2.Distance(item.GetPawnObj().transform.position,godPos) == 0)
                    {
                            AudioManager.Instance.Shot("S_tapgod");
                    // A tapped god also dismisses the board-full notice and reopens input.
                    if (GamePlayEffectManager.Instance.NotiImg.activeSelf)
                    {
                        // Hide And action can tao them
                        GamePlayEffectManager.Instance.NotiImg.SetActive(false);
                        GamePlay.Instance.isBlockInput = false;
                    }



                    //Check whether pawn red or black and new pawn in effect around god will red if god red and in other else
                    PawnTypes newType = (item.GetPawnType() == PawnTypes.God_red) ? PawnTypes.Block_red : PawnTypes.Block_black;
                    //Dem nguoc tu luc xuất hien lại 

                    curTurn = 0;
                        if (newType == PawnTypes.Block_red)
                        {
                            EffectGod(true, item.GetPositionInBoard());
                        } else
                        {
                            EffectGod(false, item.GetPositionInBoard());
                        }

                        curGodInBroad--;
                        // Clamped so that a double decrement can't leave the count negative.
                        if (curGodInBroad < 0)
                        {
                            curGodInBroad = 0;
                        }
                        ChangeTypeAroundGod(item.GetPositionInBoard(), newType);
                    }                
            }
        }
    }

    /// <summary>
    /// Spawns the red or the other god burst 0.105 below the cell. This method does not destroy the
    /// effect.
    /// </summary>
    private void EffectGod(bool isRed,PositionInBoard pos)
    {
        GameObject effect = null;
        if (isRed)
        {
            effect = Instantiate(GamePlayEffectManager.Instance.godRed);
        }
        else
        {
            effect = Instantiate(GamePlayEffectManager.Instance.godBackMap1);
        }
        Vector2 curPos = GetPosition(pos);
        effect.transform.position = new Vector3(curPos.x, curPos.y - 0.105f);
    }

    /// <summary>
    /// Removes one piece at pos; empty cells and holes are skipped. The effect is placed 1.6 above
    /// the collider. Counters drop first, and the fade coroutine receives the PawnItem before its
    /// cell is nulled.
    /// </summary>
    public void DraAction(Collider2D boxCollider,PositionInBoard pos)
    {
        AudioManager.Instance.Shot("S_item1");
        GamePlayEffectManager.Instance.DisInteractableItem();       
        Instantiate(GamePlayEffectManager.Instance.Dra, new Vector3(boxCollider.transform.position.x, boxCollider.transform.position.y + 1.6f), Quaternion.identity);

        if (boxCollider != null && pos != null && listPawns[pos.GetX(),pos.GetY()] != null && !listPawns[pos.GetX(),pos.GetY()].IsNone())
        {
            IncreaseCountBlock(listPawns[pos.GetX(),pos.GetY()].GetPawnType(), false);
            IncreaseCountSpecialBlock(listPawns[pos.GetX(), pos.GetY()].GetPawnType(), false);
            StartCoroutine(IEDraAction(listPawns[pos.GetX(),pos.GetY()]));
            listPawns[pos.GetX(), pos.GetY()] = null;
        }
    }

    IEnumerator IEDraAction(PawnItem pawn)
    {
        // The sprite child is looked up by index equal to the piece's type value.
        Transform go = pawn.GetPawnObj().transform.GetChild((int) pawn.GetPawnType());
        Color objColor = new Color(1, 1, 1, 1);
        if (!pawn.IsGod())
        {
        
            // Alpha drops by 0.2 every 0.1 s, so a non-god fades out in about five steps (about
            // 0.5 s) before being destroyed.
            while (objColor.a > 0.0f)
            {
                objColor.a -= 0.2f;
                go.GetComponent<SpriteRenderer>().color = objColor;
                yield return new WaitForSeconds(0.1f);
            }
        }
        // A god is destroyed immediately. Its removal resets the spawn countdown just as a tap
        // does.
        if (pawn.IsGod())
        {
            curGodInBroad--;
            curTurn = 0;
        }
        Destroy(pawn.GetPawnObj());
    }
    /// <summary>
    /// A coroutine, so callers must start it. After 1 s, every black block on the board turns red;
    /// both types are special, so no counter changes.
    /// </summary>
    public IEnumerator RedAction()
    {


        AudioManager.Instance.Shot("S_item3");
        GamePlayEffectManager.Instance.DisInteractableItem();
        GamePlayEffectManager.Instance.Red.SetActive(true);
        yield return new WaitForSeconds(1f);

        foreach (PawnItem pawnItem in listPawns)
        {
            if (pawnItem != null)
            {
                if (pawnItem.IsBlockPawn() && pawnItem.GetPawnType() == PawnTypes.Block_black)
                {
                    pawnItem.ChangePawnType(PawnTypes.Block_red);

                }

            }
        }
    }

    public void CrossAction(PositionInBoard pos)
    {
        AudioManager.Instance.Shot("S_item2");
        GamePlayEffectManager.Instance.DisInteractableItem();
         // The cross effects sit at the world points stored for this column and row and are
         // rotated ±60°.
         GameObject crossA =Instantiate(GamePlayEffectManager.Instance.CrossA, listX[pos.GetX()], Quaternion.identity);
         GameObject crossB =Instantiate(GamePlayEffectManager.Instance.CrossB, listY[pos.GetY()], Quaternion.identity);
        crossA.transform.rotation= Quaternion.Euler(0, 0, 60);
        crossB.transform.rotation = Quaternion.Euler(0, 0, -60);
        // The row pass runs first and clears the cell at pos, so the column pass sees it as null
        // and handles it only once.
        DestroyRowInBoard(pos);
        DestroyColInBoard(pos);
    }

    /// <summary>
    /// Clears every non-hole piece in row y, with counters and fade handled as in DraAction.
    /// </summary>
    private void DestroyRowInBoard(PositionInBoard posInBoard)
    {
        int row = posInBoard.GetY();
        for (int i = 0; i < Constants.CHESS_BOARD_SIZE; i++)
        {
            if (listPawns[i,row] != null && listPawns[i,row].GetPawnType() != PawnTypes.None)
            {
                IncreaseCountBlock(listPawns[i, row].GetPawnType(), false);
                IncreaseCountSpecialBlock(listPawns[i, row].GetPawnType(), false);
                StartCoroutine(IEDraAction(listPawns[i,row]));
                listPawns[i, row] = null;
            }
        }
    }

    /// <summary>
    /// Clears every non-hole piece in column x the same way.
    /// </summary>
    private void DestroyColInBoard(PositionInBoard posInBoard)
    {
        int col = posInBoard.GetX();
        for (int i = 0; i < Constants.CHESS_BOARD_SIZE; i++)
        {
            if (listPawns[col,i]!=null && listPawns[col, i].GetPawnType() != PawnTypes.None)
            {
                IncreaseCountBlock(listPawns[col, i].GetPawnType(), false);
                IncreaseCountSpecialBlock(listPawns[col, i].GetPawnType(), false);
                StartCoroutine(IEDraAction(listPawns[col,i]));
                listPawns[col, i] = null;
            }
        }
    }
    /// <summary>
    /// A coroutine, so callers must start it. After 1 s, every piece that is not a block, god or
    /// hole becomes Block_04; the counters are not adjusted here.
    /// </summary>
    public IEnumerator GreenAction()
    {
        AudioManager.Instance.Shot("S_item4");
        GamePlayEffectManager.Instance.DisInteractableItem();
        GamePlayEffectManager.Instance.Green.SetActive(true);
        yield return new WaitForSeconds(1f);

        foreach (PawnItem pawnItem in listPawns)
        {
            if (pawnItem != null)
            {
                if ((!pawnItem.IsBlockPawn())  && !pawnItem.IsGod() && !pawnItem.IsNone()  )
                {
                    pawnItem.ChangePawnType(PawnTypes.Block_04);

                }

            }
        }

    }

  

    #endregion

}
