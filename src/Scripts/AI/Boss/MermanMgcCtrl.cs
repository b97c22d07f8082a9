/*
 * A small ranged enemy that sets its stats and a pool of 9 bullets in Init, then runs
 * CheckMgcState every frame. Its built-in sequence alternates TargetHomming and Fire, each with a
 * 2.5 delay. While the enemy is detected, not fleeing and not attacking, the state loop stops the
 * current pattern and, on a coin flip, either fires a three-way shot or retreats along -vDir for
 * 1.5 s.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStorage.UnityStorageInfo;

public class MermanMgcCtrl : MonsterBase
{
	public override void Init()
	{
		info.fDefaultModeSpeed = 0.6f;
		info.fHP = info.fMaxHP = 2f;

		// 9 bullets is enough for three Fire volleys of 3.
		Bullets.Init(9, MyOriBullets[0]);

		base.Init();
		ComeAnim(StateMachine, CheckMgcState);
	}

    public override void CancelAllState()
    {
        CancelCurrentState();

        foreach(Coroutine c in liUsedCoroutines)
        {
            StopCoroutine(c);
        }

        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
	{
		List<KeyValuePair<MonsterPattern, ObscuredFloat>> patterns = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
		patterns.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
		patterns.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f));
		info.liSeq.Add(patterns);
	}

	protected override void ApplyData()
	{
	}

	IEnumerator CheckMgcState()
	{
		while(true)
		{
			// The check runs every frame. Fire sets the Attack state and RunAway sets bRunAway,
			// and each of these blocks the check until that pattern resets it.
			if(info.bDetected == true && info.bRunAway == false && info.nState != (int)MonsterState.Attack)
			{
				if(procCurrPattern != null)
				{
					StopCoroutine(procCurrPattern);
					procCurrPattern = null;
				}
				if(UnityEngine.Random.Range(0, 2) == 0)
				{
					// Fire starts only while the state is Acting, which TargetHomming and RunAway
					// set.
					if (info.nState == (int)MonsterState.Acting)
					{
						procCurrPattern = StartCoroutine(Fire(2.5f));
					}
				}
				else
				{
					if(info.bRunAway == false)
					{
						procCurrPattern = StartCoroutine(RunAway(1.5f));
					}
				}
			}

			yield return null;
		}
	}

	IEnumerator TargetHomming(float _during)
	{
		float timer = 0f;
		info.nState = (int)MonsterState.Acting;
		info.bRunAway = false;
		while (timer < _during)
		{
			transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
			timer += Time.deltaTime;
			yield return null;
		}
		procCurrPattern = null;
	}

	IEnumerator RunAway(float _during)
	{
		if(info.bDetected == true)
		{
			float timer = 0f;
			info.bRunAway = true;
			info.nState = (int)MonsterState.Acting;
			while (timer < _during)
			{
				transform.position += -(Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
				timer += Time.deltaTime;
				yield return null;
			}
		}
		info.bRunAway = false;
		procCurrPattern = null;
	}

	IEnumerator Fire(float _during)
	{
		// When the enemy cannot attack, it waits one frame and clears procCurrPattern without
		// firing.
		if(IsAttackableState() == false)
		{
			yield return null;
		} 
		else
		{
			info.nState = (int)MonsterState.Attack;
			GetComponent<Animator>().SetBool("att", true);
			SoundManager.Instance.Play("sfx_mon_attack_one_01");
			// Three bullets at -15, 0 and +15 degrees from vDir, moving at 5.04. The attack state
			// is released one frame later.
			float[] pattern = { -15f, 0f, 15f };
			for(int i=0; i<3; i++)
			{
				GameObject p = Bullets.Alloc();
				if(p)
				{
					p.GetComponent<BulletCtrl>().Pool = Bullets;
					p.GetComponent<BulletCtrl>().Owner = gameObject;
					p.transform.position = transform.position;
					p.transform.rotation = transform.rotation;
					p.transform.Rotate(0f, 0f, pattern[i]);
					p.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0f, 0f, pattern[i]) * info.vDir).normalized * 5.04f;
				}
			}
			yield return null;
			info.nState = (int)MonsterState.Idle;
			GetComponent<Animator>().SetBool("att", false);
		}
		procCurrPattern = null;
	}
}
