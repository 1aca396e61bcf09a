/*
 * Runs a paid power-up flow on the board. A popup lists five helpers with prices read from Field.
 * ChooseHelper checks the coin balance and either shows the no-money view or closes the popup and
 * arms a crosshair. While a helper is armed, a coroutine keeps TargetCell set to the cell under
 * the crosshair, and SetKillList highlights the cells the helper would affect. A later ShowPopup
 * call, made while the game is active, applies the helper through HelperOnCell, which then charges
 * the price, raises it by helperMultiplier, saves and resets through SetInactiveHelper.
 * Field.Instance.activeHelper and activeGame are the shared flags that decide which branch runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class Helpers : MonoBehaviour
{

    // Singleton
    private static Helpers _instance;
    /// <summary>
    /// Holds the first instance whose Awake ran. It is null until then, and later instances don't
    /// replace it.
    /// </summary>
    public static Helpers Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        // A second Helpers component leaves _instance pointing at the first one and is not
        // destroyed.
        if (_instance == null)
        {
            _instance = this;
        }
    }
    [SerializeField]
    GameObject panel;

    [SerializeField]
    Text PriceTextHelper0;
    [SerializeField]
    Text PriceTextHelper1;
    [SerializeField]
    Text PriceTextHelper2;
    [SerializeField]
    Text PriceTextHelper3;
    [SerializeField]
    Text PriceTextHelper4;
    /// <summary>
    /// Indexed 0, 1 and 2, so it needs at least three entries. Index 0 is restored on reset. Index
    /// 2 is shown while helper 4 is armed before its first cell is picked. Index 1 is used for the
    /// other helpers and for helper 4 once its first cell is fixed.
    /// </summary>
    public List<Sprite> MagicButtonSprites = new List<Sprite>();
    public Image MagicButtonImage;
    public GameObject Crosshair;
    /// <summary>
    /// Index 0 is the idle sprite restored by SetInactiveHelper, and index 1 is shown while a
    /// helper is armed.
    /// </summary>
    public List<Sprite> GameMenuButtonSprites = new List<Sprite>();
    /// <summary>
    /// Indexed by helper id at SetActiveHelper, and index 4 is also used for the extra image in
    /// swap mode, so it needs at least five entries.
    /// </summary>
    public List<Sprite> CrosshairSprites = new List<Sprite>();
    public Image CrosshairImage;
    public Image CrosshairImageAdd;
    public Text CrosshairText;
    public Image GameMenuButtonImage;
    public Animator CrosshairAnimator;
    public Animator CrosshairTextAnimator;
    /// <summary>
    /// Rewritten every frame by StartRaycastCoroutine while a helper is armed. A miss keeps the
    /// previous value, and a hit on an object without a Cell sets it to null.
    /// </summary>
    public Cell TargetCell;
    public Text HelpersDescription;
    /// <summary>
    /// Helper id set by ChooseHelper and never cleared. Sounds and analytics in SetInactiveHelper
    /// therefore use the last chosen id, even after a cancel.
    /// </summary>
    public int choosedHelper { get; private set; }
    /// <summary>
    /// Captured when the helper is chosen. Each apply path spends this value and bases the next
    /// price on it, not on Field's current price.
    /// </summary>
    public int currentHelperPrice { get; private set; }
    public GameObject Clone;
    public GameObject Hunt;
    public GameObject ME;
    public GameObject FS;
    public GameObject Swap;
    public GameObject NoMoneyElements;
    public GameObject StoreButtonObject;
    public bool noMoneyActive;
    /// <summary>
    /// Static, so other code can read it without the instance. It is true from the moment ShowPopup
    /// opens the panel until HidePopup, ClosePopup or OpenStore runs.
    /// </summary>
    public static bool IsPopupActive;

    [SerializeField]
    [Range(1f, 2f)]
    private float helperMultiplier = 1.2f;
    private List<int> helper = new List<int>();
    /// <summary>
    /// Index 0 is the unlit colour restored on reset. Index 1 marks the first swap cell and tints
    /// the crosshair, and index 2 marks the second swap cell. At least three entries are needed.
    /// </summary>
    public List<Color> cellLightColor = new List<Color>();
    /// <summary>
    /// The crosshair returns here on reset. It is refreshed each time the popup opens.
    /// </summary>
    private Vector3 startCrosshairPosition;
    /// <summary>
    /// Handle to the swap arrow animation, so it can be stopped before a new one starts and on
    /// reset.
    /// </summary>
    private Coroutine SwapCoroutineLink;

    /// <summary>
    /// For helper 0, the empty cell near the target that will receive the copied number. Its pulse
    /// animation stays on while it is set.
    /// </summary>
    private Cell cloneCell;
    private Button[] huntButtons;
    private Button[] meButtons;
    private Button[] fsButtons;
    private Color CrosshairTextColor;
    private ParticleSystem PS_MagicButton;

    /// <summary>
    /// Cells currently highlighted as the helper's target. For helper 2 the list object is replaced
    /// by Field's result. For helper 4 it holds the second swap cell.
    /// </summary>
    private List<Cell> killList = new List<Cell>();
    /// <summary>
    /// Candidate neighbours of the first swap cell. It is emptied once the second cell is chosen.
    /// </summary>
    private List<Cell> swapList = new List<Cell>();
    /// <summary>
    /// A non-null value means helper 4 has fixed its first cell and is waiting for the second.
    /// </summary>
    private Cell selectedSwapCell;

    private string helpersJSON;
    private HelpersJSON json;

    /// <summary>
    /// Runs once, after every Awake in the scene. NoEcoinsOff must come first because
    /// GetComponentsInChildren without includeInactive skips inactive objects. The five helper
    /// groups have to be active for their buttons to be found.
    /// </summary>
    private void Start()
    {
        NoEcoinsOff();
        huntButtons = Hunt.GetComponentsInChildren<Button>();
        meButtons = ME.GetComponentsInChildren<Button>();
        fsButtons = FS.GetComponentsInChildren<Button>();
        panel.SetActive(false);
        IsPopupActive = false;
        startCrosshairPosition = Crosshair.transform.position;
        TargetCell = null;
        // The original text colour is cached here so SetActiveHelper can restore it after other
        // code changes it.
        CrosshairTextColor = CrosshairText.color;
        PS_MagicButton = MagicButtonImage.GetComponentInChildren<ParticleSystem>();
    }

    /// <summary>
    /// Has two roles. With no helper and no disaster active, it opens the helper popup. Otherwise,
    /// while activeGame is true, the call acts as the confirm action and applies the armed helper
    /// to TargetCell. If a helper or disaster is active and activeGame is false, it does nothing.
    /// </summary>
    public void ShowPopup()
    {
        if (!Field.Instance.activeHelper && !Field.Instance.activeDisaster)
        {
            // The crosshair starts on the pressed cell. That cell's started move is cancelled and
            // the press is released, so no move is left pending under the popup.
            if (Field.Instance.pressedCell != null)
            {
                startCrosshairPosition = Field.Instance.pressedCell.gameObject.transform.position;
                Crosshair.transform.position = startCrosshairPosition;
                Field.Instance.pressedCell.UnsetStartMove();
                Field.Instance.pressedCell = null;
            }
            else
            {
                // With no pressed cell, the crosshair starts on entry 31 of Field's cell array, so
                // that entry must exist.
                startCrosshairPosition = Field.Instance.cell[31].gameObject.transform.position;
                Crosshair.transform.position = startCrosshairPosition;
            }
            // Drops any clone target left from an earlier arming.
            if (cloneCell != null)
            {
                cloneCell.UnsetStartMove();
                cloneCell = null;
            }
            // These labels show the prices as they stand now. ChooseHelper reads the same Field
            // values again when a helper is picked.
            PriceTextHelper0.text = Field.Instance.helperPrice0.ToString();
            PriceTextHelper1.text = Field.Instance.helperPrice1.ToString();
            PriceTextHelper2.text = Field.Instance.helperPrice2.ToString();
            PriceTextHelper3.text = Field.Instance.helperPrice3.ToString();
            PriceTextHelper4.text = Field.Instance.helperPrice4.ToString();
            // Play stays paused while the panel is open. HidePopup, ClosePopup and OpenStore each
            // set activeGame back to true.
            Field.Instance.activeHelper = false;
            Field.Instance.activeGame = false;
            panel.SetActive(true);
            Sound.PlaySound("OpenMagic");
            // Button groups are enabled by board state. The Hunt group needs more than one full
            // cell, the ME group needs CheckCellTypesCount, and the FS group needs at least one
            // cell from GetFullCells(-2).
            InteractableButton(huntButtons, Field.Instance.GetFullCells().Count > 1);
            InteractableButton(meButtons, CheckCellTypesCount());
            InteractableButton(fsButtons, Field.Instance.GetFullCells(-2).Count > 0);
            IsPopupActive = true;
        }
        else if(Field.Instance.activeGame)
        {
            Cell cl = TargetCell;
            if (cl != null && cl.number != 0)
            {
                // Rejects the target in any of these cases: helper 0 has no paired empty cell;
                // helper 3 aims at a cell whose number isn't -2; any other helper aims at a -2
                // cell; or helper 4 has fewer than two full cells within radius 0.5, or has fixed
                // its first cell but has nothing in killList. For example, helper 1 on a -2 cell
                // is rejected, while helper 3 on the same cell goes on to HelperOnCell.
                if ((cloneCell == null && choosedHelper == 0) || (choosedHelper == 3 && (TargetCell.number != -2)) || (choosedHelper != 3 && (TargetCell.number == -2)) ||
                    (choosedHelper == 4 && (Field.Instance.GetFullCellsInRadius(cl, 0.5f).Count < 2 || selectedSwapCell != null && killList.Count < 1)))
                {
                    CrosshairText.text = ScriptLocalization.Get("ChooseOtherTarget");
                    CrosshairTextAnimator.Play("ChooseTarget");
                    SFX.WrongMove();
                    return;
                }
                HelperOnCell(cl);
            }
            else
            {
                // A null target or an empty one (number 0) only prompts and plays the wrong-move
                // sound. The helper stays armed.
                CrosshairText.text = ScriptLocalization.Get("ChooseTarget");
                CrosshairTextAnimator.Play("ChooseTarget");
                SFX.WrongMove();
            }
        }
    }

    /// <summary>
    /// Sets every button in btns to the same interactable state. An empty array changes nothing.
    /// </summary>
    private void InteractableButton(Button[] btns, bool condition)
    {
        if (!condition)
        {
            foreach (Button button in btns)
            {
                button.interactable = false;
            }
        }
        else
        {
            foreach (Button button in btns)
            {
                button.interactable = true;
            }
        }
    }

    /// <summary>
    /// Counts how many of the numbers 1 to 5 have at least one full cell, or 1 to 6 when
    /// Field.Instance.dragon is set. It returns true when two or more do. For example, if only
    /// cells numbered 3 exist, the count is 1 and the result is false.
    /// </summary>
    private bool CheckCellTypesCount()
    {
        int type = Field.Instance.dragon ? 7 : 6;
        int counter = 0;
        for (int i = 1; i < type; i++)
        {
            if (Field.Instance.GetFullCells(i).Count > 0)
            {
                counter++;
            }
        }
        return counter > 1;
    }

    /// <summary>
    /// Closes the panel and resumes play without touching helper state. ChooseHelper calls it right
    /// before arming.
    /// </summary>
    public void HidePopup()
    {
        Sound.PlaySound("CloseMenu");
        panel.SetActive(false);
        NoEcoinsOff();
        Field.Instance.activeGame = true;
        IsPopupActive = false;
    }

    /// <summary>
    /// Closes the panel and disarms. With the default cancel of true, SetInactiveHelper plays the
    /// cancel sound instead of a helper sound, then restores activeGame and saves.
    /// </summary>
    public void ClosePopup(bool cancel = true)
    {
        Sound.PlaySound("CloseMenu");
        panel.SetActive(false);
        NoEcoinsOff();
        SetInactiveHelper(cancel);
        IsPopupActive = false;
    }

    /// <summary>
    /// Shows only the group for the unaffordable helper, next to the no-money elements, and hides
    /// the store button. An id outside 0 to 4 leaves all five groups as they are but still shows
    /// the no-money view.
    /// </summary>
    public void NoEcoinsOn(int chooseHelper)
    {
        SFX.NoEcoins();
        noMoneyActive = true;
        HelpersDescription.text = ScriptLocalization.Get("NeedMoreEcoin");
        switch (chooseHelper)
        {
            case 0:
                Clone.SetActive(true);
                Hunt.SetActive(false);
                ME.SetActive(false);
                FS.SetActive(false);
                Swap.SetActive(false);
                break;
            case 1:
                Clone.SetActive(false);
                Hunt.SetActive(true);
                ME.SetActive(false);
                FS.SetActive(false);
                Swap.SetActive(false);
                break;
            case 2:
                Clone.SetActive(false);
                Hunt.SetActive(false);
                ME.SetActive(true);
                FS.SetActive(false);
                Swap.SetActive(false);
                break;
            case 3:
                Clone.SetActive(false);
                Hunt.SetActive(false);
                ME.SetActive(false);
                FS.SetActive(true);
                Swap.SetActive(false);
                break;
            case 4:
                Clone.SetActive(false);
                Hunt.SetActive(false);
                ME.SetActive(false);
                FS.SetActive(false);
                Swap.SetActive(true);
                break;
        }
        NoMoneyElements.SetActive(true);
        StoreButtonObject.SetActive(false);
    }

    /// <summary>
    /// Restores all five helper groups, the default description and the store button. It plays the
    /// close sound on every call, including the one from Start.
    /// </summary>
    public void NoEcoinsOff()
    {
        SFX.CloseMenu();
        HelpersDescription.text = ScriptLocalization.Get("WillHelpYou");
        Clone.SetActive(true);
        Hunt.SetActive(true);
        ME.SetActive(true);
        FS.SetActive(true);
        Swap.SetActive(true);
        NoMoneyElements.SetActive(false);
        StoreButtonObject.SetActive(true);
        noMoneyActive = false;
    }

    /// <summary>
    /// The price comes from Field's field for that id, and any other id costs 0. A price above
    /// Coin.Instance.coin shows the no-money view and arms nothing; a price equal to the balance is
    /// affordable. Coins are not spent here, only when an apply path succeeds.
    /// </summary>
    public void ChooseHelper(int id)
    {
        choosedHelper = id;
        switch (choosedHelper)
        {
            case 0:
                currentHelperPrice = Field.Instance.helperPrice0;
                break;
            case 1:
                currentHelperPrice = Field.Instance.helperPrice1;
                break;
            case 2:
                currentHelperPrice = Field.Instance.helperPrice2;
                break;
            case 3:
                currentHelperPrice = Field.Instance.helperPrice3;
                break;
            case 4:
                currentHelperPrice = Field.Instance.helperPrice4;
                break;
            default:
                currentHelperPrice = 0;
                break;
        }

        if (currentHelperPrice > Coin.Instance.coin)
        {
            NoEcoinsOn(choosedHelper);
            return;
        }

        HidePopup();
        SetActiveHelper(id);
        // Runs after Field.wait_01, so SetKillList reads TargetCell as it stands at that later
        // moment, not at the time of the choice.
        Disaster.Instance.InvokeWithDelay(Field.wait_01, () =>
        {
            SetKillList(TargetCell);
        });
    }

    /// <summary>
    /// Moves the crosshair onto a tapped cell and schedules a preview. The raycast loop then sets
    /// TargetCell from the new crosshair position. Once a swap's first cell is fixed, only cells
    /// still in swapList are accepted, and other taps are ignored.
    /// </summary>
    public void ClickOnHelperCell(Cell cl)
    {
        if (selectedSwapCell == null)
        {
            Crosshair.transform.position = cl.gameObject.transform.position;
            if (choosedHelper == 0)
            {
                // Only helper 0 shows the extra crosshair image as soon as a cell is tapped.
                CrosshairImageAdd.gameObject.SetActive(true);
            }
            CrosshairAnimator.Play("Pulse");
            SFX.TargetClick();
            Disaster.Instance.InvokeWithDelay(Field.wait_01, () =>
            {
                SetKillList(cl);
            });
        }
        else if (choosedHelper == 4 && swapList.Contains(cl))
        {
            Crosshair.transform.position = cl.gameObject.transform.position;
            CrosshairAnimator.Play("Pulse");
            SFX.TargetClick();
            Disaster.Instance.InvokeWithDelay(Field.wait_01, () =>
            {
                SetKillList(cl);
            });
        }
    }


    /// <summary>
    /// Arms helper id. It plays the per-id sound and applies extra styling, then does the shared
    /// crosshair setup and starts the raycast loop. id indexes CrosshairSprites, so it must be a
    /// valid index into that list.
    /// </summary>
    public void SetActiveHelper(int id)
    {
        CrosshairImage.color = Color.white;
        switch (id)
        {
            case 0:
                SFX.ScientistSelect();
                CrosshairImageAdd.sprite = CrosshairSprites[0];
                break;
            case 1:
                SFX.HunterSelect();
                break;
            case 2:
                SFX.VirusSelect();
                break;
            case 3:
                SFX.FSSelect();
                break;
            case 4:
                SFX.SwapSelect();
                // Swap styling tints the main and extra images with colours 1 and 2, turns the
                // extra image 180 degrees and shows it.
                CrosshairImage.color = cellLightColor[1];
                CrosshairImageAdd.color = cellLightColor[2];
                CrosshairImageAdd.sprite = CrosshairSprites[4];
                CrosshairImageAdd.transform.localRotation = Quaternion.Euler(0, 0, 180);
                CrosshairImageAdd.gameObject.SetActive(true);
                break;
        }

        // The crosshair image is placed at TargetCell's local position, or at the parent's origin
        // when there is no target.
        CrosshairImage.gameObject.transform.localPosition = TargetCell == null ? Vector3.zero : TargetCell.transform.localPosition;
        CrosshairImage.gameObject.transform.localRotation = Quaternion.identity;
        CrosshairImage.gameObject.transform.localScale = Vector3.one;
        // This flag must be set before StartRaycastCoroutine starts, because that loop runs only
        // while the flag is true.
        Field.Instance.activeHelper = true;
        CrosshairText.color = CrosshairTextColor;
        // Switches on choosedHelper rather than id. ChooseHelper sets both to the same value, but
        // a direct call with another id would make them differ.
        switch (choosedHelper)
        {
            case 4:
                MagicButtonImage.overrideSprite = MagicButtonSprites[2];
                break;
            default:
                MagicButtonImage.overrideSprite = MagicButtonSprites[1];
                break;
        }
        PS_MagicButton.Stop();
        GameMenuButtonImage.overrideSprite = GameMenuButtonSprites[1];
        CrosshairImage.sprite = CrosshairSprites[id];
        Crosshair.SetActive(true);
        CrosshairAnimator.enabled = true;
        Disaster.Instance.InvokeWithDelay(Field.wait_01, () =>
        {
            CrosshairAnimator.Play("Pulse");
        });
        StartCoroutine(StartRaycastCoroutine());
    }

    /// <summary>
    /// Disarms whatever helper is armed. It clears the highlights on killList, selectedSwapCell,
    /// swapList and cloneCell, and resets the crosshair transform and colours, the button sprites
    /// and Field's flags. It then saves through FieldData and tracks an analytics event for
    /// choosedHelper. It runs both after a successful use and on cancel, so the event is sent in
    /// either case.
    /// </summary>
    public void SetInactiveHelper(bool cancel = false)
    {
        if (!cancel) // cancel = false  =>  проигрываем звук обратной анимации крестика
        {
            switch (choosedHelper)
            {
                case 0:
                    SFX.ScientistPush();
                    break;
                case 1:
                    SFX.HunterPush();
                    break;
                case 2:
                    SFX.VirusPush();
                    break;
                case 3:
                    break;
                case 4:
                    SFX.SwapPush();
                    break;
            }
        }
        else // cancel = true  =>  проигрываем звук отмены действия
        {
            SFX.CloseMenu();
        }

        // Each highlighted cell gets its pulse turned off and its light reset to colour 0 before
        // the list is emptied.
        if (killList.Count > 0)
        {
            foreach (Cell clear in killList)
            {
                clear.anim.SetBool("Pulse", false);
                clear.cellLightImage.color = cellLightColor[0];
            }
            killList.Clear();
        }
        StopCoroutine("StartRaycastCoroutine");
        // Stops the swap arrow oscillation, which would otherwise keep moving the hidden crosshair
        // images.
        if(SwapCoroutineLink != null) StopCoroutine(SwapCoroutineLink);
        TargetCell = null;
        Crosshair.SetActive(false);
        Crosshair.transform.position = startCrosshairPosition;
        // Both images are reset to identity position, scale and rotation. This keeps the swap
        // arrow's rotation and offset from carrying into the next arming.
        CrosshairImage.gameObject.transform.localPosition = Vector3.zero;
        CrosshairImage.gameObject.transform.localScale = Vector3.one;
        CrosshairImage.gameObject.transform.localRotation = Quaternion.identity;
        CrosshairImage.color = Color.white;
        CrosshairImageAdd.color = Color.white;
        CrosshairImageAdd.gameObject.SetActive(false);
        CrosshairImageAdd.gameObject.transform.localPosition = Vector3.zero;
        CrosshairImageAdd.gameObject.transform.localScale = Vector3.one;
        CrosshairImageAdd.gameObject.transform.localRotation = Quaternion.identity;
        MagicButtonImage.overrideSprite = MagicButtonSprites[0];
        // Restarts the magic button particles that SetActiveHelper stopped.
        PS_MagicButton.Play();
        if (selectedSwapCell != null)
        {
            selectedSwapCell.cellLightImage.color = cellLightColor[0];
            selectedSwapCell.anim.SetBool("Pulse", false);
        }
        if (swapList != null)
        {
            foreach (Cell cell in swapList)
            {
                cell.cellLightImage.color = cellLightColor[0];
                cell.anim.SetBool("Pulse", false);
            }
        }
        selectedSwapCell = null;
        swapList.Clear();
        GameMenuButtonImage.overrideSprite = GameMenuButtonSprites[0];
        if (cloneCell != null)
        {
            cloneCell.anim.SetBool("Pulse", false);
        }
        cloneCell = null;
        // Clearing activeHelper also ends StartRaycastCoroutine on its next frame.
        Field.Instance.activeHelper = false;
        Field.Instance.activeGame = true;
        FieldData.Instance.Save();
        switch (choosedHelper)
        {
            case 0:
                rg.eco.GameAnalytics.TrackEvent("PowerupScientist");
                break;
            case 1:
                rg.eco.GameAnalytics.TrackEvent("PowerupHunter");
                break;
            case 2:
                rg.eco.GameAnalytics.TrackEvent("PowerupVirus");
                break;
            case 3:
                rg.eco.GameAnalytics.TrackEvent("PowerupFireSquad");
                break;
            case 4:
                rg.eco.GameAnalytics.TrackEvent("PowerupSwap");
                break;
        }
    }

    /// <summary>
    /// A Physics2D.Raycast with a zero direction acts as a point test at the crosshair position.
    /// The hit collider's Cell, or null if it has none, becomes TargetCell each frame until
    /// activeHelper is false.
    /// </summary>
    private IEnumerator StartRaycastCoroutine()
    {
        while (Field.Instance.activeHelper)
        {
            Vector3 crossPosition = Crosshair.transform.position;
            RaycastHit2D hit = Physics2D.Raycast(crossPosition, Vector2.zero);
            if (hit.collider != null)
            {
                GameObject go = hit.collider.gameObject;
                TargetCell = go.GetComponent<Cell>();
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Moves the crosshair to each cell in killList in turn and stops once it is within 0.1 units
    /// (squared distance 0.01). It then plays the burst and clears that cell, waiting one frame
    /// between cells. After the last cell it charges the price, raises helper 2's price, marks
    /// helper2, saves, checks achievements and resets. killList here is the list SetKillList got
    /// from Field.Instance.GetFullCells(cl).
    /// </summary>
    private IEnumerator MassExtinction(bool getAchiev = false)
    {
        // Units per second; each frame's step uses that frame's deltaTime.
        float moveSpeed = 10f;
        foreach (Cell kcl in killList)
        {
            // Example: a cell 2 units away at 60 frames per second moves about 0.167 units per
            // frame, so it arrives in roughly 12 frames.
            while ((kcl.gameObject.transform.position - Crosshair.gameObject.transform.position).sqrMagnitude > 0.01f)
            {
                Crosshair.gameObject.transform.position = Vector3.MoveTowards(Crosshair.gameObject.transform.position, kcl.gameObject.transform.position, moveSpeed * Time.deltaTime);
                yield return null;
            }
            kcl.PS_Boom.Play();
            SFX.Boom();
            kcl.ClearCell(false, false);
            yield return null;
        }
        Coin.Instance.SpendCoins(currentHelperPrice);
        // Example: a price of 50 spent now becomes 60 for the next use at the default multiplier.
        Field.Instance.helperPrice2 = ChangeHelperPrice(currentHelperPrice);
        Field.Instance.helper2 = true;
        SaveJSON();
        CheckRadical();
        if (getAchiev)
        {
            Achievements.RegisterAchievement("DrEvil");
        }
        SetInactiveHelper(false);
        Field.Instance.CheckGameOver();
        yield return null;
    }

    /// <summary>
    /// Applies the armed helper to cl after ShowPopup's checks. activeGame is set false first so
    /// play input pauses during the effect. Each success path ends in SetInactiveHelper(false),
    /// which sets it back to true. Helper 4's first step sets it to true directly.
    /// </summary>
    public void HelperOnCell(Cell cl)
    {
        Field.Instance.activeGame = false;
        switch (choosedHelper)
        {
            case 0:
                // Helper 0 acts only when SetKillList has paired an empty cell. Otherwise this
                // case changes nothing further.
                if (cloneCell != null)
                {
                    // Copies cl's number into the paired empty cell, then runs Field's merge check
                    // on that cell with false.
                    cloneCell.SetNumber(cl.number);
                    cloneCell.anim.SetBool("Pulse", false);
                    Field.Instance.helper0 = true;
                    CheckRadical();
                    Field.Instance.CheckMerger(cloneCell, false);
                    cloneCell = null;
                    Coin.Instance.SpendCoins(currentHelperPrice);
                    Field.Instance.helperPrice0 = ChangeHelperPrice(currentHelperPrice);
                    SaveJSON();
                    SetInactiveHelper(false);
                    Field.Instance.CheckGameOver();
                }
                break;
            case 1:
                // Helper 1 clears one cell with a positive number. Any other target just disarms
                // without charging.
                if (cl.number > 0)
                {
                    cl.PS_Boom.Play();
                    SFX.Boom();
                    cl.ClearCell(false, true);
                    Field.Instance.helper1 = true;
                    CheckRadical();
                    Coin.Instance.SpendCoins(currentHelperPrice);
                    Field.Instance.helperPrice1 = ChangeHelperPrice(currentHelperPrice);
                    SaveJSON();
                    SetInactiveHelper(false);
                    Field.Instance.CheckGameOver();
                }
                else
                {
                    SetInactiveHelper(false);
                }
                break;
            case 2:
                if (cl.number > 0)
                {
                    TargetCell = cl;
                    bool getAchiev = false;
                    // A target whose number is 5 sets the flag that MassExtinction uses to
                    // register the "DrEvil" achievement.
                    if (cl.number == 5)
                        getAchiev = true;
                    StartCoroutine(MassExtinction(getAchiev));
                }
                else
                {
                    SetInactiveHelper(false);
                }
                break;
            case 3:
                // Helper 3 chains three waits: Field.wait_05, then the end of cl's
                // "CellRocketFail_1" animation, then Disaster's restore of the cell. Only the last
                // callback charges and resets. The sound after Field.wait_1 is scheduled on its
                // own and does not wait for this chain.
                if (cl.number == -2)
                {
                    SFX.ClickMenu();
                    CrosshairAnimator.Play("ExtinguisherOn");
                    Disaster.Instance.InvokeWithDelay(Field.wait_05, () =>
                    {
                        Disaster.Instance.InvokeAfterAnim(cl.anim, "CellRocketFail_1", () =>
                        {
                            Disaster.Instance.RenewRocketFailCell(cl, () =>
                            {
                                Field.Instance.helper3 = true;
                                CheckRadical();
                                Coin.Instance.SpendCoins(currentHelperPrice);
                                Field.Instance.helperPrice3 = ChangeHelperPrice(currentHelperPrice);
                                SaveJSON();
                                SetInactiveHelper(false);
                                Field.Instance.CheckGameOver();
                            });
                        });
                    });
                    Disaster.Instance.InvokeWithDelay(Field.wait_1, () => { SFX.RocketFailCellPsshh(); });
                }
                else
                {
                    SetInactiveHelper(false);
                }
                break;
            case 4:
                // First swap step. It fixes the first cell, gathers full cells within radius 0.5
                // into swapList and pulses them. It also sets activeGame back to true so the
                // second pick can be confirmed through ShowPopup.
                if (selectedSwapCell == null)
                {
                    SFX.SwapUnitSelect();
                    Field.Instance.activeGame = true;
                    selectedSwapCell = cl;
                    selectedSwapCell.cellLightImage.color = cellLightColor[1];
                    MagicButtonImage.overrideSprite = MagicButtonSprites[1];
                    swapList.AddRange(Field.Instance.GetFullCellsInRadius(selectedSwapCell, 0.5f));
                    foreach (Cell cell in swapList)
                    {
                        cell.anim.SetBool("Pulse", true);
                    }
                    // The first cell is removed from the candidates only when the list has more
                    // than one entry. A single-entry list is left as it is.
                    if (swapList.Count > 1)
                        swapList.Remove(selectedSwapCell);
                }
                else
                {
                    // Second swap step. It animates the exchange between cl and the first cell.
                    // Charging and reset happen when that coroutine finishes.
                    StartCoroutine(MoveSwapCell(cl, selectedSwapCell));
                }
                break;
        }
    }

    /// <summary>
    /// Takes two pooled cell sprites, writes cellOne's and cellTwo's numbers onto them at the
    /// cells' positions, and clears both real cells. It then slides each sprite toward the other
    /// cell at 5 units per second. Afterwards it writes the numbers back crosswise, returns the
    /// sprites, checks merges on both cells, and charges and resets.
    /// </summary>
    private IEnumerator MoveSwapCell(Cell cellOne, Cell cellTwo)
    {
        float moveSpeed = 5f;
        GameObject mCellOne = Field.Instance.GetCellSpriteFromPool(FieldData.Instance.gameJSON.world, Vector3.zero, Field.Instance.PoolParentTransform,
                                Field.Instance.PoolOfCellSprites, Field.Instance.cellSpritePrefabs);
        mCellOne.transform.position = cellOne.transform.position;
        mCellOne.transform.rotation = Quaternion.identity;
        mCellOne.GetComponent<CellSprite>().SetNumber(cellOne.number, true);
        PoolObject poOne = mCellOne.GetComponent<PoolObject>();
        if (poOne != null)
        {
            poOne.Image.enabled = true;
            poOne.Trail.enabled = false;
        }
        mCellOne.SetActive(true);
        // The number has already been copied onto the sprite, so the cell can be cleared. The
        // sprite carries the value during the move.
        cellOne.ClearCell(false, true);
        yield return null;
        GameObject mCellTwo = Field.Instance.GetCellSpriteFromPool(FieldData.Instance.gameJSON.world, Vector3.zero, Field.Instance.PoolParentTransform,
                                Field.Instance.PoolOfCellSprites, Field.Instance.cellSpritePrefabs);
        mCellTwo.transform.position = cellTwo.transform.position;
        mCellTwo.transform.rotation = Quaternion.identity;
        mCellTwo.GetComponent<CellSprite>().SetNumber(cellTwo.number, true);
        PoolObject poTwo = mCellTwo.GetComponent<PoolObject>();
        if (poTwo != null)
        {
            poTwo.Image.enabled = true;
            poTwo.Trail.enabled = false;
            mCellTwo.SetActive(true);
        }
        else
        {
            mCellTwo.SetActive(true);
        }
        cellTwo.ClearCell(false, true);
        yield return null;
        Vector3 targetPosForOne = cellTwo.transform.position;
        Vector3 targetPosForTwo = cellOne.transform.position;
        // Both sprites cover the same distance at the same speed, so the loop stops once the first
        // is within about 0.03 units of cellTwo, and the second sprite is then as close to
        // cellOne.
        while ((cellTwo.transform.position - mCellOne.transform.position).sqrMagnitude > 0.001f)
        {
            mCellOne.transform.position = Vector3.MoveTowards(mCellOne.transform.position, targetPosForOne, moveSpeed * Time.deltaTime);
            mCellTwo.transform.position = Vector3.MoveTowards(mCellTwo.transform.position, targetPosForTwo, moveSpeed * Time.deltaTime);
            yield return null;
        }
        // Written crosswise: if cellOne held 3 and cellTwo held 5, they end holding 5 and 3.
        cellTwo.SetNumber(mCellOne.GetComponent<CellSprite>().number);
        cellOne.SetNumber(mCellTwo.GetComponent<CellSprite>().number);
        if (poOne != null)
        {
            poOne.Image.enabled = false;
            poOne.Trail.enabled = false;
            // Pooled sprites are hidden and handed back through WaitForReady. A sprite without
            // PoolObject is simply deactivated.
            poOne.WaitForReady();
        }
        else
        {
            mCellOne.SetActive(false);
        }
        if (poTwo != null)
        {
            poTwo.Image.enabled = false;
            poTwo.Trail.enabled = false;
            poTwo.WaitForReady();
        }
        else
        {
            mCellTwo.SetActive(false);
        }
        // Both sprites are parked at Field's temporary pool position so they don't stay over the
        // board.
        mCellOne.transform.position = Field.Instance.TempCellPoolPosition;
        mCellTwo.transform.position = Field.Instance.TempCellPoolPosition;
        Field.Instance.CheckMerger(cellOne);
        Field.Instance.CheckMerger(cellTwo);
        Debug.LogWarning("Helper 4!! OnCell");
        Field.Instance.helper4 = true;
        CheckRadical();
        Coin.Instance.SpendCoins(currentHelperPrice);
        Field.Instance.helperPrice4 = ChangeHelperPrice(currentHelperPrice);
        SaveJSON();
        SetInactiveHelper(false);
    }

    /// <summary>
    /// Rounds the product to the nearest int. For example, 25 at 1.2 gives 30 and 12 gives 14. A
    /// price of 1 gives 1.2, which rounds back to 1, and a price of 0 stays 0, so such prices never
    /// grow.
    /// </summary>
    int ChangeHelperPrice(int currentPrice)
    {
        int newPrice = Mathf.RoundToInt(currentPrice * helperMultiplier);
        return newPrice;
    }

    /// <summary>
    /// Rebuilds the highlight preview for cl under the armed helper. It returns at once while the
    /// crosshair is hidden, so delayed calls that arrive after SetInactiveHelper do nothing. It
    /// then stops the arrow animation, clears the old highlights, builds killList by the helper's
    /// rule, pulses the new cells and plays the helper's crosshair animation.
    /// </summary>
    public void SetKillList(Cell cl)
    {
        if (!Crosshair.activeInHierarchy) return;

        if (SwapCoroutineLink != null) StopCoroutine(SwapCoroutineLink);

        // An empty target drops any pending clone pairing, hides the extra image and restarts the
        // pulse animation.
        if (cl != null && cl.number == 0)
        {
            CrosshairImageAdd.gameObject.SetActive(false);
            if (cloneCell != null)
                cloneCell.anim.SetBool("Pulse", false);
            cloneCell = null;
            CrosshairAnimator.enabled = true;
            Disaster.Instance.InvokeWithDelay(Field.wait_01, () =>
             {
                 CrosshairAnimator.Play("Pulse");
             });
        }

        if (killList.Count > 0)
        {
            foreach (Cell unKill in killList)
            {
                // For helper 4 the old cells keep pulsing, and only their light colour is reset
                // below.
                if (choosedHelper != 4)
                    unKill.anim.SetBool("Pulse", false);
            }
            foreach (Cell uncl in killList)
            {
                uncl.cellLightImage.color = cellLightColor[0];
            }
            killList.Clear();
        }
        switch (choosedHelper)
        {
            case 0:
                if (cl != null && cl.number > 0) killList.Add(cl);
                break;
            case 1:
                if (cl != null && cl.number > 0) killList.Add(cl);
                break;
            case 2:
                if (cl != null && cl.number > 0) killList = Field.Instance.GetFullCells(cl);
                break;
            case 3:
                if (cl != null && cl.number == -2) killList.Add(cl);
                break;
            case 4:
                // Second swap pick. The cell must be positive and in swapList, and the first cell
                // must be fixed. Emptying swapList afterwards means ClickOnHelperCell accepts no
                // further cells, and ShowPopup now sees a non-empty killList.
                if (cl != null && cl.number > 0 && selectedSwapCell != null && swapList.Contains(cl))
                {
                    cl.cellLightImage.color = cellLightColor[2];
                    killList.Add(cl);
                    SFX.SwapUnitSelect();
                    foreach (Cell swapcell in swapList)
                    {
                        if (swapcell != cl)
                            swapcell.anim.SetBool("Pulse", false);
                    }
                    swapList.Clear();
                }
                break;
        }
        if (killList.Count > 0)
        {
            foreach (Cell cell in killList)
            {
                cell.anim.SetBool("Pulse", true);
            }
            switch (choosedHelper)
            {
                case 0:
                    if (cloneCell != null)
                        cloneCell.anim.SetBool("Pulse", false);
                    cloneCell = null;
                    // Looks for an empty cell (number 0) within 0.5 of cl as the clone target. If
                    // none is found, cloneCell stays null and ShowPopup rejects the confirmation.
                    cloneCell = Field.Instance.GetCellOfNumber(cl, 0, 0.5f);
                    if (cloneCell != null)
                        cloneCell.anim.SetBool("Pulse", true);
                    CrosshairImageAdd.gameObject.SetActive(true);
                    CrosshairAnimator.Play("Scientist");
                    break;
                case 1:
                    CrosshairAnimator.Play("Hunter");
                    break;
                case 2:
                    CrosshairAnimator.Play("Virus");
                    break;
                case 3:
                    CrosshairAnimator.Play("FireSquad");
                    break;
                case 4:
                    // The animator is disabled so the arrow can be positioned by hand.
                    // SwapCrosshairCoroutine keeps looping only while it stays disabled.
                    CrosshairAnimator.enabled = false;
                    Disaster.Instance.InvokeWithDelay(Field.wait_01, () =>
                    {
                        CrosshairImageAdd.gameObject.SetActive(true);
                        // The direction runs from the second cell to the first. LookRotation of an
                        // XY direction puts the angle into eulerAngles.x, which is reused as a Z
                        // rotation and mirrored to 180 minus that angle when the first cell is to
                        // the right. For a level pair this gives 0 when the first cell is on the
                        // left and 180 when it is on the right.
                        Vector3 shift = selectedSwapCell.transform.position - cl.transform.position;
                        float distance = shift.magnitude;
                        Vector3 direction = shift / distance;
                        CrosshairImage.transform.rotation = Quaternion.LookRotation(direction);
                        if (selectedSwapCell.transform.position.x > cl.transform.position.x)
                        {
                            CrosshairImage.transform.rotation = Quaternion.Euler(0, 0, 180 - CrosshairImage.transform.rotation.eulerAngles.x);
                        }
                        else
                        {
                            CrosshairImage.transform.rotation = Quaternion.Euler(0, 0, CrosshairImage.transform.rotation.eulerAngles.x);
                        }
                        // Puts the swap arrow halfway between the two cells.
                        CrosshairImage.transform.position = Vector3.MoveTowards(cl.transform.position, selectedSwapCell.transform.position, distance / 2);
                        CrosshairImage.transform.localScale = Vector3.one;
                        CrosshairImageAdd.transform.localScale = Vector3.one;
                        if(SwapCoroutineLink != null) StopCoroutine(SwapCoroutineLink);
                        SwapCoroutineLink = StartCoroutine(SwapCrosshairCoroutine());
                    });
                    break;
            }
        }
    }

    /// <summary>
    /// Makes the arrow bob back and forth. The main image moves toward the second cell at 0.5 units
    /// per second until its squared distance to that cell has dropped by more than 0.13 from the
    /// start, then returns until the drop is under 0.01. Meanwhile the extra image moves at 1 unit
    /// per second. The exit condition is checked only between full back-and-forth cycles.
    /// </summary>
    private IEnumerator SwapCrosshairCoroutine()
    {
        yield return Field.wait_01;
        bool moveBack = false;
        float deltaPosition = 0;
        Vector3 startPosition = CrosshairImage.transform.position;
        // killList[0] is the second swap cell. This coroutine is started only after SetKillList
        // has added it.
        Vector3 target = killList[0].transform.position;
        Vector3 TargetAdd = selectedSwapCell.transform.position;
        float startSqrMagnitude = (target - startPosition).sqrMagnitude;
        while (!CrosshairAnimator.enabled && Field.Instance.activeHelper)
        {
            while (!moveBack)
            {
                CrosshairImage.transform.position = Vector3.MoveTowards(CrosshairImage.transform.position, target, 0.5f * Time.deltaTime);
                CrosshairImageAdd.transform.position = Vector3.MoveTowards(CrosshairImageAdd.transform.position, TargetAdd, 1f * Time.deltaTime);
                deltaPosition = startSqrMagnitude - (target - CrosshairImage.transform.position).sqrMagnitude;
                if (deltaPosition > 0.13f)
                {
                    moveBack = true;
                }
                yield return null;
            }
            while (moveBack)
            {
                CrosshairImage.transform.position = Vector3.MoveTowards(CrosshairImage.transform.position, startPosition, 0.5f * Time.deltaTime);
                CrosshairImageAdd.transform.position = Vector3.MoveTowards(CrosshairImageAdd.transform.position, target, 1f * Time.deltaTime);
                deltaPosition = startSqrMagnitude - (target - CrosshairImage.transform.position).sqrMagnitude;
                if (deltaPosition < 0.01f)
                {
                    moveBack = false;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// After GameManager.wait_1 it registers "Survivor" on every call. It registers "Radical" once
    /// all five helper flags on Field are true.
    /// </summary>
    private void CheckRadical()
    {
        GameManager.Instance.InvokeWithDelay(GameManager.wait_1, () =>
        {
            Achievements.RegisterAchievement("Survivor");
            if (Field.Instance.helper0 && Field.Instance.helper1 && Field.Instance.helper2 && Field.Instance.helper3 && Field.Instance.helper4)
            {
                Achievements.RegisterAchievement("Radical");
            }
        });
    }

    /// <summary>
    /// Forwards to FieldData.Instance.Save. Every successful helper use saves here and then again
    /// inside SetInactiveHelper.
    /// </summary>
    private void SaveJSON()
    {
        FieldData.Instance.Save();
    }

    /// <summary>
    /// Only the two Field flags, the panel and the no-money view change here. The crosshair,
    /// highlights and running coroutines are left as they are.
    /// </summary>
    public void OpenStore()
    {
        // Leaving for the store drops any helper state and the no-money view, and returns to
        // play without the cancel sound or a save.
        Field.Instance.activeHelper = false;
        Field.Instance.activeGame = true;
        panel.SetActive(false);
        NoEcoinsOff();
        IsPopupActive = false;
    }
}
