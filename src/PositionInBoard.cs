/// <summary>
/// A cell of the board.
/// </summary>
public class PositionInBoard
{
    private int x;
    private int y;

    public PositionInBoard(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public int GetX()
    {
        return x;
    }

    public int GetY()
    {
        return y;
    }
}
