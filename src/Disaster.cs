using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Disasters, the rocket and the alarms of the GamePlay scene; also runs delayed actions for other
/// classes. Countdowns are kept and saved; the disasters themselves do not strike yet.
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

    private void Awake()
    {
        Instance = this;
    }

    public void CreateCountdown()
    {
    }

    public void NextChence()
    {
    }

    public void CastUfo(Cell cell)
    {
        cell.ClearCell();
    }

    public void SetRocketFailCell(bool b)
    {
        foreach (Cell c in Field.Instance.RocketFailCell)
        {
            c.OverrideRocketFailSprite();
            c.SpriteIdleAnimation.BlackHole.SetActive(b);
        }
    }

    public void RenewRocketFailCell(Cell cell, Action onDone)
    {
        Field.Instance.RocketFailCell.Remove(cell);
        cell.rocketFail = 0;
        cell.region.overrideSprite = null;
        cell.SetNumber(0);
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
        if (sprite != null && AlarmImage != null) AlarmImage.sprite = sprite;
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
