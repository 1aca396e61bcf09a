using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Disasters, the rocket and the alarms of the GamePlay scene; also runs delayed actions for other
/// classes. Each disaster counts down in turns, strikes at 0 (one strike a turn, a later one waits
/// at 0) and is armed again; the counters show the turns left.
/// </summary>
public class Disaster : MonoBehaviour
{
    public static Disaster Instance { get; private set; }

    public int tornado;
    public int ufo;
    public int ufoPut;
    public bool mayUfoPut;
    public int earth;
    public int meteorit;
    public int armagedon;

    public int randomManCountForUfo;
    public Transform RocketTransform;
    public Animator RocketAnimator;
    public int rocketFailChance = 30;
    public int rocketFailRenewCellCD = 5;

    public GameObject Alarms;
    public Image AlarmImage;
    public Sprite GameOverAlarmSprite;
    public Sprite ArmagedonAlarmSprite;

    [SerializeField] private int tornadoCD = 10;
    [SerializeField] private int earthCD = 15;
    [SerializeField] private int meteoritCD = 12;
    [SerializeField] private int ufoCD = 20;
    /// <summary>
    /// Turns to the armageddon alarm; the meteorites fall armagedonAlarm turns after it starts.
    /// </summary>
    [SerializeField] private int armagedonCD = 40;
    [SerializeField] private int armagedonAlarm = 3;
    [SerializeField] private int tornadoUnits = 3;
    [SerializeField] private int earthUnits = 4;
    [SerializeField] private int armagedonCells = 5;

