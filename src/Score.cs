/*
 * Keeps the session score and the all-time field score, and counts their on-screen numbers up
 * toward the real values each fixed step. AddScore turns a match into points, checks score
 * achievements and records a new best for the map. When RocketData sets exchangeTime, FixedUpdate
 * instead drains the shown score. It then flies a coin to the balance, adds addCoinsValue coins
 * and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Отвечает за вывод счета
/// </summary>
public class Score : MonoBehaviour
{
    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private Text fullScoreText;
    /// <summary>
    /// Текущие очки в текущей сессии
    /// </summary>
    public int score;
    /// <summary>
    /// Очки за все время в текущей сессии
    /// </summary>
    public int fullScore;
    /// <summary>
    /// Лучший очки в текущей ячейке
    /// </summary>
    public int bestScore;
    public float exchangeRate { get; set; }

    public int scoreToExchange;

    public bool exchangeTime;
    [SerializeField]
    private Transform CoinTarget;
    [SerializeField]
    private Transform FlyingCoin;
    public int addCoinsValue { get; set; }
    [SerializeField]
    private Text CoinValueText;

    /// <summary>
    /// Отображаемый текущий счет
    /// </summary>
    private int currentScore;
    /// <summary>
    /// Отображаемый cчет за все время в текущей сессии
    /// </summary>
    private int currentFullScore;

    public int partMultiplier = 10;

    private static Score _instance;
    public static Score Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        if ( _instance == null )
        {
            _instance = this;
        }
        exchangeTime = false;

        // The coin sprite starts hidden; MoveCoinCoroutine shows it only during the flight.
        FlyingCoin.gameObject.SetActive( false );
    }

    void FixedUpdate()
    {
        if ( !exchangeTime )
        {
            UpdateScore();
            UpdateFullScore();
        }
        else
        {
            UpdateFullScore();
            ExchangeScoreToCoin();
        }
    }

    private void UpdateScore()
    {
        // Counting runs only while the field's startAddScore flag is on. Reaching score clears the
        // flag, which also stops UpdateFullScore.
        if ( !Field.Instance.startAddScore )
        {
            return;
        }
        if ( currentScore < score )
        {
            if ( Field.Instance.startAddScore )
            {
                // With partMultiplier 10 and a gap of 100, the steps are 11, then 9, and so on, so
                // the shown score approaches score without passing it.
                int delta = 1 + ( score - currentScore ) / partMultiplier;
                currentScore += delta;
                scoreText.text = currentScore + "";
            }
        }
        else
        {
            currentScore = score;
            scoreText.text = currentScore + "";
            Field.Instance.startAddScore = false;
        }
    }

    private void UpdateFullScore()
    {
        if ( !Field.Instance.startAddScore )
        {
            return;
        }

        if ( currentFullScore < fullScore )
        {
            int delta = 1 + ( fullScore - currentFullScore ) / partMultiplier;
            currentFullScore += delta;
            fullScoreText.text = currentFullScore.ToString( "N", GameManager.Instance.GetNumberFormat() );
        }
        else
        {
            currentFullScore = fullScore;
            fullScoreText.text = currentFullScore.ToString( "N", GameManager.Instance.GetNumberFormat() );
        }
    }

    public void ExchangeScoreToCoin()
    {
        // Returning on zero makes the coin flight start once: after the final step sets
        // currentScore to 0, later calls do nothing.
        if ( !exchangeTime || currentScore == 0 )
        {
            return;
        }
        // The real score resets at once; only the shown score drains.
        score = 0;
        if ( currentScore > score && currentScore >= partMultiplier )
        {
            // Each step removes a tenth of the shown value: 100, 90, 81, 73, and so on. Once the
            // value is below partMultiplier, it snaps to 0.
            int delta = currentScore / partMultiplier;
            currentScore -= delta;
            scoreText.text = currentScore + "";
        }
        else
        {
            currentScore = 0;
            scoreText.text = currentScore + "";
            StartCoroutine( MoveCoinCoroutine() );
        }
    }

    private IEnumerator MoveCoinCoroutine()
    {
        CoinValueText.text = string.Format( "+{0}", addCoinsValue );
        Vector3 TempPosition = FlyingCoin.position;
        FlyingCoin.gameObject.SetActive( true );
        // The coin moves 4 units per second until its squared distance to the target is within
        // 0.001. It is then returned to its start position for the next exchange.
        while ( ( CoinTarget.position - FlyingCoin.position ).sqrMagnitude > 0.001f )
        {
            FlyingCoin.position = Vector3.MoveTowards( FlyingCoin.position, CoinTarget.position, 4 * Time.deltaTime );
            yield return null;
        }
        FlyingCoin.gameObject.SetActive( false );
        FlyingCoin.position = TempPosition;
        SFX.CoinFalling();
        Coin.Instance.AddCoins( addCoinsValue );
        // exchangeTime stays on through the flight and the wait, so normal score counting resumes
        // only after Field.wait_1.
        Disaster.Instance.InvokeWithDelay( Field.wait_1, () =>
                {
                    exchangeTime = false;
                    PopupGameMenu.Instance.HidePopupAndInvoke();
                } );
        yield return null;
    }


    /// <summary>
    /// Берёт текущий лучший результат на данной ячейке
    /// </summary>
    public void ShowBestScore()
    {
        switch ( FieldData.Instance.gameJSON.world )
        {
            case 0:
                // Reads the stored best for the current map; bestScore is the value SetBestScore
                // compares fullScore against.
                bestScore = World.json.world0[FieldData.Instance.gameJSON.map].maxScore;
                break;
            case 1:
                bestScore = World.json.world1[FieldData.Instance.gameJSON.map].maxScore;
                break;
            case 2:
                bestScore = World.json.world2[FieldData.Instance.gameJSON.map].maxScore;
                break;
        }
    }

    public void ShowFullScore()
    {
        fullScoreText.text = fullScore.ToString( "N", GameManager.Instance.GetNumberFormat() );
    }

    public void ShowScore()
    {
        scoreText.text = "" + score;
    }

    /// <summary>
    /// Устанавливает максимальный score
    /// </summary>
    private void SetBestScore()
    {
        // A new best is written to World, which saves at once. While fullScore keeps beating it,
        // this happens on each AddScore.
        if ( fullScore > bestScore )
        {
            bestScore = fullScore;
            World.RegisterScore( FieldData.Instance.gameJSON.world, FieldData.Instance.gameJSON.map, Instance.fullScore );
        }
    }

    public int AddScore( int sc, int multi )
    {
        // Points grow with the square of multi - 2. With sc 5, multi 3 gives 5*3*1*1*2 = 30, multi
        // 4 gives 5*4*2*2*2 = 160, and multi 2 gives 0.
        int points = sc * multi * ( multi - 2 ) * ( multi - 2 ) * 2;
        // This is called before fullScore is raised, because the tier checks compare the old total
        // with the old total plus points.
        RegistrAchievement( points );
        score += points;
        fullScore += points;
        SetBestScore();
        return points;
    }

    private void RegistrAchievement( int points )
    {
        // Reaching a tier exactly counts; one add grants every tier it crosses.
        if ( fullScore < 10000 && fullScore + points >= 10000 )
        {
            Achievements.RegisterAchievement( "Scientist" );
        }
        if ( fullScore < 100000 && fullScore + points >= 100000 )
        {
            Achievements.RegisterAchievement( "MasterScientist" );
        }
        if ( fullScore < 1000000 && fullScore + points >= 1000000 )
        {
            Achievements.RegisterAchievement( "ExpertScientist" );
        }
    }
}
