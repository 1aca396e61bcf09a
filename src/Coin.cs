/*
 * Holds the player's coin balance, persisted under the "Coin" key, and shows it in up to two text
 * fields. Start loads the saved balance, and AddCoins and SpendCoins change it and write it at
 * once. FixedUpdate moves the shown number toward the real balance one step at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class Coin : MonoBehaviour
{
    /// <summary>
    /// Coin text on screen
    /// </summary>
    [SerializeField]
    private Text CoinBalancetext1;
    [SerializeField]
    private Text CoinBalancetext2;

    /// <summary>
    /// It stores the amount of coin
    /// </summary>
    public int coin;

    /// <summary>
    /// Coin that is displayed on screen, 
    /// </summary>
    private int curentCoin;

    private static Coin _instance;
    public static Coin Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        // Only the first instance becomes the singleton; later ones keep running but are not
        // reachable through Instance.
        if ( _instance == null )
        {
            _instance = this;
        }
    }

    void Start()
    {
        if ( PlayerPrefs.HasKey( "Coin" ) )
        {
            coin = PlayerPrefs.GetInt( "Coin" );
        }
        else
        {
            coin = 0;
        }
    }

    void FixedUpdate()
    {
        if ( curentCoin != coin )
        {
            // The step is 1 plus a tenth of the gap and never exceeds the gap, so the display
            // lands exactly on the balance. Counting from 0 to 250 moves 26, then 23, and so on,
            // ending in single steps.
            int delta = Mathf.Abs( curentCoin - coin );
            delta = 1 + delta / 10;
            if ( curentCoin < coin )
            {
                curentCoin += delta;
            }
            else
            {
                curentCoin -= delta;
            }

            if ( CoinBalancetext1 != null )
            {
                CoinBalancetext1.text = curentCoin + "";
            }
            if ( CoinBalancetext2 != null )
            {
                CoinBalancetext2.text = curentCoin + "";
            }
        }
    }

    public void AddCoins( int count, bool debugShow = false )
    {
        if ( debugShow )
        {
            Debug.LogFormat( "Added {0} coins", count );
        }
        coin += count;
        SaveCoins();
    }

    public bool SpendCoins( int count )
    {
        // Spending more than the balance is refused and leaves the balance unchanged.
        if ( count > coin )
        {
            return false;
        }

        coin -= count;
        SaveCoins();
        return true;
    }

    private void SaveCoins()
    {
        PlayerPrefs.SetInt( "Coin", coin );
        PlayerPrefs.Save();
    }

    public void ChargeCions()
    {
        Achievements.ShowStore();
    }
}