    [SerializeField] private Text tornadoText;
    [SerializeField] private Text earthText;
    [SerializeField] private Text meteoritText;
    [SerializeField] private Text ufoText;
    [SerializeField] private Text armagedonText;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        tornadoText.text = tornado.ToString();
        earthText.text = earth.ToString();
        meteoritText.text = meteorit.ToString();
        ufoText.text = ufo.ToString();
        armagedonText.text = (armagedon + armagedonAlarm).ToString();
    }

    public void CreateCountdown()
    {
        tornado = tornadoCD;
        earth = earthCD;
        meteorit = meteoritCD;
        ufo = ufoCD;
        armagedon = armagedonCD;
        ufoPut = 0;
        mayUfoPut = false;
    }

    /// <summary>
    /// End of a turn: burning cells cool down, the countdowns tick. The UFO's runs once humans (5)
    /// have come to the board.
    /// </summary>
    public void NextChence()
    {
        foreach (Cell c in Field.Instance.RocketFailCell.ToArray())
        {
            if (--c.rocketFail > 0) ShowFire(c);
            else RenewRocketFailCell(c, null);
        }

        bool struck = Tick(ref earth, earthCD, Earthquake, false);
        mayUfoPut = mayUfoPut || Field.Instance.GetFullCells(5).Count > 0;
        if (mayUfoPut) struck = Tick(ref ufo, ufoCD, LandUfo, struck);
        struck = Tick(ref tornado, tornadoCD, Tornado, struck);
        struck = Tick(ref meteorit, meteoritCD, () => Meteorit(1), struck);

        armagedon--;
        if (armagedon == -1)
        {
            AlarmOn(ArmagedonAlarmSprite);
            SFX.AlarmArmagedon();
        }
        else if (armagedon <= -armagedonAlarm && !struck)
        {
            armagedon = armagedonCD;
            Meteorit(armagedonCells);
        }
        FieldData.Instance.Save();
    }

    private bool Tick(ref int counter, int cd, Action strike, bool struck)
    {
        if (counter > 0) counter--;
        if (counter > 0 || struck) return struck;
        counter = cd;
        strike();
        return true;
    }

    /// <summary>
    /// Units that a disaster may take: not the UFO, not the one the player has picked up.
    /// </summary>
    private List<Cell> Units()
    {
        return Field.Instance.cell.FindAll(c => c.number > 0 && c.number != 8 && c != Field.Instance.pressedCell);
    }

    /// <summary>
    /// Takes up to count random cells out of the list.
    /// </summary>
    private static List<Cell> Pick(List<Cell> from, int count)
    {
        List<Cell> picked = new List<Cell>();
        while (picked.Count < count && from.Count > 0)
        {
            Cell c = from[UnityEngine.Random.Range(0, from.Count)];
            from.Remove(c);
            picked.Add(c);
        }
        return picked;
    }

    /// <summary>
    /// Once the moved units have landed they merge as any unit does, and the field is saved.
    /// </summary>
    private void Landed(List<Cell> cells, Action then)
    {
        InvokeWithDelay(Field.wait_1, () =>
        {
            foreach (Cell c in cells) Field.Instance.CheckMerger(c);
            FieldData.Instance.Save();
            then();
        });
    }

    private void Tornado()
    {
        Field.Instance.activeDisaster = true;
        SFX.Tornado();
        List<Cell> empty = Field.Instance.GetEmptyCells();
        List<Cell> targets = new List<Cell>();
        foreach (Cell c in Pick(Units(), Math.Min(tornadoUnits, empty.Count)))
        {
            Cell to = Pick(empty, 1)[0];
            SFX.TornadoGet();
            c.MoveTo(to);
            targets.Add(to);
        }
        Landed(targets, () =>
        {
            SFX.StopTornado();
            Field.Instance.activeDisaster = false;
        });
    }

    private void Earthquake()
    {
        Field f = Field.Instance;
        f.activeDisaster = true;
        SFX.EarthQuake();
        foreach (Fence fence in f.GetComponentsInChildren<Fence>()) fence.KnockFence(1);

        List<Cell> movers = Units();
        List<Cell> targets = new List<Cell>();
        while (targets.Count < earthUnits && movers.Count > 0)
        {
            Cell c = Pick(movers, 1)[0];
            List<Cell> free = new List<Cell>();
            foreach (Collider2D col in Physics2D.OverlapCircleAll(c.transform.position, f.radius))
            {
                Cell n = col.GetComponent<Cell>();
                if (n != null && n.number == 0 && !targets.Contains(n)) free.Add(n);
            }
            if (free.Count == 0) continue;
            Cell to = Pick(free, 1)[0];
            c.MoveTo(to, false);
            targets.Add(to);
        }
        Landed(targets, () => f.activeDisaster = false);
    }

    /// <summary>
    /// The meteorites fall for a second; each destroys the unit of a random full cell, which burns
    /// as after a failed rocket.
    /// </summary>
    private void Meteorit(int count)
    {
        SFX.MeteoritFallingOn();
        InvokeWithDelay(Field.wait_1, () =>
        {
            SFX.MeteoritFallingOff();
            SFX.MeteoritBoom();
            foreach (Cell c in Pick(Units(), count))
            {
                c.PS_MeteoritBoom.Play();
                c.SetRocketFailCell(Field.wait_0);
            }
            Field.Instance.CheckGameOver();
        });
    }

    /// <summary>
    /// Setting 8 plays the landing and then calls CastUfo.
    /// </summary>
    private void LandUfo()
    {
        List<Cell> empty = Field.Instance.GetEmptyCells();
        if (empty.Count == 0) return;
        Field.Instance.activeDisaster = true;
        SFX.Ufo();
        ufoPut++;
        Pick(empty, 1)[0].SetNumber(8);
    }

    /// <summary>
    /// The UFO takes up to randomManCountForUfo + 1 humans next to it, then flies off.
    /// </summary>
    public void CastUfo(Cell cell)
    {
        Field f = Field.Instance;
        f.activeDisaster = true;
        foreach (Cell h in Pick(f.GetCellsOfNumber(cell, 5, f.radius) ?? new List<Cell>(), randomManCountForUfo + 1))
        {
            SFX.UfoGet();
            h.ClearCell(false, true);
        }
        InvokeWithDelay(Field.wait_1, () =>
        {
            SFX.UfoHumanBack();
            cell.SetNumber(0);
            f.activeDisaster = false;
            FieldData.Instance.Save();
            f.CheckGameOver();
        });
    }

    public void SetRocketFailCell(bool on)
    {
        foreach (Cell c in Field.Instance.RocketFailCell)
        {
            c.SpriteIdleAnimation.BlackHole.SetActive(on);
            if (on)
            {
                c.OverrideRocketFailSprite();
                ShowFire(c);
            }
        }
        if (on) SFX.CellInFire();
    }

    /// <summary>
    /// The fire cools through Field.fireColor, the last colour while it has most turns left.
    /// </summary>
    private void ShowFire(Cell c)
    {
        List<Color> colors = Field.Instance.fireColor;
        c.region.color = colors[Math.Min(Math.Max(c.rocketFail - 1, 0), colors.Count - 1)];
    }

    public void RenewRocketFailCell(Cell cell, Action onDone)
    {
        Field.Instance.RocketFailCell.Remove(cell);
        cell.rocketFail = 0;
        cell.region.overrideSprite = null;
        cell.SetNumber(0);
        SFX.CellRenew();
        if (Field.Instance.RocketFailCell.Count == 0) SFX.CellInFireOff();
        FieldData.Instance.Save();
        if (onDone != null) onDone();
    }

    public void AlarmOn(Sprite sprite)
    {
        Alarms.SetActive(true);
        AlarmPulse(sprite);
    }

    /// <summary>
    /// Null keeps the current sprite.
    /// </summary>
    public void AlarmPulse(Sprite sprite)
    {
        if (sprite != null) AlarmImage.sprite = sprite;
        Animator pulse = Alarms.GetComponent<Animator>();
        if (pulse != null) pulse.Play("Pulse");
    }

    public void AlarmOff()
    {
        Alarms.SetActive(false);
    }

    public void InvokeAfterAnim(Animator animator, string animationState, Action action)
    {
        StartCoroutine(InvokeAfterAnimCoroutine(animator, animationState, action));
    }

    public void InvokeAfterAnim(Animator animator, Action action)
    {
        StartCoroutine(InvokeAfterAnimCoroutine(animator, null, action));
    }

    public void InvokeWithDelay(float delay, Action action)
    {
        StartCoroutine(InvokeWithDelayCoroutine(delay > 0 ? new WaitForSeconds(delay) : null, action));
    }

    public void InvokeWithDelay(YieldInstruction delay, Action action)
    {
        StartCoroutine(InvokeWithDelayCoroutine(delay, action));
    }

    /// <summary>
    /// Plays the state if one is named, then waits the current state's length, read a frame later.
    /// </summary>
    private IEnumerator InvokeAfterAnimCoroutine(Animator animator, string animationState, Action action)
    {
        if (animator != null)
        {
            if (animationState != null) animator.Play(animationState);
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        }
        if (action != null) action();
    }

    private IEnumerator InvokeWithDelayCoroutine(YieldInstruction delay, Action action)
    {
        yield return new WaitForEndOfFrame();
        if (delay != null) yield return delay;
        if (action != null) action();
    }
}
