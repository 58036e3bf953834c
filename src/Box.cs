/*
 * Holds the board position given to SetPos until GetPos reads it.
 */
using UnityEngine;

public class Box : MonoBehaviour {
    private PositionInBoard pos;

    public void SetPos (PositionInBoard pos) {
        this.pos = pos;
    }

    public PositionInBoard GetPos () {
        return pos;
    }
}
