/*
 * Stores unlock state, achievement IDs and best scores for three worlds, built with five maps each
 * and persisted as one JSON string under "WorldJSON". Init loads that string, or builds a fresh
 * set when none is stored or the first map reads as locked. Every change then rewrites the whole
 * string. RocketData uses NextMap and UnlockNextMap to open the following map, and Score uses
 * RegisterScore for bests.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class WorldMapJSON  
{
    public bool Unlocked;
    public string achieveID = string.Empty;
    public int maxScore;

    public bool RegisterScore ( int score )
    {
        // Only a strictly higher score replaces the best; the return value says whether it did.
        if ( score > maxScore )
        {
            maxScore = score;
            return true;
        }
        return false;
    }
}

public class WorldJSON  
{
    public List<WorldMapJSON> world0 = new List<WorldMapJSON>();
    public List<WorldMapJSON> world1 = new List<WorldMapJSON>();
    public List<WorldMapJSON> world2 = new List<WorldMapJSON>();
}

public static class World
{
    public static WorldJSON json;
    private static string namePrefs = "WorldJSON";

    public static bool isInited;

    public static void Init()
    {
        if( json == null )
        {                       
            if( PlayerPrefs.HasKey( namePrefs ) )
            {
                Debug.Log("Trying Init old World");
                string s = PlayerPrefs.GetString( namePrefs, null);
                json = JsonConvert.DeserializeObject<WorldJSON>(s);
                // When the stored first map is locked, every PlayerPrefs key is deleted, coins and
                // field saves included, and a new world set is built.
                if ( !json.world0[0].Unlocked )
                {
                    PlayerPrefs.DeleteAll();
                    Sound.Init();
                    InitNewWorld();
                }
            }
            else
            {
                Debug.Log("Trying Init new World");
                InitNewWorld();
            }
            isInited = true;
            Debug.Log("World is inited");
        }
    }

    private static void InitNewWorld()
    {
        // Машинально написанный кусок 
        json = new WorldJSON();

        json.world0.Add( new WorldMapJSON() );
        // Only world 0 map 0 starts unlocked.
        json.world0[ 0 ].Unlocked = true;
        json.world0.Add( new WorldMapJSON() );
        json.world0.Add( new WorldMapJSON() );
        json.world0.Add( new WorldMapJSON() );
        json.world0.Add( new WorldMapJSON() );

        json.world1.Add( new WorldMapJSON() );
        // Achievement IDs sit on the map whose unlock earns them, since RocketData registers
        // nextMap.achieveID. World 1 map 0 follows world 0 map 4, and world 2 map 4 follows world
        // 2 map 3.
        json.world1[ 0 ].achieveID = "Explorer";
        json.world1.Add( new WorldMapJSON() );
        json.world1.Add( new WorldMapJSON() );
        json.world1.Add( new WorldMapJSON() );
        json.world1.Add( new WorldMapJSON() );


        json.world2.Add( new WorldMapJSON() );
        json.world2.Add( new WorldMapJSON() );
        json.world2.Add( new WorldMapJSON() );
        json.world2.Add( new WorldMapJSON() );
        json.world2.Add( new WorldMapJSON() );
        json.world2[ 4 ].achieveID = "MasterExplorer";

        Save();
    }

    private static void Save()
    {
        string s = JsonConvert.SerializeObject( json );
        PlayerPrefs.SetString( namePrefs, s );
        PlayerPrefs.Save();
    }
    
    public static void UnlockMap ( int world, int map )
    {
        if ( !isInited )
        {
            Init();
        }
        // For a world outside 0 to 2, this new object is marked instead of any stored map, yet
        // Save still runs.
        WorldMapJSON worldMap = new WorldMapJSON();
        switch ( world )
        {
            case 0:
                worldMap = json.world0[map];
                break;
            case 1:
                worldMap = json.world1[map];
                break;
            case 2:
                worldMap = json.world2[map];
                break;
            default:
                break;
        }
        worldMap.Unlocked = true;
        Save();
    }

    /// <summary>
    /// Returns the map after the given one, stepping from map 4 to map 0 of the next world. World 2
    /// map 4 has no next map and gives null. A world outside 0 to 2 gives a new, locked object. It
    /// reads json directly, so Init must have run.
    /// </summary>
    public static WorldMapJSON NextMap ( int world, int map )
    {
        WorldMapJSON worldMap = new WorldMapJSON();
        switch ( world )
        {
            case 0:
                if ( map < 4 )
                {
                    worldMap = json.world0[map + 1];
                }
                else
                {
                    worldMap = json.world1[0];
                }
                break;
            case 1:
                if ( map < 4 )
                {
                    worldMap = json.world1[map + 1];
                }
                else
                {
                    worldMap = json.world2[0];
                }
                break;
            case 2:
                if ( map < 4 )
                {
                    worldMap = json.world2[map + 1];
                }
                else
                {
                    return null;
                }
                break;

            default:
                break;
        }
        return worldMap;
    }

    public static void UnlockNextMap ( WorldMapJSON nextMap )
    {
        // When nextMap came from NextMap it is an element of json, so marking it changes the data
        // that Save writes.
        nextMap.Unlocked = true;
        Save();
    }

    /// <summary>
    /// Does not call Init. Save runs whether or not the score was a new best.
    /// </summary>
    public static void RegisterScore ( int world, int map, int score )
    {
        switch ( world )
        {
            case 0:
                json.world0[map].RegisterScore( score );
                break;
            case 1:
                json.world1[map].RegisterScore( score );
                break;
            case 2:
                json.world2[map].RegisterScore( score );
                break;
            default:
                break;
        }
        Save();
    }

    public static int GetMaxScore ( int world, int map )
    {
        if ( !isInited )
        {
            Init();
        }
        // A world outside 0 to 2 returns 0.
        int score = 0;
        switch ( world )
        {
            case 0:
                score = json.world0[map].maxScore;
                break;
            case 1:
                score = json.world1[map].maxScore;
                break;
            case 2:
                score = json.world2[map].maxScore;
                break;
            default:
                break;
        }
        return score;
    }
}
