using UnityEngine;

public class PositionUtil
{
    /// <summary>
    /// The point turned by alpha degrees about the origin; with -30 a swipe reads along the board's
    /// tilted axes.
    /// </summary>
    public static Vector2 PoitFromOxyToOXY(Vector2 point, float alpha)
    {
        float cos = Mathf.Cos(alpha * Mathf.Deg2Rad);
        float sin = Mathf.Sin(alpha * Mathf.Deg2Rad);
        return new Vector2(point.x * cos - point.y * sin, point.x * sin + point.y * cos);
    }
}
