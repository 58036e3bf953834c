/*
 * Runs one round of the board game. On start it subscribes to swipe events, shows the score, and
 * shows an intro object that iTween shrinks from 2.5 to 1 over 1.5 s before hiding it; it also
 * loads the user info. Swipes move all pawns on ChessBoard, with a 0.3 s lock between moves. Mouse
 * clicks on a box apply whichever power is selected in GamePlayEffectManager. Reset clears the
 * boxes and state and reruns Start, unsubscribing first so the handler is attached only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlay : SingletonMonoBehaviour<GamePlay>
{
    public GameObject scoreObj, startObj;
    public int score = 0;
    public GameObject box;
    public Transform boxParent;
    public UserInfo user;
    public bool isBlockInput = false;

    private bool isSwipe = true;

    // Use this for initialization
    private void Start()
    {
        InitGamePlay();
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            FindPos();
        }
    }

    private void InitGamePlay()
    {
        // Swipe is a static event, so every subscription made here must be matched by the -= in
        // Reset or BackMap.
        InputManager.Swipe += OnSwipe;
        scoreObj.GetComponent<Text>().text = score.ToString();
        startObj.SetActive(true);
        startObj.transform.localScale = new Vector3(2.5f,2.5f,2.5f);
        iTween.ScaleTo(startObj, iTween.Hash("scale", new Vector3(1.0f, 1.0f),
                                                    "time", 1.5f,
                                                    "oncomplete", "oncompleteStart",
                                                    "oncompletetarget", this.gameObject));

        user = GameManager.LoadUserInfor();
    }

    public void Reset()
    {
        score = 0;
        // Destroy takes effect at the end of the frame, so childCount stays the same while this
        // loop runs.
        for (int i = 0; i < boxParent.childCount; i++)
        {
            Destroy(boxParent.GetChild(i).gameObject);
        }
        InputManager.Swipe -= OnSwipe;
        GameObject.Find("Canvas").transform.GetComponent<GraphicRaycaster>().enabled = true;
        isSwipe = true;
        isBlockInput = false;
        Start();
    }

    public void BackMap()
    {
        InputManager.Swipe -= OnSwipe;
    }

    public void OnSwipe(SwipeDirection swipe)
    {
        if (isSwipe && !isBlockInput)
        {
            AudioManager.Instance.Shot("S_swipe");
            ChessBoard.Instance.MoveAllPawns(swipe);
            // Blocks further swipes until IESwipe sets the flag back, 0.3 scaled seconds later.
            isSwipe = !isSwipe;
            StartCoroutine(IESwipe());
        }
    }

    private IEnumerator IESwipe()
    {
        
        yield return new WaitForSeconds(0.3f);
        isSwipe = true;
    }

    void oncompleteStart()
    {
        startObj.SetActive(false);
    }

    public void CreateBox()
    {
        for (int i = 0; i < Constants.CHESS_BOARD_SIZE; i++)
        {
            for (int j = 0; j < Constants.CHESS_BOARD_SIZE; j++)
            {
                // Creates one box per cell, CHESS_BOARD_SIZE squared in all, each named by its
                // cell; for example, i 2 and j 3 give Box_2_3.
                GameObject obj = Instantiate(box, ChessBoard.Instance.GetPosition(i, j), Quaternion.identity, boxParent);
                PositionInBoard pos = new PositionInBoard(i, j);
                obj.name = "Box_" + i + "_" + j;
                obj.GetComponent<Box>().SetPos(pos);
            }
        }
    }

    private void FindPos()
    {
        Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        touchPos.z = this.transform.position.z;
        int layerMask = 1 << LayerMask.NameToLayer("Box");
        // A 0.01-unit circle on the Box layer works as a point test at the clicked spot.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(touchPos, 0.01f, layerMask);
        if (colliders.Length > 0)
        {
            PositionInBoard pos = colliders[0].gameObject.GetComponent<Box>().GetPos();
            // sprite selects the pending power: 0 acts on the clicked box and its cell, 1 on its
            // cell, and 2 and 3 start board-wide coroutines that take no position.
            if (GamePlayEffectManager.Instance.sprite == 0)
            {
                ChessBoard.Instance.DraAction(colliders[0], pos);
            }
            else if (GamePlayEffectManager.Instance.sprite == 1)
            {
                ChessBoard.Instance.CrossAction(pos);
            }
            else if (GamePlayEffectManager.Instance.sprite == 2)
            {
                StartCoroutine(ChessBoard.Instance.RedAction());
            }
            else if (GamePlayEffectManager.Instance.sprite == 3)
            {
                StartCoroutine(ChessBoard.Instance.GreenAction());
            }
            // Any hit on a box clears the selection, whatever value it held.
            GamePlayEffectManager.Instance.sprite = -1;
        }
    }
}
