/*
 * Plain data classes serialized with Json.NET: the selected level, a field snapshot with its
 * defaults, and two small records with default values.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameJSON  
{
    public int difficulty;
    public int world;
    public int map;

    public string FieldName ()
    {
        // Builds the PlayerPrefs key for a field snapshot from all three values, so each
        // difficulty keeps its own save for each map.
        return "Difficulty" + difficulty + "World" + world + "Map" + map;
    }

    public string LeaderboardName()
    {
        // Shifts world and map to one-based numbers, so world 0, map 0 gives "World1Map1".
        return "World" + ( world + 1 ) + "Map" + ( map + 1 );
    }
}

public class FieldDataJSON  
{
    public int score;
    public int fullScore;

    public int width = 7;
    public int height = 8;
    /// <summary>
    /// FieldData.Save rewrites cell and rocketFail together, one entry per field cell, and
    /// overwrites width and height from the field.
    /// </summary>
    public List<int> cell = new List<int>();
    public List<int> nextCell = new List<int>();
    public List<Snake> snake = new List<Snake>();

    public int tornado;
    public int ufo;
    public int ufoPut;
    public bool mayUfoPut;
    public int earth;
    public int meteorit;
    public int armagedon;

    public List<int> rocketFail = new List<int>();
    public int currentRocketStart;

    public bool videoViewed;
    public bool gameOver;

    public bool helper0;
    public bool helper1;
    public bool helper2;
    public bool helper3;
    public bool helper4;
    public int helperPrice0 = 250;
    public int helperPrice1 = 100;
    public int helperPrice2 = 200;
    public int helperPrice3 = 150;
    public int helperPrice4 = 100;

    public bool dragonSlayer;
}

public class FenceJSON
{
    public int cellID;
    public int position;
    public int strength = 1;
}

public class HelpersJSON
{
    public int helper0 = 50;
    public int helper1 = 10;
    public int helper2 = 25;
    public int helper3 = 15;
}
