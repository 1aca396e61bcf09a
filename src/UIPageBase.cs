/*
 * Base for menu pages run by GamePlayControl. Unity's Awake, Start and Update pass on to virtual
 * hooks that subclasses override. EnablePage and DisablePage switch the object on and off and fire
 * Open and Close animator triggers. With an animator, hiding waits one second after Close before
 * deactivating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPageBase : MonoBehaviour
{
	protected GamePlayControl controller;
    public static string Id;
	/// <summary>
	/// Pending deactivation started by OnPageHide, kept so EnablePage can stop it.
	/// </summary>
	private Coroutine delayHide;

	public void SetController(GamePlayControl aCtr)
	{
		this.controller = aCtr;
	}

	private void Awake()
	{
		this.OnAwake();
	}

	protected virtual void OnAwake()
	{
	}

	private void Start()
	{
		this.OnStart();
	}

	protected virtual void OnStart()
	{
	}
    
	private void Update()
	{
		this.OnUpdate();
	}

	protected virtual void OnUpdate()
	{
	}

	public virtual void OnPageShow()
	{
		Animator animator = base.GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetTrigger("Open");
		}
	}

    public virtual void OnPageShowTransitionDone()
    {

    }

    public virtual void OnPageHide()
	{
		Animator animator = base.GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetTrigger("Close");
			this.delayHide = StartCoroutine(DelayHide(1f));
		}
		else
		{
			// Without an animator the page is switched off at once.
			base.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A page reopened within that second stops this coroutine, so it stays.
	/// </summary>
	IEnumerator DelayHide(float delay)
	{
		yield return new WaitForSeconds(delay);
		base.gameObject.SetActive(false);
	}

	public virtual void OnTransitToPage()
	{
	}

	public void DisablePage()
	{
		this.OnPageHide();
	}

	/// <summary>
	/// Any pending hide is stopped before activation, or it would switch the freshly shown page
	/// off.
	/// </summary>
	public void EnablePage()
	{
		if (this.delayHide != null)
		{
			StopCoroutine(this.delayHide);
		}
		base.gameObject.SetActive(true);
		this.OnPageShow();
	}
    
}
