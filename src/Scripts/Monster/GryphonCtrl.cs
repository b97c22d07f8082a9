/*
 * Drives one monster through coroutine patterns that move it along info.vDir and fire bullets from
 * a pool. CheckMcgState runs every frame and starts Attack whenever no pattern is running, the
 * monster is detected and it is not running away. Each pattern writes info.nState and Animator
 * flags, and sets procCurrPattern back to null when it ends. That null is what lets the loop start
 * the next pattern. Fire reclaims the pool, launches every bullet forward, then turns them in five
 * waves of nine into rotating rings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class GryphonCtrl : MonsterBase
{
	public override void Init()
	{
		info.fDefaultModeSpeed = 0.65f;
		info.fHP = info.fMaxHP = 6f;
		// The pool holds 45 bullets, which is exactly the five waves of nine that Fire redirects.
		StartCoroutine(Bullets.InitAsync(45, 45, MyOriBullets[0], null, null));
		base.Init();
		ComeAnim(StateMachine, CheckMcgState);
	}

	public override void CancelAllState()
	{
		// Stops the current state, then every tracked coroutine; clearing the list keeps those
		// handles from being stopped a second time.
		CancelCurrentState();

		foreach (Coroutine coroutine in liUsedCoroutines)
		{
			StopCoroutine(coroutine);
		}

		liUsedCoroutines.Clear();
	}

	protected override void MakeMonstersSequence()
	{
		List<KeyValuePair<MonsterPattern, ObscuredFloat>> e = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
		e.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 1.5f));
		e.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f));

		info.liSeq.Add(e);
	}

	protected override void ApplyData()
	{
	}

	IEnumerator CheckMcgState()
	{
		while (true)
		{
			if (null == procCurrPattern && info.bDetected && !info.bRunAway)
			{
				if (null != procCurrPattern)
				{
					StopCoroutine(procCurrPattern);
					procCurrPattern = null;
				}
				else
				{
					procCurrPattern = StartCoroutine(Attack(1f));
				}
			}
			yield return null;
		}
	}

	IEnumerator TargetHomming(float _during)
	{
		float fTimer = 0f;

		info.nState = 1;

		GetComponent<Animator>().SetBool("att", false);
		GetComponent<Animator>().SetBool("att2", false);
		while (fTimer < _during)
		{
			// Moves fRunSpeed times the length of vDir per second; with speed 2 and a unit vDir,
			// 1.5 seconds covers about 3 units.
			transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
			fTimer += Time.deltaTime;

			yield return null;
		}

		procCurrPattern = null;
	}

	IEnumerator RunAway(float _during)
	{
		if (info.bDetected)
		{
			float fTimer = 0f;

			GetComponent<Animator>().SetBool("att", false);
			GetComponent<Animator>().SetBool("att2", false);
			
			// While bRunAway is true CheckMcgState starts no Attack; both flags are reset at the
			// end even when the monster was not detected.
			info.bRunAway = true;
			info.nState = 1;
			while (fTimer < _during)
			{
				transform.position += (Vector3)((-info.vDir) * (float)info.fRunSpeed * Time.deltaTime);
				fTimer += Time.deltaTime;

				yield return null;
			}
		}

		info.bRunAway = false;
		procCurrPattern = null;
	}

	IEnumerator Attack(float _during)
	{
		info.nState = 2;
		GetComponent<Animator>().SetBool("att", true);
		// Fixed one-second wind-up, during which nState 2 marks the monster as attacking.
		yield return new WaitForSeconds(1f);
		info.nState = 0;
		GetComponent<Animator>().SetBool("att", false);
		procCurrPattern = null;
	}

	IEnumerator Fire(float _during)
	{
		if (!IsAttackableState())
		{
			// Yields one frame and ends without firing when the monster cannot attack.
			yield return null;
			procCurrPattern = null;
			yield break;
		}
		info.nState = 2;
		GetComponent<Animator>().SetBool("att2", true);
		yield return new WaitForSeconds(0.45f);
		info.nState = 0;
		GetComponent<Animator>().SetBool("att2", false);

		// Reclaiming every bullet first lets the loop below take the whole pool.
		Bullets.AllFree();

		SoundManager.Instance.Play("sfx_mon_attack_one_01");

		Vector2 dir = info.vDir;
		

		// Each bullet starts at the monster moving along vDir at 5.04; a null Alloc is skipped.
		for (int i=0; i<Bullets.Count; ++i)
		{
			GameObject tmp = Bullets.Alloc();
			if (tmp)
			{
				tmp.GetComponent<BulletCtrl>().Pool = Bullets;
				tmp.GetComponent<BulletCtrl>().Owner = gameObject;
				tmp.transform.position = transform.position;
				tmp.transform.rotation = transform.rotation;
				tmp.GetComponent<LinearMovable>().velocity = dir * 5.04f;
			}
		}
		yield return new WaitForSeconds(0.01f);

		// 방사형 탄환 발사
		Vector3 center = Bullets.Get(0).transform.position;
		float slice = 40f;
		float sdeg = 0f;
		int index = 0;
		// Wave j redirects bullets 9j to 9j+8, which have already flown along vDir for about 0.01
		// + 0.25j seconds, so each ring bursts from a point further ahead. Steps of 40 degrees
		// cover the full circle, and wave 1 uses 10.5, 50.5 and so on up to 330.5.
		for (int j=0; j<5; ++j)
		{
			for (int i=0; i<9; ++i)
			{
				float deg = sdeg + slice * i;
				Vector2 pos = Quaternion.Euler(0, 0, deg) * Vector2.right;
				GameObject tmp = Bullets.Get(index);
				// If Get returns null, index does not advance, so the next angle is applied to the
				// same slot.
				if (tmp)
				{
					tmp.GetComponent<LinearMovable>().velocity = pos * 5.04f;
					index++;
				}
			}
			sdeg += 10.5f;
			yield return new WaitForSeconds(0.25f);
		}

		// procCurrPattern stays set through this 2.5-second pause, so no new pattern starts until
		// it ends.
		yield return new WaitForSeconds(2.5f);

		procCurrPattern = null;
	}
}
