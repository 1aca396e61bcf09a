/*
 * Tracks the rockets launched on the current map and drives the unlock of the next map.
 * UpdateRocketValue fills the rocket gauge and counter text; its first call also resolves the next
 * map, the unlock target, the exchange rate and the bonus coins. AddRocket counts a rocket, saves
 * the field, plays the turn animation and then chains popups. The exchange of score to coins comes
 * first. When the target is reached, the unlock animation and an achievement follow, then either
 * the map-unlocked reward or the final congratulation. The per-world sprite lists are keyed by
 * world index so the next map's picture can be looked up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RocketData : MonoBehaviour
{
    [SerializeField]
    private Text rocketStartCountText;
    public int bonusCoinAtMap;
    public int bonusCoinAtPlanet;
    /// <summary>
    /// Rockets needed to unlock the next map, set by SetRocketToUnlock; it stays 0 until that runs.
    /// </summary>
    public int rocketToUnlock { get; private set; }
    /// <summary>
    /// Coins paid when the next map unlocks. The value is bonusCoinAtMap, or bonusCoinAtPlanet when
    /// the current map is map 4.
    /// </summary>
    public int currentBonusCoinAt { get; private set; }
    /// <summary>
    /// Количество звезд, которые собрала ракета, надо запомнить между уровнями
    /// Ставиться скриптом, установка здесь обнулится
    /// </summary>
    [HideInInspector]
    public int currentRocketStart;
    public Image Filler;
    public Animator RocketTurnAnimator;

    public Image NextMapImage;
    public Text NextMapDescriptionOnPopup;
    public Image NextMapImageOnPopup;
    public Text NextMapNameOnPopup;
    public Text NextMapBonusOnPopup;
    public Image LockerImage;

    public List<Sprite> NextMapListWorld0 = new List<Sprite>();
    public List<Sprite> NextMapListWorld1 = new List<Sprite>();
    public List<Sprite> NextMapListWorld2 = new List<Sprite>();
    /// <summary>
    /// Filled in Awake so that world indices 0, 1 and 2 reach their sprite lists.
    /// </summary>
    private Dictionary<int, List<Sprite>> NextMapLists = new Dictionary<int, List<Sprite>>();
    [HideInInspector]
    public WorldMapJSON nextMap;
    /// <summary>
    /// Guards SetNextMapRocketValue so the next-map lookup and popup setup run once per component.
    /// </summary>
    private bool isImageSet;

    public static RocketData Instance { get; private set; }

    void Awake()
    {
        if ( Instance == null )
        {
            Instance = this;
        }
        NextMapLists.Add( 0, NextMapListWorld0 );
        NextMapLists.Add( 1, NextMapListWorld1 );
        NextMapLists.Add( 2, NextMapListWorld2 );

        currentBonusCoinAt = 0;
    }

    /// <summary>
    /// Setting UI for rocket state
    /// </summary>
    public void UpdateRocketValue()
    {
        // This must run first because it sets nextMap and rocketToUnlock, which the lines below
        // use. The gauge is empty when the next map is already unlocked, or on the last map once
        // the congratulation flag is stored. Otherwise it shows the remaining share: 1 of 3
        // rockets gives 1 - 1/3 ≈ 0.67.
        SetNextMapRocketValue();

        // Текуший уровень
        Filler.fillAmount = ( ( nextMap != null && nextMap.Unlocked ) || ( nextMap == null && PlayerPrefs.HasKey( "CongratulationPopupShow" ) ) ) ? 0 : ( 1 - ( 1f / rocketToUnlock ) * currentRocketStart );
        // The same condition picks the text: the bare count once unlocked, otherwise a count such
        // as "1/3".
        rocketStartCountText.text = ( ( nextMap != null && nextMap.Unlocked ) || ( nextMap == null && PlayerPrefs.HasKey( "CongratulationPopupShow" ) ) ) ? string.Format( "{0}", currentRocketStart ) : string.Format( "{0}/{1}", currentRocketStart, rocketToUnlock );
        // Snapshots the current score as the amount to exchange for coins.
        Score.Instance.scoreToExchange = Score.Instance.score;
    }

    /// <summary>
    /// Закидывает ракету в космос
    /// </summary>
    public void AddRocket()
    {
        currentRocketStart++;

        SFX.RocketScore();
        // Everything inside this callback runs after the "RocketTurn" animation. The Save and
        // analytics below therefore run first, with the counter already raised.
        Disaster.Instance.InvokeAfterAnim( RocketTurnAnimator, "RocketTurn", () =>
                                        {
                                            UpdateRocketValue();
                                            Score.Instance.exchangeTime = true;
                                            PopupGameMenu.Instance.SetExchangeValueText( Score.Instance.scoreToExchange );
                                            // This is the default hide action. It is replaced
                                            // below when this rocket reaches the target, and in
                                            // that case FirstRocket is not registered from here.
                                            PopupGameMenu.Instance.ActionOnHidePopup = () =>
                                                {
                                                    Achievements.RegisterAchievement( "FirstRocket" );
                                                };

                                            // Equality means only the rocket that hits the target
                                            // unlocks; later rockets on the same map skip this
                                            // block.
                                            if ( currentRocketStart == rocketToUnlock )
                                            {
                                                if ( nextMap != null && !nextMap.Unlocked )
                                                {
                                                    World.UnlockNextMap( nextMap );
                                                }
                                                // World 2, map 4 is the last map. Reaching its
                                                // target records the congratulation flag in
                                                // GameManager and in PlayerPrefs, which the gauge,
                                                // text and locker conditions check.
                                                if ( FieldData.Instance.gameJSON.world == 2 && FieldData.Instance.gameJSON.map == 4 )
                                                {
                                                    GameManager.Instance.CongratulationPopupShow = 1;
                                                    PlayerPrefs.SetInt( "CongratulationPopupShow", 1 );
                                                    PlayerPrefs.Save();
                                                }
                                                // Because isImageSet is already true, this call does
                                                // not recompute nextMap or the locker. It only
                                                // refreshes the gauge, now empty, and the text, now
                                                // the bare count.
                                                UpdateRocketValue();
                                                // Once the exchange popup hides, this plays
                                                // "UnlockLevel", registers the next map's
                                                // achievement, and sets what happens when that
                                                // achievement closes.
                                                PopupGameMenu.Instance.ActionOnHidePopup = () =>
                                                    {
                                                        Disaster.Instance.InvokeAfterAnim( RocketTurnAnimator, "UnlockLevel", () =>
                                                            {
                                                                Achievements.ActionOnCloseAchievement = () =>
                                                                    {
                                                                        if ( PlayerPrefs.HasKey( "CongratulationPopupShow" ) && GameManager.Instance.CongratulationPopupShow == 1 )
                                                                        {
                                                                            PopupGameMenu.Instance.ShowCongratulationPopup();
                                                                        }
                                                                        else
                                                                        {
                                                                            SFX.MapUnlocked();
                                                                            PopupGameMenu.Instance.ShowPopup( PopupGameMenu.Instance.PopupMapUnlocked );
                                                                            Coin.Instance.AddCoins( currentBonusCoinAt );
                                                                            SFX.CoinFalling();
                                                                        }
                                                                        // The locker shows only while the next map is
                                                                        // locked, or on the last map before the
                                                                        // congratulation flag exists.
                                                                        LockerImage.enabled = ( nextMap != null && !nextMap.Unlocked ) || ( nextMap == null && !PlayerPrefs.HasKey( "CongratulationPopupShow" ) );
                                                                    };

                                                                if ( nextMap != null )
                                                                {
                                                                    // achieveID is an empty string except on the maps
                                                                    // given one in World.InitNewWorld.
                                                                    Achievements.RegisterAchievement( nextMap.achieveID );
                                                                }
                                                                else
                                                                {
                                                                    // With no next map, a fixed placeholder ID is
                                                                    // registered instead.
                                                                    Achievements.RegisterAchievement( "!!!FakeAchievement!!!" );
                                                                }
                                                            } );
                                                    };
                                            }

                                            // The exchange popup opens after Field.wait_01 whether
                                            // or not a map was unlocked.
                                            Disaster.Instance.InvokeWithDelay( Field.wait_01, () =>
                                                {
                                                    PopupGameMenu.Instance.ShowPopup( PopupGameMenu.Instance.PopupExchangeTime );
                                                } );
                                        } );
        // Saving right away stores the raised rocket count before the animation plays out.
        FieldData.Instance.Save();
        // Analytics fire only at the exact counts 3, 5, 10 and 15. For example, the third rocket
        // on world 0 map 0 sends "Rocket3onWorld1Map1".
        switch ( currentRocketStart )
        {
            case 3:
                rg.eco.GameAnalytics.TrackEvent( "Rocket3on" + FieldData.Instance.gameJSON.LeaderboardName() );
                break;
            case 5:
                rg.eco.GameAnalytics.TrackEvent( "Rocket5on" + FieldData.Instance.gameJSON.LeaderboardName() );
                break;
            case 10:
                rg.eco.GameAnalytics.TrackEvent( "Rocket10on" + FieldData.Instance.gameJSON.LeaderboardName() );
                break;
            case 15:
                rg.eco.GameAnalytics.TrackEvent( "Rocket15on" + FieldData.Instance.gameJSON.LeaderboardName() );
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Setting next map's rocket config
    /// </summary>
    private void SetNextMapRocketValue()
    {
        if ( isImageSet )
        {
            return;
        }

        isImageSet = true;
        // World data must be loaded first, because NextMap reads World.json without loading it.
        if ( !World.isInited )
        {
            World.Init();
        }

        // nextMap is null only after world 2 map 4.
        nextMap = World.NextMap( FieldData.Instance.gameJSON.world, FieldData.Instance.gameJSON.map );
        SetRocketToUnlock( FieldData.Instance.gameJSON.world, FieldData.Instance.gameJSON.map );
        LockerImage.enabled = ( nextMap != null && !nextMap.Unlocked ) || ( nextMap == null && !PlayerPrefs.HasKey( "CongratulationPopupShow" ) );

        // The picture is taken from the current world's list at index map + 1, so map 4 needs an
        // entry at index 5 in each list.
        NextMapImage.sprite = NextMapLists[FieldData.Instance.gameJSON.world][FieldData.Instance.gameJSON.map + 1];
        // Map 4 is the last of its world, so its unlock pays the planet bonus.
        currentBonusCoinAt = ( FieldData.Instance.gameJSON.map != 4 ) ? bonusCoinAtMap : bonusCoinAtPlanet;

        NextMapBonusOnPopup.text = "" + currentBonusCoinAt;
        string type = ( FieldData.Instance.gameJSON.map >= 4 ) ? "planet" : "map";
        if ( NextMapDescriptionOnPopup != null )
            {
            NextMapDescriptionOnPopup.text = string.Format( "The next {0} is unlocked!", type );
        }

        if ( NextMapImageOnPopup != null )
        {
            NextMapImageOnPopup.sprite = NextMapLists[FieldData.Instance.gameJSON.world][FieldData.Instance.gameJSON.map + 1];
        }

        if ( NextMapNameOnPopup != null )
        {
            NextMapNameOnPopup.text = GetPlanetName();
        }
    }

    /// <summary>
    /// Names the next stage. For maps 0 to 3 it returns "Stage" plus map + 2, so map 0 gives "Stage
    /// 2". For map 4 the switch uses world + 1: world 0 gives "Vega-E", world 1 gives "Sirius", and
    /// world 2 gives an empty string.
    /// </summary>
    private string GetPlanetName()
    {
        string retVal = string.Empty;
        if ( FieldData.Instance.gameJSON.map < 4 )
        {
            retVal = string.Format( "Stage {0}", FieldData.Instance.gameJSON.map + 2 );
        }
        else
        {
            switch ( FieldData.Instance.gameJSON.world + 1 )
            {
                case 0:
                    retVal = "Earth";
                    break;

                case 1:
                    retVal = "Vega-E";
                    break;

                case 2:
                    retVal = "Sirius";
                    break;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Sets the rocket target and the score-to-coin exchange rate for a map. Every listed map needs
    /// 3 rockets. The rate starts at 1, 2 or 3 for worlds 0, 1 and 2, and adds 0, 0.1, 0.2, 0.5 or
    /// 0.8 for maps 0 to 4. An unknown world or map leaves both values as they were.
    /// </summary>
    public void SetRocketToUnlock( int world, int map )
    {
        switch ( world )
        {
            case 0:
                switch ( map )
                {
                    case 0:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 1;
                        break;
                    case 1:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 1.1f;
                        break;
                    case 2:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 1.2f;
                        break;
                    case 3:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 1.5f;
                        break;
                    case 4:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 1.8f;
                        break;
                    default:
                        break;
                }
                break;
            case 1:
                switch ( map )
                {
                    case 0:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 2f;
                        break;
                    case 1:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 2.1f;
                        break;
                    case 2:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 2.2f;
                        break;
                    case 3:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 2.5f;
                        break;
                    case 4:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 2.8f;
                        break;
                    default:
                        break;
                }
                break;
            case 2:
                switch ( map )
                {
                    case 0:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 3f;
                        break;
                    case 1:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 3.1f;
                        break;
                    case 2:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 3.2f;
                        break;
                    case 3:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 3.5f;
                        break;
                    case 4:
                        rocketToUnlock = 3;
                        Score.Instance.exchangeRate = 3.8f;
                        break;
                    default:
                        break;
                }
                break;
        }
    }
}
