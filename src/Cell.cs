/*
 * Holds one board cell's integer code and shows it: SetNumber turns the code into a sprite,
 * animation, effect or special action, and ClearCell resets the visuals. Clicks go to Helpers
 * while a helper is active, otherwise to the parent Field. MoveTo flies a pooled copy to a target
 * cell and hands the code over on arrival. With dragon mode off, a 6 set by upgrade launches a
 * rocket that either empties the cell or marks it with code -2, using the Field, Disaster and
 * FieldData singletons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class Cell : MonoBehaviour
{
	public SpriteIdleAnimation SpriteIdleAnimation;

	public Text text;
	public Image region;
	public Image regionMorf;
	public Image shadow;
	public Image image;
	public Image cellLightImage;
	public Outline imageOutline;
	public int number;
	public int rocketFail;
	public int weight;

	public Animator anim;

	public Canvas ImageCanvas;

	public ParticleSystem PS_Boom;
	public ParticleSystem PS_BigBoom;
	public ParticleSystem PS_MeteoritBoom;

	private void OnMouseUpAsButton()
	{
		// While a helper is active, clicks reach Helpers only during an active game and never
		// reach Field.
		if (Field.Instance.activeHelper)
		{
			if (Field.Instance.activeGame)
			{
				Helpers.Instance.ClickOnHelperCell(this);
			}
			return;
		}
		GetComponentInParent<Field>().CellPressed(this);
	}


	/// <summary>
	/// up marks a code that came from an upgrade; such codes go through ShowBoom so the effect
	/// plays before the new look appears.
	/// </summary>
	public void SetNumber(int num, bool up = false)
	{
		number = num;
		// dragonNumber is 6 normally and 7 in dragon mode, so with dragon mode off code 6 skips
		// the unit branch and is handled further down.
		int dragonNumber = 6;
		if (Field.Instance.dragon)
			dragonNumber = 7;
		if (number > 0)
		{
			if ((number < dragonNumber) || (number == 7))//any units or dragon but not boyScout
			{
				SpriteIdleAnimation.SetAnimType(number);

				if (up)
				{
					StartCoroutine(ShowBoom());
				}
				else
				{
					if (SpriteIdleAnimation.AnimType != AnimType.Undefined)
					{
						// Frame animation is used when this code's sprite list is non-empty;
						// otherwise the static cellSprite entry is shown.
						if (SpriteIdleAnimation.AllSAnimSprite[(AnimType)number].Count > 0)
						{
							image.enabled = false;
							SpriteIdleAnimation.SetAnimSprites(number);
							shadow.enabled = true;
						}
						else
						{
							image.sprite = Field.Instance.cellSprite[number];
							image.enabled = true;
							shadow.enabled = number > 0;
						}
					}
					else
					{
						image.sprite = Field.Instance.cellSprite[number];
						image.enabled = true;
						shadow.enabled = number > 0;
					}
					
				}

			}
			else if (number > 10)
			{
				// 14 is stored and shown as 4 by re-entering SetNumber; other codes above 10 index
				// cellSecondSprite from zero, so 12 uses index 1.
				if (number == 14)
				{
					SetNumber(4, up);
				}
				else
				{
					image.sprite = Field.Instance.cellSecondSprite[number - 11];
					if (up) Field.Instance.MagicScoreMove(this);
				}
			}
			else if (number == 8)//ufo
			{
				StartCoroutine(ShowBoom());

				Disaster.Instance.InvokeWithDelay(Field.wait_1, () => Disaster.Instance.CastUfo(this));
				
			}
			else if ((number == dragonNumber) && up)
			{
				if (number == 7)
				{
					Debug.LogWarning("Dragon unfly");
					Field.Instance.ActivateDragonSlayer(this);
				}
				if (number == 6)
				{
					// Reached only with dragon mode off and an upgrade; ShowBoom's rocket flag
					// launches the rocket after the boom delay.
					StartCoroutine(ShowBoom(true));
				}
			}
			else
			{
				// Codes 9 and 10, and with dragon mode off a 6 not set by upgrade, only get their
				// animation sprites.
				SpriteIdleAnimation.SetAnimSprites(number);
			}
		}
		else
		{
			ClearCell(true);

			if (number < 0)
			{
				switch (number.ToString())
				{
					case "-1":
						// -1 takes the cell out of play: with no collider it gets no clicks, and
						// the object is deactivated.
						GetComponent<Collider2D>().enabled = false;
						region.overrideSprite = Field.Instance.cellSprite[0];
						gameObject.SetActive(false);
						break;
                    case "-2":
                        // The black-hole setup waits wait_2_3 once the field is initialised and no
                        // disaster is running, otherwise wait_0.
                        Disaster.Instance.InvokeWithDelay((Field.fieldInit && !Field.Instance.activeDisaster ? Field.wait_2_3 : Field.wait_0), () => Disaster.Instance.SetRocketFailCell(true));
						break;
				}
			}
			else
			{
				// Code 0 restores an empty, visible, clickable cell and hides any leftover cloud
				// effect.
				SpriteIdleAnimation.regionCloudPS.gameObject.SetActive(false);
				shadow.enabled = false;
				regionMorf.enabled = false;
				region.color = Color.white;
				region.enabled = true;
				GetComponent<Collider2D>().enabled = true;
				gameObject.SetActive(true);
			}
		}
	}

	public void AlienHiHi()
	{
		SFX.AlienHiHi();
		anim.Play("AlienHiHi");
	}

	public void OverrideSprite(Image img, Sprite spr)
	{
		img.overrideSprite = spr;
	}

	public void OverrideRocketFailSprite()
	{
		region.overrideSprite = SpriteIdleAnimation.BlackHoleSprite;
	}

	private IEnumerator UpNumber(int num)
	{
		yield return Field.wait_03;

		var cellBoom = new List<Sprite>();

		for (int i = 0; i < cellBoom.Count; i++)
		{
			image.sprite = cellBoom[i];
			yield return Field.wait_01;
		}

		image.sprite = Field.Instance.cellSprite[number];
	}

	private IEnumerator ShowBoom(bool rocket = false)
	{
		SFX.Boom();
		SFX.UnitMetamorf();
		PS_Boom.Play();
		yield return Field.wait_03;
		// The rocket launches only if the code is still 6 after the wait; otherwise the new look
		// is applied as in SetNumber, and code 8 shows the nude alien instead.
		if (rocket && (number == 6))
		{
			ClearCell(true);
			Rocket();
		}
		else
		{
			if (number != 8)
			{
				if (SpriteIdleAnimation.AnimType != AnimType.Undefined)
				{
					if (SpriteIdleAnimation.AllSAnimSprite[(AnimType)number].Count > 0)
					{
						image.enabled = false;
						SpriteIdleAnimation.SetAnimSprites(number);
						shadow.enabled = true;
					}
					else
					{
						image.sprite = Field.Instance.cellSprite[number];
						image.enabled = true;
						shadow.enabled = number > 0;
					}
				}
				else
				{
					image.sprite = Field.Instance.cellSprite[number];
					image.enabled = true;
					shadow.enabled = number > 0;
				}
				
			}
			else // boyScaut
			{
				SpriteIdleAnimation.SetNudeAlien();
			}
		}
		if (number != 8)
		{
			Field.Instance.MagicScoreMove(this);
		}
	}

	public void ClearCell(bool setNumber = false, bool isUnitMoving = false)
	{
		// isUnitMoving silences the deselect sound when a move empties the cell.
		UnsetStartMove(isUnitMoving);
		SpriteIdleAnimation.SetAnimType(0);
		if (!setNumber)
		{
			number = 0;
		}
		image.sprite = Field.Instance.cellSprite[0];
		shadow.enabled = false;
		SpriteIdleAnimation.ClearAnimSprites();
		SpriteIdleAnimation.BlackHole.SetActive(false);
	}

	public void SetStartMove()
	{
		SoundChooseUnit(number);
		imageOutline.enabled = true;
		if (anim != null)
		{
			anim.SetBool("Pulse", true);
		}
	}

	public void UnsetStartMove(bool isUnitMoving = false)
	{
		if (!isUnitMoving)
		{
			SoundChooseUnit(number);
		}
		imageOutline.enabled = false;
		if ((anim != null) && anim.isActiveAndEnabled && anim.isInitialized)
		{
			anim.SetBool("Pulse", false);
		}
	}

	public void MoveTo(Cell target, bool trail = true)
	{
		StartCoroutine(Move(target, trail));
	}

	public void CellClick()
	{
		StartCoroutine(CellClickCoroutine());
	}

	private IEnumerator CellClickCoroutine()
	{
		// Keeps the outline on for about 0.1 s of frame time, re-enabling it every frame.
		float frameCounter = 0.1f;
		while (frameCounter > 0)
		{
			frameCounter -= Time.deltaTime;
			imageOutline.enabled = true;
			yield return new WaitForEndOfFrame();
		}
		imageOutline.enabled = false;
		yield return null;
	}

	private IEnumerator Move(Cell target, bool trail = true)
    {
        // The copy comes from the current world's pool and carries this cell's code; clearing the
        // cell right after means the code exists only on the copy during flight.
        GameObject mCell = Field.Instance.GetCellSpriteFromPool(FieldData.Instance.gameJSON.world, Vector3.zero, Field.Instance.PoolParentTransform,
			Field.Instance.PoolOfCellSprites, Field.Instance.cellSpritePrefabs, null);

        mCell.transform.position = transform.position;
        mCell.transform.rotation = Quaternion.identity;

        mCell.GetComponent<CellSprite>().SetNumber(number);
        PoolObject po = mCell.GetComponent<PoolObject>();
		if (po != null)
		{
			po.Image.enabled = true;
			po.Trail.enabled = trail;
		}
		mCell.SetActive(true);


        ClearCell(false, true);
		yield return null;

        TrailRenderer[] trs = mCell.GetComponentsInChildren<TrailRenderer>();
		// Pooled objects toggle their own trail; for others every child TrailRenderer is set here.
		if ((po == null) && (trs != null))
		{
			foreach (TrailRenderer tr in trs)
			{
				tr.enabled = trail;
			}
		}
		yield return null;


        Vector3 nextPos = target.transform.position;

        // The target position is re-read each step, so a moving target is followed; the loop stops
        // within about 0.032 units, the square root of 0.001.
        while (Vector3.SqrMagnitude(nextPos - mCell.transform.position) > 0.001f)
			{
				nextPos = target.transform.position;
				mCell.transform.position = Vector3.MoveTowards(mCell.transform.position, nextPos, Field.Instance.moveSpeed * Time.deltaTime);
				yield return null;
			}

        // The code is passed without the upgrade flag; the copy is then released or deactivated
        // and parked at TempCellPoolPosition a frame later.
        target.SetNumber(mCell.GetComponent<CellSprite>().number);
			if (po != null)
			{
				po.Image.enabled = false;
				po.Trail.enabled = false;
				po.WaitForReady();
			}
			else
			{
				if (trs != null)
				{
					foreach (TrailRenderer tr in trs)
					{
						tr.enabled = false;
					}
				}
				mCell.SetActive(false);
			}
			yield return null;
			mCell.transform.position = Field.Instance.TempCellPoolPosition;
      	}

	private void Rocket()
	{
		Field.Instance.activeGame = false;
		// The integer Range excludes 3, so randomManCountForUfo becomes 0, 1 or 2.
		Disaster.Instance.randomManCountForUfo = UnityEngine.Random.Range(0, 3);

		Disaster.Instance.RocketTransform.position = transform.position;
		Disaster.Instance.RocketTransform.gameObject.SetActive(true);

		// The roll is 0 to 99, so with rocketFailChance 20 rolls 0 to 79 succeed, an 80% success
		// rate.
		bool isRocketSuccessful = UnityEngine.Random.Range(0, 100) < (100 - Disaster.Instance.rocketFailChance);

		if (isRocketSuccessful)
		{
			SFX.RocketStartUhoo();
			SFX.RocketStartNormal();
			if (Disaster.Instance.RocketAnimator != null)
			{
				Disaster.Instance.RocketAnimator.Play("Rocket");
			}
			SetNumber(0);
			FieldData.Instance.Save();
		}
		else
		{
			SFX.RocketFailStart1();
			if (Disaster.Instance.RocketAnimator != null)
			{
				Disaster.Instance.RocketAnimator.Play("RocketFail");
			}
			SetRocketFailCell(Field.wait_2_3);
		}

		// After the rocket animation the rocket is hidden and counted, and the field is refilled
		// when CheckZeroFullCell is true.
		Disaster.Instance.InvokeAfterAnim(Disaster.Instance.RocketAnimator, () =>
		{
			Disaster.Instance.RocketTransform.gameObject.SetActive(false);
			RocketData.Instance.AddRocket();

			if (Field.Instance.CheckZeroFullCell())
			{
				Field.Instance.AddNumbersToField();
			}
		});
	}

	public void SetRocketFailCell(YieldInstruction delay)
	{
		// With a rocketFailRenewCellCD of 3, rocketFail starts at 2. SetNumber(-2) also schedules
		// Disaster.SetRocketFailCell, and the black-hole particles start only after delay.
		rocketFail = Disaster.Instance.rocketFailRenewCellCD - 1;

		SetNumber(-2);

		Disaster.Instance.InvokeWithDelay(delay, () => {
			ParticleSystem[] ps = SpriteIdleAnimation.BlackHole.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem p in ps)
			{
				p.Play();
			}
		});
		Field.Instance.RocketFailCell.Add(this);
		FieldData.Instance.Save();
	}

	public void DragonSlayer()
	{
		Field.Instance.ActivateDragonSlayer(this);
	}

	public void OverrideSorting(int orderLayer)
	{
		if (ImageCanvas != null)
		{
			ImageCanvas.overrideSorting = true;
			ImageCanvas.sortingOrder = orderLayer;
		}
	}

	public void SoundChooseUnit(int num, bool move = false)
	{
		// Only codes 1 to 5 and 7 make a sound, and move matters only for 5.
		switch (num)
		{
            case 1:
                SFX.SunTouch();
                break;
            case 2:
                SFX.FlowerTouch();
                break;
            case 3:
                SFX.CaterpillarTouch();
                break;
            case 4:
                SFX.BirdTouch();
                break;
            case 5:
				if (move)
				{
					SFX.BoyGo();
				}
				else
				{
					SFX.BoyTouch();
				}
                break;
            case 7:
				SFX.AlienTouch();
                break;
		}
	}
}
