/*
 * Wraps one pawn's GameObject, whose children hold one visual per PawnTypes value, indexed by the
 * enum's integer value; the child for the current type is switched on. The type can step up or
 * down through the Block levels, and stepping past either end triggers crystal and score effects
 * in GamePlayEffectManager instead of a change. Every type change recomputes the sorting order
 * from the board position, so cells with a larger x + y draw behind. God pawns use a Spine
 * SkeletonAnimation whose animation name is set here.
 */
using UnityEngine;

public class PawnItem
{
    private GameObject pawnObj;
    private PawnTypes type;
    private PositionInBoard posInBoard;
    private bool isFirstTime = false;

    public PawnItem() { }

    public PawnItem(GameObject pawnObj, PawnTypes type , PositionInBoard posInBoard)
    {
        this.pawnObj = pawnObj;
        this.type = type;
        this.posInBoard = posInBoard;

        // Requires the object to have a child at index (int)type.
        pawnObj.transform.GetChild((int)type).gameObject.SetActive(true);
        pawnObj.name = type.ToString();
        isFirstTime = true;

        InitOrderInLayer();
    }

    public void ChangePawnType(PawnTypes type)
    {
        // Without an object the call does nothing, and the type field is left unchanged as well.
        if (pawnObj == null) return;
        pawnObj.transform.GetChild((int)this.type).gameObject.SetActive(false);
        this.type = type;
        pawnObj.transform.GetChild((int)this.type).gameObject.SetActive(true);

        InitOrderInLayer();
    }

    public bool PawnTypeUp()
    {
        // Relies on the Block values being consecutive in PawnTypes. At Block_04 the type stays
        // the same, the effects fire, and false tells the caller that no level was gained.
        if (type < PawnTypes.Block_04)
        {
            ChangePawnType((PawnTypes)((int)type + 1));
            return true;
        }
        else
        {
            GamePlayEffectManager.Instance.GetCrys(pawnObj, GamePlayEffectManager.Instance.curMap);
            GamePlayEffectManager.Instance.GetScore5(pawnObj);
            return false;
        }
    }

    public bool PawnTypeDown()
    {
        // At Block_01 the type stays the same and true signals that the bottom was reached; any
        // other type moves to the previous enum value.
        if (type == PawnTypes.Block_01 && pawnObj != null)
        {
            GamePlayEffectManager.Instance.GetCrys(pawnObj, GamePlayEffectManager.Instance.curMap);
            GamePlayEffectManager.Instance.GetScore1(pawnObj);
            return true;
        }
        ChangePawnType((PawnTypes)((int)type - 1));
        return false;
    }

    public bool IsBlockPawn()
    {
        switch (type)
        {
            case PawnTypes.Block_black:
            case PawnTypes.Block_red:
                return true;
            default:
                return false;
        }
    }

    public bool IsGod()
    {
        switch (type)
        {
            case PawnTypes.God_red:
            case PawnTypes.God_black:
                return true;
            default:
                return false;
        }
    }

    public bool IsNone()
    {
        if (type == PawnTypes.None)
            return true;
        else
            return false;
    }

    //SpriteOrder
    public void ChangeOrderInLayerBlock()
    {
        // For example, position (2, 3) gives 45, lower than the 95 it gets from InitOrderInLayer.
        int order = 50 - (posInBoard.GetX() + posInBoard.GetY());
        ChangeOrderInLayer(order);
    }

    public void InitOrderInLayer()
    {
        if (IsGod())
        {
            // Gods get 200 − (x + y) and other pawns 100 − (x + y), so gods draw above other pawns
            // whenever x + y is under 100, and a lower x + y draws in front. Position (2, 3) gives
            // 195 for a god and 95 otherwise.
            ChangeOrderInLayer(200 - (posInBoard.GetX() + posInBoard.GetY()));
        }
        else
        {
            int order = 100 - (posInBoard.GetX() + posInBoard.GetY());
            ChangeOrderInLayer(order);
        }
    }

    public void ChangeOrderInLayer(int order)
    {
        if (pawnObj != null)
        {
            // God types render through the SkeletonAnimation's MeshRenderer, and every order
            // change also resets them to the stand animation.
            if (type != PawnTypes.God_black && type != PawnTypes.God_red)
            {
                pawnObj.transform.GetChild((int)type).gameObject.GetComponent<SpriteRenderer>().sortingOrder = order;
            }
            else
            {
                pawnObj.transform.GetChild((int)type).gameObject.GetComponent<Spine.Unity.SkeletonAnimation>().GetComponent<MeshRenderer>().sortingOrder = order;
                pawnObj.transform.GetChild((int)type).gameObject.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = Constants.STATUS_GOD_STAND;
            }
        }
    }

    //Get,Set
    public GameObject GetPawnObj()
    {
        return pawnObj;
    }

    public PawnTypes GetPawnType()
    {
        return type;
    }

    /// <summary>
    /// Only sets the field; the visible child and the sorting order are not updated.
    /// </summary>
    public void SetPawnType(PawnTypes type)
    {
        this.type = type;
    }

    public PositionInBoard GetPositionInBoard()
    {
        return posInBoard;
    }

    public void SetPositionInBoard(PositionInBoard posInBoard)
    {
        this.posInBoard = posInBoard;
    }

    public void SetIsFirstTime(bool isFirstTime)
    {
        this.isFirstTime = isFirstTime;
    }

    public bool GetIsFirstTime()
    {
        return isFirstTime;
    }

    //GodState
    public void GodJump()
    {
        // The child for the current type must carry a SkeletonAnimation, so this is only valid
        // while the type is a god.
        pawnObj.transform.GetChild((int)type).gameObject.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = Constants.STATUS_GOD_JUMP;
    }

    public void GodStand()
    {
        pawnObj.transform.GetChild((int)type).gameObject.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = Constants.STATUS_GOD_STAND;
    }

    public void GodMove()
    {
        pawnObj.transform.GetChild((int)type).gameObject.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = Constants.STATUS_GOD_MOVE;
    }
}
