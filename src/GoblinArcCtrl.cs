/*
 * A monster that fires one straight shot per attack from the Bullets pool. Init sets speed and HP,
 * prepares Bullets, calls base.Init and hands StateMachine and CheckArcState to ComeAnim;
 * MakeMonstersSequence queues TargetHomming then Fire. While detected, CheckArcState keeps cutting
 * off the running pattern and rolling Fire or RunAway whenever the monster is neither running away
 * nor attacking. The patterns share procCurrPattern and info.nState, each clearing procCurrPattern
 * when done.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class GoblinArcCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 2;

        Bullets.Init(5, MyOriBullets[0], null);

        base.Init();
        ComeAnim(StateMachine, CheckArcState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (var u_obj in liUsedCoroutines)
            StopCoroutine(u_obj);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liPattern = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        liPattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        liPattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(liPattern);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckArcState()
    {
        while (true)
        {
            // Any pattern in the slot, such as a TargetHomming from the sequence, is stopped
            // whenever the monster is detected, not running away and not attacking.
            if (info.bDetected && !info.bRunAway && info.nState != (int)Monster2State.Attack)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // The roll is 0 or 1; Fire requires Move, and since Fire ends in Idle, another
                // Fire waits until TargetHomming or RunAway sets Move.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        if (info.nState == (int)Monster2State.Move)
                        {
                            procCurrPattern = StartCoroutine(Fire(1.5f));
                        }
                        break;
                    case 1:
                        if (!info.bRunAway)
                        {
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        }
                        break;
                }
            }
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        // Moves along info.vDir at fRunSpeed per second for _during seconds, then frees the slot.
        float timer = 0;
        info.nState = (int)Monster2State.Move;
        info.bRunAway = false;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);

            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }
    IEnumerator RunAway(float _during)
    {
        // bRunAway set here stops the check loop from interrupting this run until it is reset at
        // the end.
        if (info.bDetected)
        {
            float timer = 0;
            info.bRunAway = true;
            info.nState = (int)Monster2State.Move;
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // If attacking is not allowed, waits one frame and ends.
        if (!IsAttackableState())
            yield return null;
        else
        {
            info.nState = (int)Monster2State.Attack;
            GetComponent<Animator>().SetBool("att", true);

            SoundManager.Instance.Play("sfx_mon_attack_dia_01");

            GameObject go = Bullets.Alloc();

            if (go)
            {
                // 플레이어 바라보기
                go.GetComponent<BulletCtrl>().Pool = Bullets;
                go.GetComponent<BulletCtrl>().Owner = gameObject;
                go.transform.position = transform.position;
                go.transform.rotation = transform.rotation;
                // vDir is not normalized here, so the shot moves at 5.04 only when vDir has unit
                // length; the sprite copies the monster's rotation.
                go.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
            }

            // The Attack state and the att flag last only one frame.
            yield return null;
            info.nState = (int)Monster2State.Idle;
            GetComponent<Animator>().SetBool("att", false);
        }

        procCurrPattern = null;
    }
}
