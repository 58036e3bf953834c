/*
 * Shared static tables and names read by the rest of the game: per-map coordinate pairs, per-map
 * experience values, the flier layer name and animation status strings.
 */
using UnityEngine;

public class Constants {
    /// <summary>
    /// Board width: 5 to start, as the map 2 tables; InitChessBoard sets 5 or 6 for each map.
    /// </summary>
    public static int CHESS_BOARD_SIZE = 5;
    /// <summary>
    /// Values match the indices of Unity's built-in layers; index 3 is absent.
    /// </summary>
    public enum Layers {
        Default = 0,
        TransparentFX = 1,
        IgnoreRayCase = 2,
        Water = 4,
        UI = 5
    }

    /// <summary>
    /// Names follow Unity's built-in tags, numbered here in listing order.
    /// </summary>
    public enum Tags {
        Untagged = 0,
        Respawn = 1,
        Finish = 2,
        EditorOnly = 3,
        MainCamera = 4,
        Player = 5,
        GameController = 6
    }

    /// <summary>
    /// Map 1 has four entries in each table, map 2 has five, and maps 3 and 4 share six.
    /// </summary>
    public static readonly Vector2[] listXMap1 = {
        new Vector2 (-1.32f, -0.33f),
		new Vector2 (-0.53f, 0.26f),
        new Vector2 (0.49f, 0.73f),
        new Vector2 (1.46f, 1.27f),
    };
    public static readonly Vector2[] listYMap1 = {
        new Vector2 (1.44f, -0.33f),
        new Vector2 (0.6f, 0.22f),
        new Vector2 (-0.33f, 0.77f),
        new Vector2 (-1.32f, 1.28f)
    };

    /// <summary>
    /// The map 2 tables mirror each other: the same y steps of 0.5375, with x stepping by 0.929 in
    /// opposite directions and meeting at (0, 1) in the middle.
    /// </summary>
    public static readonly Vector2[] listXMap2 = {
        new Vector2 (-1.858f, -0.075f),
        new Vector2 (-0.929f, 0.4625f),
        new Vector2 (0, 1f),
        new Vector2 (0.929f, 1.5375f),
        new Vector2 (1.858f, 2.075f),
    };
    public static readonly Vector2[] listYMap2 = {
        new Vector2 (1.858f, -0.075f),
        new Vector2 (0.929f, 0.4625f),
        new Vector2 (0, 1f),
        new Vector2 (-0.929f, 1.5375f),
        new Vector2 (-1.858f, 2.075f),
    };
    public static readonly Vector2[] listXMap3_4 = {
        new Vector2 (-2.21f, 0.23f),
        new Vector2 (-1.31f, 0.74f),
        new Vector2 (-0.42f, 1.25f),
        new Vector2 (0.7f, 1.8f),
        new Vector2 (1.55f, 2.4f),
        new Vector2 (2.4f, 2.9f),
    };
    public static readonly Vector2[] listYMap3_4 = {
        new Vector2 (2.4f, 0.07f),
        new Vector2 (1.45f, 0.63f),
        new Vector2 (0.54f, 1.16f),
        new Vector2 (-0.36f, 1.69f),
        new Vector2 (-1.31f, 2.22f),
        new Vector2 (-2.26f, 2.74f),
    };

    /// <summary>
    /// CharFly turns this name into a layer mask, so it must match a layer defined in the project.
    /// </summary>
    public static readonly string LAYER_CHAR_FLY = "CharFly";

    /// <summary>
    /// Three values per map; map 4 repeats 600 for all three.
    /// </summary>
    public static readonly float[] EXP_MAP_1 = {
        30,
        30,
        40
    };
    public static readonly float[] EXP_MAP_2 = {
        100,
        200,
        300
    };
    public static readonly float[] EXP_MAP_3 = {
        400,
        500,
        600
    };
    public static readonly float[] EXP_MAP_4 = {
        600,
        600,
        600
    };
    public static readonly string STATUS_GOD_STAND = "Stand";
    public static readonly string STATUS_GOD_MOVE = "Move";
    public static readonly string STATUS_GOD_JUMP = "Jump";
}
