/*
 * Steers a monster that throws a pair of wing projectiles or retreats. CheckArcState runs every
 * frame while the monster is detected, not retreating and not attacking. In that case it stops any
 * running pattern and picks at random between Fire, which needs the last state to be 1, and
 * RunAway. Fire launches one HarpyBulletCtrl from each of the child transforms wing1 and wing2
 * toward Target. Init makes a four-bullet pool, room for two Fire calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class HarpyCtrl : MonsterBase
{	
	public override void Init()
	{
		info.fDefaultModeSpeed = 0.85f;
		info.fHP = info.fMaxHP = 6f;

		Bullets.Init(4, MyOriBullets[0], null);

		base.Init();
		ComeAnim(StateMachine, CheckArcState);
	}

	public override void CancelAllState()
	{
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
		e.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
		e.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f));
		
		info.liSeq.Add(e);
	}

	protected override void ApplyData()
	{
	}

	IEnumerator CheckArcState()
	{
		while (true)
		{
			if (info.bDetected && !info.bRunAway && 2 != info.nState)
			{
				if (null != procCurrPattern)
				{
					StopCoroutine(procCurrPattern);
					procCurrPattern = null;
				}

				switch (Random.Range(0,2))
				{
				case 0:
					// Random.Range(0,2) yields 0 or 1; a 0 picked while not moving leaves no
					// pattern running this frame.
					if (1 == info.nState) procCurrPattern = StartCoroutine(Fire(2.5f));
					break;
				case 1:
					if (!info.bRunAway) procCurrPattern = StartCoroutine(RunAway(1.5f));
					break;
				}
			}

			yield return null;
		}
	}

	IEnumerator TargetHomming(float _during)
	{
		float fTimer = 0f;

		info.nState = 1;
		info.bRunAway = false;

		while (fTimer < _during)
		{
			transform.position += ((Vector3)info.vDir) * (float)info.fRunSpeed * Time.deltaTime;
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

			info.bRunAway = true;
			info.nState = 1;
			while (fTimer < _during)
			{
				// Backs away along -vDir at fRunSpeed; bRunAway keeps the state loop from
				// interrupting it.
				transform.position += ((Vector3)(-info.vDir)) * (float)info.fRunSpeed * Time.deltaTime;
				fTimer += Time.deltaTime;

				yield return null;
			}
		}

		info.bRunAway = false;
		procCurrPattern = null;
	}

	IEnumerator Fire(float _during)
	{
		if (!IsAttackableState())
		{
			yield return null;
			procCurrPattern = null;
			yield break;
		}
		info.nState = 2;

		GetComponent<Animator>().SetBool("att", true);
		
		yield return new WaitForSeconds(0.45f);
		// When all four are out, the whole pool is reclaimed so this throw still gets two, which
		// also recalls wings still in flight.
		if (Bullets.IsAllUsed())
		{
			Bullets.AllFree();
		}

		SoundManager.Instance.Play("sfx_mon_attack_dia_01");

		GameObject wings = Bullets.Alloc();
		if (wings)
		{
			// transform.Find looks up a child by this name, so the monster's hierarchy must
			// contain wing1 and wing2.
			wings.transform.position = transform.Find("wing1").position;
			wings.transform.rotation = transform.rotation;
			wings.GetComponent<HarpyBulletCtrl>().Owner = gameObject;
			wings.GetComponent<HarpyBulletCtrl>().Pool = Bullets;
			// The two wings get Target and values of opposite sign, 30 and -30.
			wings.GetComponent<HarpyBulletCtrl>().Init(Target, 30f);
		}
		wings = Bullets.Alloc();
		if (wings)
		{
			wings.transform.position = transform.Find("wing2").position;
			wings.transform.rotation = transform.rotation;
			wings.GetComponent<HarpyBulletCtrl>().Owner = gameObject;
			wings.GetComponent<HarpyBulletCtrl>().Pool = Bullets;
			wings.GetComponent<HarpyBulletCtrl>().Init(Target, -30f);
		}
		// Only one frame passes before nState returns to 0, so the state loop can pick a new
		// pattern on the next frame.
		yield return null;

		info.nState = 0;
		GetComponent<Animator>().SetBool("att", false);

		procCurrPattern = null;
	}
}
