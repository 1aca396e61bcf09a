/*
 * Popup view for a paged leaderboard. It holds the row widgets, the page counter text and the
 * buttons for leaderboard type and paging, and it has switches for their interactable state and
 * for a loading indicator. The controller calls SetRankCounter after each fetch or page turn. From
 * a page size, the page's first index and the result count, it works out the 1-based current page
 * and page count, writes them as "current/count" and sets the previous and next buttons to match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPopup : MonoBehaviour {

    public LBUser YourRank;
    public List<LBUser> ScoreList = new List<LBUser>();

    public Text PlanetNameText;

    public Button PreviousButton;
    public Button PreviosOnStartPosButton;
    public Button NextButton;
    public Button NextOnEndButton;

    public Button YourRateButton;
    public Button FriendsRateButton;
    public Button GlobalRateBuuton;

    public Text RankCounter;

    [SerializeField]
    private GameObject Loading;

    public int currentPage { get; set; }
    public int pageCount { get; set; }

    public void StartLoading()
    {
        Loading.SetActive(true);
    }

    public void StopLoading()
    {
        Loading.SetActive(false);
    }

    public void DisableRateButtons()
    {
        YourRateButton.interactable = false;
        FriendsRateButton.interactable = false;
        GlobalRateBuuton.interactable = false;
    }
    public void EnableRateButtons()
    {
        YourRateButton.interactable = true;
        FriendsRateButton.interactable = true;
        GlobalRateBuuton.interactable = true;
    }

    public void EnableNextButtons()
    {
        NextButton.interactable = true;
        NextOnEndButton.interactable = true;
    }

    public void DisableNextButtons()
    {
        NextButton.interactable = false;
        NextOnEndButton.interactable = false;
    }

    public void EnablePreviousButtons()
    {
        PreviousButton.interactable = true;
        PreviosOnStartPosButton.interactable = true;
    }

    public void DisablePreviousButtons()
    {
        PreviousButton.interactable = false;
        PreviosOnStartPosButton.interactable = false;
    }

    /// <summary>
    /// Previous is off only on page 1, and next stays on while pages remain; for example, page 3 of
    /// 3 enables previous and disables next.
    /// </summary>
    private void SetPrevNextButtonInteractable(int currentPage, int PageCount)
    {
        if (currentPage == 1)
        {
            DisablePreviousButtons();
        }
        else
        {
            EnablePreviousButtons();
        }

        if (currentPage < PageCount)
        {
            EnableNextButtons();
        }
        else
        {
            DisableNextButtons();
        }
    }

    /// <summary>
    /// With clear true the counter reads 1/1, the other arguments are ignored and the buttons are
    /// left as they are, so the caller sets them itself.
    /// </summary>
    public void SetRankCounter(bool clear, int maxResPerPage = 1, int topPosOnPage = 0, int allResultCount = 1)
    {
        this.currentPage = clear ? 1 : GetPageNumber(maxResPerPage, topPosOnPage);
        this.pageCount = clear ? 1 : GetPageNumber(maxResPerPage, allResultCount, true);
        RankCounter.text = string.Format("{0}/{1}", currentPage, pageCount);
        if (!clear)
        {
            Debug.LogFormat("Current page: {0}", this.currentPage);
            Debug.LogFormat("Page count: {0}", this.pageCount);
            SetPrevNextButtonInteractable(this.currentPage, this.pageCount);
        }
    }

    /// <summary>
    /// Turns a 0-based index into a 1-based page, or with getTotalCount a count into a page count.
    /// With 10 per page, index 20 gives 20 / 10 = 2 and then 3. Count 25 gives 2 and then 3, since
    /// 25 % 10 = 5, while count 20 stays at 2. Any quotient of 0, such as index 0 or count 5,
    /// becomes 1.
    /// </summary>
    private int GetPageNumber(int maxOnPageCount, int topOnPagePosition, bool getTotalCount = false)
    {
        Debug.LogFormat("maxOnPageCount: {0}", maxOnPageCount);
        Debug.LogFormat("topOnPagePosition: {0}", topOnPagePosition);
        int pageCounter = topOnPagePosition / maxOnPageCount;
        Debug.LogFormat("pageCounter 1: {0}", pageCounter);
        pageCounter = pageCounter == 0 ? 1 : (getTotalCount && topOnPagePosition % maxOnPageCount == 0) ? pageCounter : pageCounter + 1;
        Debug.LogFormat("pageCounter 2: {0}", pageCounter);
        return pageCounter;
    }
}
