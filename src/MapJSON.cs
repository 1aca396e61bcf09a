using System.Collections.Generic;

/// <summary>
/// One map from StreamingAssets/Maps/World{w}Map{m}.json, read with Newtonsoft.Json.
/// </summary>
public class MapJSON
{
    public int world;
    public int map;
    public int width = 7;
    public int height = 7;
    public int countBorn = 5;
    public List<int> excludeCell = new List<int>();
    public int difficulty;
    public List<Snake> snake = new List<Snake>();
}
