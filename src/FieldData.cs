/*
 * Loads and saves the progress of the field being played. Start reads the chosen difficulty, world
 * and map from the "GameJSON" key, then reads the field snapshot stored under a key built from
 * them. Save gathers state from the field, score, disaster, rocket and game-over singletons into
 * json, serializes it at once and arms a countdown. FixedUpdate writes that string to PlayerPrefs
 * when the countdown reaches zero. ResetProgress and ClearCurrentField delete the stored field and
 * disarm the countdown.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;


/// <summary>
/// Отвечает за сохранение-загрузку игры
/// </summary>
public class FieldData : MonoBehaviour
{
    public FieldDataJSON json;
    public GameJSON gameJSON;

    private string jsonToSave;
    /// <summary>
    /// Number of fixed steps between a Save call and the actual write.
    /// </summary>
    private int updateTimer = 10;
    private int curTimer;

    /// <summary>
    /// Key the field snapshot is stored under; it keeps this default when no game settings are
    /// saved.
    /// </summary>
    public string fieldName = "classicField";

    private static FieldData _instance;
    public static FieldData Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        if ( _instance == null )
        {
            _instance = this;
        }
    }

    void Start()
    {
        // Проверяем игроку не сломали?
        if ( PlayerPrefs.HasKey( "GameJSON" ) )
        {
            string s = PlayerPrefs.GetString( "GameJSON", null );
            gameJSON = JsonConvert.DeserializeObject<GameJSON>( s );
            // For difficulty 1, world 0, map 2 the key is "Difficulty1World0Map2".
            fieldName = gameJSON.FieldName();
            // Проверяем игроку не сломали?
            if ( PlayerPrefs.HasKey( fieldName ) )
            {
                string n = PlayerPrefs.GetString( fieldName, null );
                json = JsonConvert.DeserializeObject<FieldDataJSON>( n );
            }
            else
            {
                // A null json makes the next Save start from a new object with default values.
                json = null;
                Debug.LogWarning( "Not have field data JSON ! " );
            }
        }
        else
        {
            // gameJSON is not assigned on this path.
            Debug.LogWarning( "Not have GameJSON ! " );
        }
    }

    //Вызывается в конце генерации.Сохраняет то что сформировалось
    public void Save()
    {
        if ( json == null )
        {
            json = new FieldDataJSON();
        }

        json.videoViewed = GameOverPanel.Instance.videoViewed;
        json.gameOver = Field.Instance.gameOver;

        json.score = Score.Instance.score;
        json.fullScore = Score.Instance.fullScore;
        json.height = Field.Instance.height;
        json.width = Field.Instance.width;
        json.tornado = Disaster.Instance.tornado;
        json.ufo = Disaster.Instance.ufo;
        json.ufoPut = Disaster.Instance.ufoPut;
        json.mayUfoPut = Disaster.Instance.mayUfoPut;
        json.earth = Disaster.Instance.earth;
        json.meteorit = Disaster.Instance.meteorit;
        json.armagedon = Disaster.Instance.armagedon;
        json.currentRocketStart = RocketData.Instance.currentRocketStart;

        json.helper0 = Field.Instance.helper0;
        json.helper1 = Field.Instance.helper1;
        json.helper2 = Field.Instance.helper2;
        json.helper3 = Field.Instance.helper3;
        json.helper4 = Field.Instance.helper4;

        json.helperPrice0 = Field.Instance.helperPrice0;
        json.helperPrice1 = Field.Instance.helperPrice1;
        json.helperPrice2 = Field.Instance.helperPrice2;
        json.helperPrice3 = Field.Instance.helperPrice3;
        json.helperPrice4 = Field.Instance.helperPrice4;

        if ( json.cell == null )
        {
            json.cell = new List<int>();
        }
        else
        {
            json.cell.Clear();
        }

        if ( json.rocketFail == null )
        {
            json.rocketFail = new List<int>();
        }
        else
        {
            json.rocketFail.Clear();
        }

        // cell and rocketFail are filled in the same loop, so index i in both lists belongs to the
        // same field cell.
        for ( int i = 0; i < Field.Instance.cell.Count; i++ )
        {
            json.cell.Add( Field.Instance.cell[i].number );
            json.rocketFail.Add( Field.Instance.cell[i].rocketFail );
        }

        if ( json.nextCell == null )
        {
            json.nextCell = new List<int>();
        }
        else
        {
            json.nextCell.Clear();
        }
        for ( int i = 0; i < Field.Instance.nextCell.Count; i++ )
        {
            json.nextCell.Add( Field.Instance.nextCell[i].number );
        }

        json.snake.Clear();
        json.snake.AddRange( Field.Instance.snake );

        // Serializing here fixes the snapshot; changes made before the delayed write are not
        // included unless Save runs again.
        jsonToSave = JsonConvert.SerializeObject( json );

        // Each Save restarts the countdown, so several calls within the window lead to a single
        // write of the latest snapshot.
        curTimer = updateTimer;
    }

    public void ResetProgress()
    {
        // A pending write would bring the deleted field back.
        curTimer = 0;
        // Deleting and saving before the scene load leaves no stored field for the next Start to
        // read.
        PlayerPrefs.DeleteKey( fieldName );
        PlayerPrefs.Save();
        Fader.Instance.LoadScene( string.Empty );
    }

    void FixedUpdate()
    {
        // The counter keeps going below zero between saves; only the step that hits exactly zero
        // writes.
        curTimer--;
        if ( curTimer == 0 )
        {
            PlayerPrefs.SetString( fieldName, jsonToSave );
            PlayerPrefs.Save();
        }
    }

    public void ClearCurrentField()
    {
        curTimer = 0;
        PlayerPrefs.DeleteKey( fieldName );
        PlayerPrefs.Save();
    }
}
