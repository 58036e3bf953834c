/// <summary>
/// Five values: None, then the four directions a swipe goes.
/// </summary>
public enum SwipeDirection
{
    None,
    Left,
    Right,
    Up,
    Down
}
