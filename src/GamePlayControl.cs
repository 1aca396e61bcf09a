/*
 * Switches between the menu pages under pagesRoot by GameObject name. Start collects every page,
 * including inactive ones, gives each this controller and hides them all. It then fits the
 * canvases, shows the start page GameManager asked for (MainMenu by default) and updates ads.
 * ShowPage works only when ready, then ignores further requests for one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayControl : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake only, and never replaced by a later instance.
	/// </summary>
	private static GamePlayControl _instance;
	public string startPage;

	[SerializeField]
	private Transform pagesRoot;

    [HideInInspector]
	public List<UIPageBase> uiPages;

	private UIPageBase activePage;

	/// <summary>
	/// False for one second after each ShowPage. Requests in that time are dropped, not queued.
	/// </summary>
	private bool ready = true;

	public static GamePlayControl Instance
	{
		get
		{
			return _instance;
		}
	}

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	private void Start()
	{
		this.ready = true;
		this.uiPages = new List<UIPageBase>();
		this.pagesRoot.GetComponentsInChildren<UIPageBase>(true, this.uiPages);
		this.uiPages.ForEach(delegate(UIPageBase p)
		{
			p.SetController(this);
		});
		this.DisableAllPages();

        if (!string.IsNullOrEmpty(GameManager.Instance.StartPage))
        {
            this.startPage = GameManager.Instance.StartPage;
            
        }
        else
        {
            this.startPage = "MainMenu";
        }
        GameManager.Instance.UpdateCanvasScaler();
        this.ShowPage(this.startPage);
        GameManager.Instance.UpdateADS();

    }

    public void DisableAllPages()
    {
        foreach (UIPageBase current in this.uiPages)
        {
            current.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Every page whose name matches is enabled, and with duplicate names the last one becomes
    /// activePage. Going to startPage plays the close sound and any other name the open sound, even
    /// when no page matched.
    /// </summary>
    public void ShowPage(string name)
	{
		if (this.ready)
		{
			UIPageBase previousPage = this.activePage;
			bool found = false;
			foreach (UIPageBase current in this.uiPages)
			{
				if (current.name == name)
				{
					found = true;
					current.EnablePage();
					this.activePage = current;
				}
			}
			if (found)
			{
				// The old page is disabled after the new one is enabled; showing the current page
				// again keeps it.
				if (previousPage != null && previousPage != this.activePage)
				{
					previousPage.DisablePage();
				}
			}
			else
			{
				Debug.LogWarning("No find page Name");
			}
            if (name == startPage)
            {
                Sound.PlaySound("CloseMenu");
            }
            else
            {
                Sound.PlaySound("OpenMenu");
            }
			base.StartCoroutine(this.PauseUse());
		}
	}

	private IEnumerator PauseUse()
	{
		this.ready = false;
		yield return new WaitForSeconds(1f);
		this.ready = true;
	}
}
