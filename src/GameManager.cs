/*
 * Keeps one game-wide object alive across scene loads. It ties together saved progress, ad setup,
 * screen-aspect layout, social-login checks and the Escape key. Awake keeps the first instance,
 * starts the ad SDK and loads the saved last planet, last map and congratulation counter from
 * PlayerPrefs. Update then sends each Escape press to whichever page or popup is open in the
 * current scene. Focus and pause callbacks update AppOnFocus, AppOnPause and changeFocusCount,
 * which the social availability properties and the loading coroutine read. Other scripts use the
 * delay and after-animation helpers, which run their coroutines on this object and share the
 * cached wait instructions at the bottom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using AppodealAds.Unity.Api;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Chooses the popup text, sprite and availability check in the social switches below.
/// </summary>
public enum SocialType
{
	Facebook,
	GooglePlay,
	GameCenter,
    GooglePlus,
    Twitter
}

public class GameManager : MonoBehaviour
{
    public Action postAdsAction;
    public SystemPopup SystemPopup;

	[HideInInspector]
	public SocialType SocialType;

	/// <summary>
	/// Set by the first Awake. Later copies are destroyed, so every caller reaches this one object
	/// in any scene.
	/// </summary>
	public static GameManager Instance { get; private set; }

	/// <summary>
	/// Page name that GamePlayControl.Start shows after the next scene load. LoadScene sets it, and
	/// a null or empty value falls back to MainMenu.
	/// </summary>
	public string StartPage { get; set; }

	/// <summary>
	/// Restored in Init only when a saved key exists, otherwise left at 0. ChooseLastPlanet passes
	/// LastPlanet to the ScreenSlider.
	/// </summary>
	public int LastPlanet { get; set; }
	public int LastMap { get; set; }

	/// <summary>
	/// Zero-based. The name and header methods below print these values plus one.
	/// </summary>
	public int CurrentWorld { get; set; }
	public int CurrentMap { get; set; }

    public bool InternetConnected { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
    public bool AppOnFocus { get; private set; }
    /// <summary>
    /// Counts focus losses since StartLoading last reset it to zero. A loss means another app or
    /// system dialog came to the front, and the availability properties below count that as the
    /// service having opened.
    /// </summary>
    public int changeFocusCount { get; private set; }
    public bool AppOnPause { get; private set; }

    public string appodealKeyAndroid = "YOUR_APPODEAL_ANDROID_APP_KEY";
    public string appodealKeyIOs = "YOUR_APPODEAL_IOS_APP_KEY";
    public bool appodealIsInTestMode = true;
    
    /// <summary>
    /// True when the native share service reports Facebook sharing, or when focus was lost after
    /// the last StartLoading.
    /// </summary>
    public bool isFacebookAvailable { get { return (NPBinding.Sharing != null && NPBinding.Sharing.IsFBShareServiceAvailable()) || Instance.changeFocusCount > 0; } }
    /// <summary>
    /// Has no native check, so only a focus loss after StartLoading makes it true.
    /// </summary>
    public bool isGoogleAvailable { get { return changeFocusCount > 0; } }
    public bool isTwitterAvailable { get { return (NPBinding.Sharing != null && NPBinding.Sharing.IsTwitterShareServiceAvailable()) || Instance.changeFocusCount > 0; } }

    public int CongratulationPopupShow { get; set; }
    public string GetActiveSceneName { get { return SceneManager.GetActiveScene().name; } }
    /// <summary>
    /// Height over width. Portrait 2340x1080 gives about 2.17 and 1920x1080 about 1.78, and
    /// UpdateCanvasScaler compares this value with 2.
    /// </summary>
    public float aspectRetio { get { return (float)Screen.height / Screen.width; } }
    /// <summary>
    /// Handle of the running loading coroutine, kept so StartLoading can stop it before starting
    /// another.
    /// </summary>
    public Coroutine WaitLoading { get; set; }

    /// <summary>
    /// The first instance persists across scene loads and sets up ads once, while a later duplicate
    /// is destroyed at once. The steps after the if run in both cases.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            AppodealAdsInit();
        }
        else
        {
            DestroyImmediate(gameObject);
        }

        // With this off, Unity reports only one touch at a time.
        Input.multiTouchEnabled = false;

        Init();
        AppOnFocus = true;
        AppOnPause = false;
        changeFocusCount = 0;
    }

	/// <summary>
	/// Each value is read only when its key exists, so a fresh install keeps the default 0.
	/// </summary>
	public void Init()
	{
		if (PlayerPrefs.HasKey("LastPlanet"))
		{
			LastPlanet = PlayerPrefs.GetInt("LastPlanet");
		}
		if (PlayerPrefs.HasKey("LastMap"))
		{
			LastMap = PlayerPrefs.GetInt("LastMap");
		}
        if (PlayerPrefs.HasKey("CongratulationPopupShow"))
        {
            CongratulationPopupShow = PlayerPrefs.GetInt("CongratulationPopupShow");
        }
        Achievements.Init();
	}

    /// <summary>
    /// Screens taller than 2:1 match canvas scaling to width (0), others to height (1). For
    /// 2340x1080 the ratio 2.17 picks width, and for 1920x1080 the ratio 1.78 picks height. The
    /// objects are found by tag, so the tagged objects must exist in the loaded scene.
    /// </summary>
    public void UpdateCanvasScaler()
    {
        CanvasScaler controllerScaler = GameObject.FindGameObjectWithTag("GameController").GetComponent<CanvasScaler>();
        CanvasScaler managerScaler = GameObject.FindGameObjectWithTag("GameManager").GetComponent<CanvasScaler>();
        if (aspectRetio > 2)
        {
            if (controllerScaler!=null)
            {
                controllerScaler.matchWidthOrHeight = 0f;
            }
            if (managerScaler!=null)
            {
                managerScaler.matchWidthOrHeight = 0f;
            }            
        }
        else
        {
            if (controllerScaler != null)
            {
                controllerScaler.matchWidthOrHeight = 1f;
            }
            if (managerScaler != null)
            {
                managerScaler.matchWidthOrHeight = 1f;
            }
        }
        // Only the gameplay scene has work zones to adjust. The main menu needs only the scalers
        // set above.
        switch (GetActiveSceneName)
        {
            case "GamePlay":
                {
                    RectTransform rectCanvasAnyWorkZone = GameObject.FindGameObjectWithTag("CanvasAnyWorkZone").GetComponent<RectTransform>();
                    RectTransform rectCanvasFieldWorkZone = GameObject.FindGameObjectWithTag("CanvasFieldWorkZone").GetComponent<RectTransform>();
                    CanvasScaler fieldsScaler = GameObject.FindGameObjectWithTag("CanvasFields").GetComponent<CanvasScaler>();
                    // On tall screens the general work zone is inset 90 units at top and bottom,
                    // and the field zone only at the top. The else branch resets the insets to
                    // zero, so a later call restores full size.
                    if (aspectRetio > 2)
                    {
                        if (fieldsScaler != null)
                        {
                            fieldsScaler.matchWidthOrHeight = 0f;
                        }
                        if (rectCanvasAnyWorkZone != null)
                        {
                            rectCanvasAnyWorkZone.offsetMax = new Vector2(0f, -90f);
                            rectCanvasAnyWorkZone.offsetMin = new Vector2(0f, 90f);
                        }
                        if (rectCanvasFieldWorkZone != null)
                        {
                            rectCanvasFieldWorkZone.offsetMax = new Vector2(0f, -90f);
                        }
                    }
                    else
                    {
                        if (fieldsScaler != null)
                        {
                            fieldsScaler.matchWidthOrHeight = 1f;
                        }
                        if (rectCanvasAnyWorkZone != null)
                        {
                            rectCanvasAnyWorkZone.offsetMax = new Vector2(0f, 0f);
                            rectCanvasAnyWorkZone.offsetMin = new Vector2(0f, 0f);
                        }
                        if (rectCanvasFieldWorkZone != null)
                        {
                            rectCanvasFieldWorkZone.offsetMax = new Vector2(0f, 0f);
                        }
                    }
                    break;
                }
            case "MainMenu":
                {
                    
                    break;
                }
            default:
                    break;
        }
    }

    public void SetCurrentWorld(int world, int map)
    {
        CurrentWorld = world;
        CurrentMap = map;
    }

    /// <summary>
    /// World 0 and map 4 give World1Map5.
    /// </summary>
    public string GetCurrentWorldName ()
    {
        return ($"World{CurrentWorld + 1}Map{CurrentMap + 1}");
    }

    /// <summary>
    /// World 1 and map 2 give the localised VegaE name, a colon, the localised Stage word and 3. A
    /// world outside 0 to 2 leaves the name empty, so the text starts with the colon.
    /// </summary>
    public string GetPanelHeaderText()
    {
        string PanelHeader = string.Empty;
        switch (CurrentWorld)
        {
            case (0):
                {
                    PanelHeader = ScriptLocalization.Get("Earth");
                    break;
                }
            case (1):
                {
                    PanelHeader = ScriptLocalization.Get("VegaE");
                    break;
                }
            case (2):
                {
                    PanelHeader = ScriptLocalization.Get("Sirius");
                    break;
                }
        }
        return (PanelHeader + ": " + ScriptLocalization.Get("Stage") + " " + (CurrentMap + 1));
    }

    /// <summary>
    /// Test mode switches on debug logging and SDK testing together. Banner and rewarded video are
    /// the two ad types cached automatically and passed to initialize.
    /// </summary>
    public void AppodealAdsInit()
    {
        string appodealKey = appodealKeyAndroid;

        if (appodealIsInTestMode)
        {
            Appodeal.setLogLevel(Appodeal.LogLevel.Debug);
        }
        else
        {
            Appodeal.setLogLevel(Appodeal.LogLevel.None);
        }

        Appodeal.setTesting(appodealIsInTestMode);
        // Leaves the unity_ads network out of mediation.
        Appodeal.disableNetwork("unity_ads");
        Appodeal.setAutoCache(Appodeal.BANNER | Appodeal.REWARDED_VIDEO, true);
        Appodeal.disableLocationPermissionCheck();
        Appodeal.initialize(appodealKey, Appodeal.BANNER | Appodeal.REWARDED_VIDEO);
    }

    private void Update()
    {
        InputUpdate();
    }

    /// <summary>
    /// Going to the background saves the last map through PopupGameMenu when a game menu exists, so
    /// progress is stored even if the app is closed from there.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        AppOnPause = pause;
        Debug.LogFormat("Application on pause - {0}", pause);
        if (pause)
        {
            if (PopupGameMenu.Instance != null)
            {
                PopupGameMenu.Instance.SetLastMap();
            }
        }
    }

    private void OnApplicationQuit()
    {
        if (PopupGameMenu.Instance != null)
        {
            PopupGameMenu.Instance.SetLastMap();
        }
    }

    /// <summary>
    /// In gameplay the field's activeGame follows focus, so play stops while another app is in
    /// front. Regaining focus resumes the ad SDK, and losing it increments changeFocusCount.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        AppOnFocus = hasFocus;
        Debug.LogFormat("Application on focus - {0}", hasFocus);        
        if (SceneManager.GetActiveScene().name == "GamePlay")
        {
            if (Field.Instance != null)
            {
                Field.Instance.activeGame = hasFocus;
            }
        }
        if (hasFocus)
        {
            Appodeal.onResume();
        }
        else
        {
            changeFocusCount++;
        }
    }

    /// <summary>
    /// Waits one frame, shows the loading object, then waits 2.3 seconds using the shared wait_2_3
    /// before hiding it. By then a service that opened another app has caused a focus loss, so the
    /// popup appears only when the device is online and no such sign was seen.
    /// </summary>
    IEnumerator WaitLoadingCorountine(SocialType socialType, GameObject LoadingObject)
    {
        yield return null;
        LoadingObject.SetActive(true);
        yield return wait_2_3;
        LoadingObject.SetActive(false);
        string warningString = string.Empty;
        Sprite warningSprite = null;
        bool isServiceAvailable = false;
        switch (socialType)
        {
            case SocialType.Facebook:
                warningString = string.Format(TF.GetEcoText("InstallApplication"), "Facebook");
                warningSprite = SystemPopup.LoginFacebookSprite;
                isServiceAvailable = isFacebookAvailable;
                break;
            case SocialType.GooglePlus:
                warningString = string.Format(TF.GetEcoText("InstallApplication"), "Google+");
                warningSprite = SystemPopup.LoginGooglePlusSprite;
                isServiceAvailable = isGoogleAvailable;
                break;
            case SocialType.Twitter:
                warningString = string.Format(TF.GetEcoText("InstallApplication"), "Twitter");
                warningSprite = SystemPopup.LoginTwitterSprite;
                isServiceAvailable = isTwitterAvailable;
                break;
        }
        // When offline, nothing is shown here.
        if (InternetConnected && !isServiceAvailable)
        {
            SystemPopup.SetSystemPopupValue(warningSprite, warningString);
            SystemPopup.ShowSystemPopup();
        }
    }

    /// <summary>
    /// The counter is reset first so the check counts only focus changes after this press. A
    /// running loading coroutine is stopped so only the newest press runs its check.
    /// </summary>
    public void StartLoading (SocialType socialType, GameObject LoadingObject)
    {
        changeFocusCount = 0;
        SFX.ClickMenu(1f);
        if (WaitLoading != null)
        {
            StopCoroutine(WaitLoading);
        }
        WaitLoading = StartCoroutine(WaitLoadingCorountine(socialType, LoadingObject));
    }

    /// <summary>
    /// StartPage is stored before the fade starts, so the next scene's GamePlayControl reads it in
    /// Start. Passing null makes that scene show MainMenu.
    /// </summary>
    public void LoadScene(string scene, string startPage = null,  Action action = null)
    {
        StartPage = startPage;
        Fader.Instance.LoadScene(scene, action);
    }

    /// <summary>
    /// Does nothing when the current scene has no ScreenSlider.
    /// </summary>
    public void ChooseLastPlanet()
    {
        ScreenSlider mainController = FindObjectOfType<ScreenSlider>();
        if (mainController != null)
        {
            mainController.ButtonNumPressed(LastPlanet);
        }
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Builds a new sv-SE number format on each call with zero decimal digits, for whole numbers
    /// with that culture's group separators.
    /// </summary>
    public NumberFormatInfo GetNumberFormat()
    {
        NumberFormatInfo numberFormat = new CultureInfo("sv-Se", true).NumberFormat;
        numberFormat.NumberDecimalDigits = 0;
        return numberFormat;
    }

    /// <summary>
    /// Each Escape press takes one step back, chosen by scene. In MainMenu the active page decides:
    /// the sub-pages return to MainMenu. ChooseWorld closes the leaderboard, then its panel, then
    /// leaves. MainMenu closes its first popup, then the store, then opens the exit popup.
    /// </summary>
    private void InputUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Escape tap");
            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                // Takes the first page active in the hierarchy, in the order of GamePlayControl's
                // child search.
                UIPageBase page = GamePlayControl.Instance.uiPages.Find(p => p.gameObject.activeInHierarchy);
                switch (page.gameObject.name)
                {
                    case "ChooseWorld":
                        {
                            UIPageChooseWorld chooseWorldPage = (UIPageChooseWorld)page;
                            if (chooseWorldPage.panel.activeInHierarchy)
                            {
                                if (LeaderboardsController.Instance.LeaderboardPopup.gameObject.activeInHierarchy)
                                {
                                    LeaderboardsController.Instance.CloseLeaderboardPopup();
                                }
                                else
                                {
                                    chooseWorldPage.HidePanel();
                                }                                
                            }
                            else
                            {
                                GamePlayControl.Instance.ShowPage("MainMenu");
                            }
                            break;
                        }
                    case "Options":
                        {
                            GamePlayControl.Instance.ShowPage("MainMenu");
                            break;
                        }
                    case "Tutorial":
                        {
                            GamePlayControl.Instance.ShowPage("MainMenu");
                            break;
                        }
                    case "Achievements":
                        {
                            GamePlayControl.Instance.ShowPage("MainMenu");
                            break;
                        }
                    case "About":
                        {
                            GamePlayControl.Instance.ShowPage("MainMenu");
                            break;
                        }
                    case "Recomended":
                        {
                            GamePlayControl.Instance.ShowPage("MainMenu");
                            break;
                        }
                    case "PopupExit":
                        {
                            GamePlayControl.Instance.ShowPage("MainMenu");
                            break;
                        }
                    case "MainMenu":
                        {
                            UIPageMainMenu pMain = (UIPageMainMenu)page;
                            if (pMain.popupFirst.activeInHierarchy)
                            {
                                pMain.popupAnim.SetTrigger("Close");
                                // The popup is deactivated one second after its Close trigger, so
                                // the closing animation can play.
                                InvokeWithDelay(wait_1, () => { pMain.popupFirst.SetActive(false); });
                            }
                            else
                            {
                                // While a purchase is in progress, Escape neither closes the store
                                // nor opens the exit popup.
                                if (IAPController.Instance.StorePopup.gameObject.activeInHierarchy && !IAPController.purchaseInProgress)
                                {
                                    IAPController.Instance.StorePopup.ClosePopup();
                                }
                                else
                                {
                                    if (!IAPController.purchaseInProgress)
                                    {
                                        GamePlayControl.Instance.ShowPage("PopupExit");
                                    }
                                }
                            }                            
                            break;
                        }
                    default:
                        {
                            GamePlayControl.Instance.ShowPage("MainMenu");
                            break;
                        }
                }
            }
            else
            {
                // Other scenes react only when the field, the helpers and the game menu all exist.
                if ((Field.Instance!=null)&&(Helpers.Instance != null)&&(PopupGameMenu.Instance != null))
                {
                    // During uninterrupted play Escape opens the exit popup. A disaster, game
                    // over, active helper, purchase or open leaderboard sends the press to close
                    // the top layer instead.
                    if ((Field.Instance.activeGame) && (!Field.Instance.activeDisaster) && (!Field.Instance.gameOver)
                        && (!Field.Instance.activeHelper) && (!IAPController.purchaseInProgress)
                        && (!LeaderboardsController.Instance.LeaderboardPopup.gameObject.activeInHierarchy))
                    {
                        PopupGameMenu.Instance.ShowExitPopup();
                    }
                    else
                    {
                        // With a helper popup open, the store is closed first unless a purchase is
                        // running. Then the helper popup or the no-coins notice is closed. Without
                        // one, an active helper is cancelled, then the first game-menu popup is
                        // hidden, then the leaderboard is closed.
                        if (Helpers.IsPopupActive)
                        {
                            if (!Helpers.Instance.noMoneyActive)
                            {
                                if (IAPController.Instance.StorePopup.gameObject.activeInHierarchy)
                                {
                                    if (!IAPController.purchaseInProgress)
                                    {
                                        IAPController.Instance.StorePopup.ClosePopup();
                                    }
                                }
                                else
                                {
                                    Helpers.Instance.ClosePopup(true);
                                }
                            }
                            else
                            {
                                if (IAPController.Instance.StorePopup.gameObject.activeInHierarchy && !IAPController.purchaseInProgress)
                                {
                                    IAPController.Instance.StorePopup.ClosePopup();
                                }
                                else
                                {
                                    Helpers.Instance.NoEcoinsOff();
                                }
                            }
                        }
                        else
                        {
                            if ((Field.Instance.activeHelper) && (Field.Instance.activeGame))
                            {
                                Helpers.Instance.SetInactiveHelper(true);
                            }
                            else
                            {
                                if (PopupGameMenu.Instance.CurrentPopup.Count > 0)
                                {
                                    // Escape doesn't close PopupExchangeTime; only a leaderboard
                                    // above it is closed.
                                    if (PopupGameMenu.Instance.CurrentPopup[0].name != "PopupExchangeTime")
                                    {
                                        PopupGameMenu.Instance.HidePopup();
                                    }
                                    else
                                    {
                                        if (LeaderboardsController.Instance.LeaderboardPopup.gameObject.activeInHierarchy)
                                        {
                                            LeaderboardsController.Instance.CloseLeaderboardPopup();
                                        }
                                    }
                                }
                                else
                                {
                                    if (LeaderboardsController.Instance.LeaderboardPopup.gameObject.activeInHierarchy)
                                    {
                                        LeaderboardsController.Instance.CloseLeaderboardPopup();
                                    }                              
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// The coroutines run on this persistent object, so the callback still fires after the calling
    /// object is disabled or its scene is unloaded.
    /// </summary>
    public void InvokeAfterAnim(Animator animator, string animationState, Action action)
    {
        StartCoroutine(InvokeAfterAnimCoroutine(animator, animationState, action));
    }

    public void InvokeAfterAnim(Animator animator, Action action)
    {
        StartCoroutine(InvokeAfterAnimCoroutine(animator, action));
    }

    public void InvokeWithDelay(float delay, Action action)
    {     
        StartCoroutine(InvokeWithDelayCoroutine(delay, action));
    }

    public void InvokeWithDelay(YieldInstruction delay, Action action)
    {
        StartCoroutine(InvokeWithDelayCoroutine(delay, action));
    }

    /// <summary>
    /// Waits for the end of the frame so the state read below reflects this frame's animator
    /// update. It then waits for that state's length on layer 0.
    /// </summary>
    IEnumerator InvokeAfterAnimCoroutine(Animator animator, Action action)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        if (action != null)
        {
            action();
        }
        yield return null;
    }

    /// <summary>
    /// With a null animator nothing plays and nothing is awaited, so the action runs before
    /// StartCoroutine returns.
    /// </summary>
    IEnumerator InvokeAfterAnimCoroutine(Animator animator, string animationState, Action action)
    {
        if (animator!=null)
        {
            animator.Play(animationState);
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        }

        if (action!=null)
        {
            action();
        }
        yield return null;
    }

    /// <summary>
    /// Even a zero delay waits for the end of the current frame. The timed wait is skipped only for
    /// exactly 0.
    /// </summary>
    IEnumerator InvokeWithDelayCoroutine(float delay, Action action = null)
    {
        yield return new WaitForEndOfFrame();
        if (delay != 0)
        {
            yield return new WaitForSeconds(delay);
        }        
        if (action != null)
        {
            action();
        }
        yield return null;
    }

    /// <summary>
    /// The instruction passed in can be one of the shared wait fields below.
    /// </summary>
    IEnumerator InvokeWithDelayCoroutine(YieldInstruction delay, Action action = null)
    {
        yield return new WaitForEndOfFrame();
        yield return delay;
        if (action != null)
        {
            action();
        }
        yield return null;
    }

    /// <summary>
    /// The banner shows only in GamePlay with no leaderboard popup, and only when the ads flag read
    /// after Sound.Init is set. The tagged PanelAds object is switched on or off to match. Every
    /// other case hides the banner.
    /// </summary>
    public void UpdateADS()
    {
        Debug.Log("UpdateADS");
        if (SceneManager.GetActiveScene().name == "GamePlay" && !LeaderboardsController.Instance.IsPopupShowed)
        {
            Sound.Init();
            GameObject panelAds;
            if (Sound.json.ads)
            {
                Debug.Log("Appodeal.show (Appodeal.BANNER_BOTTOM)");
                Appodeal.show(Appodeal.BANNER_BOTTOM);
                panelAds = GameObject.FindGameObjectWithTag("PanelAds");
                if (panelAds != null)
                {
                    panelAds.SetActive(true);
                }
            }
            else
            {
                Appodeal.hide(Appodeal.BANNER);
                panelAds = GameObject.FindGameObjectWithTag("PanelAds");
                if (panelAds != null)
                {
                    panelAds.SetActive(false);
                }
            }
        }
        else
        {
            Debug.Log("Appodeal.hide(Appodeal.BANNER)");
            Appodeal.hide(Appodeal.BANNER);
        }
    }

    /// <summary>
    /// errorString is set before any callback runs, so OnError can show it. Offline, the message
    /// names the internet check and OnError runs. Online, isAvailable false calls OnError and true
    /// calls OnSucces. When needGameService is set and game services are available but the user
    /// isn't signed in, the login runs first and its result picks the callback.
    /// </summary>
    public void CheckOpenPopup (SocialType socialType, bool isAvailable, bool needGameService = false, Action OnSucces = null, Action OnError = null)
    {
        if (InternetConnected)
        {
            string sns = string.Empty;                       
            switch (socialType)
            {
                case SocialType.Facebook:
                    sns = string.Format(TF.GetEcoText("OptionsPath"), TF.GetEcoText("LoginToFacebook"));
                    break;
                case SocialType.GooglePlay:
                    sns = string.Format(TF.GetEcoText("OptionsPath"), TF.GetEcoText("LoginToGoogle"));
                    break;
                case SocialType.GameCenter:
                    sns = string.Format(TF.GetEcoText("OptionsPath"), TF.GetEcoText("LoginToGameCenter"));
                    break;
                case SocialType.Twitter:
                    sns = string.Format(TF.GetEcoText("OptionsPath"), TF.GetEcoText("LoginToTwitter"));
                    break;
            }

            SystemPopup.errorString = string.Format(TF.GetEcoText("NotAvailable"), sns);
            if (isAvailable)
            {
                if (needGameService)
                {
                    if ((NPBinding.GameServices.IsAvailable()) && (!NPBinding.GameServices.LocalUser.IsAuthenticated))
                    {
                        Achievements.LogInGameService(() => { if (OnSucces != null) OnSucces(); }, () => { if (OnError != null) OnError(); });
                    }
                    else
                    {
                        if (OnSucces != null) OnSucces();
                    }
                }
                else
                {
                    if (OnSucces != null) OnSucces();
                }
            }
            else
            {
                if (OnError != null) OnError();
            }
        }
        else
        {
            SystemPopup.errorString = string.Format(TF.GetEcoText("NotAvailable"), TF.GetEcoText("CheckInternet"));
            if (OnError != null) OnError();
        }
    }

    #region InvokeWithDelay
    /// <summary>
    /// Cached wait instructions that every coroutine shares instead of making new ones. The names
    /// give the seconds, so wait_2_3 is 2.3.
    /// </summary>
    [HideInInspector]
    public static YieldInstruction wait_0 = new WaitForSeconds(0f);    
    [HideInInspector]
    public static YieldInstruction wait_01 = new WaitForSeconds(0.1f);
    [HideInInspector]
    public static YieldInstruction wait_03 = new WaitForSeconds(0.3f);
    [HideInInspector]
    public static YieldInstruction wait_05 = new WaitForSeconds(0.5f);
    [HideInInspector]
    public static YieldInstruction wait_1 = new WaitForSeconds(1f);
    [HideInInspector]
    public static YieldInstruction wait_1_5 = new WaitForSeconds(1.5f);
    [HideInInspector]
    public static YieldInstruction wait_2_3 = new WaitForSeconds(2.3f);
    [HideInInspector]
    public static YieldInstruction wait_4 = new WaitForSeconds(4f);
    #endregion
}
