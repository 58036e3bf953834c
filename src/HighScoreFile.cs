/*
 * Plain serializable records for player progress: UserInfo holds map, star and crystal values
 * behind get/set pairs, and HighScore holds a list of scores.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UserInfo {
    private int map;
    private int star;
    private float Crys;
    private int hightScore;
    /// <summary>
    /// Every field starts at zero.
    /// </summary>
    public static UserInfo GetDefault () {
        return new UserInfo {
        map = 0,
        star = 0,
        Crys = 0,
        hightScore = 0,
    };
}
    public void SetMap (int map) {
        this.map = map;
    }
    public int GetMap () {
        return this.map;
    }
    public void SetStar (int star) {
        this.star = star;
    }
    public int GetStar () {
        return this.star;
    }
    public void SetCry (float Cry) {
        this.Crys = Cry;
    }
    public float GetCry () {
        return this.Crys;
    }
}

[System.Serializable]
public class HighScore {
    public List<int> highScoreList {
        get;
        set;
    }
    public static HighScore GetDefault () {
        // Each call builds a fresh list of four zeros, so defaults never share a list.
        return new HighScore {
        highScoreList = new List<int> { 0, 0, 0, 0 }
    };
}
}
