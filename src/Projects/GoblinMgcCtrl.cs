/*
 * Drives a ranged monster that moves along info.vDir and, while it detects its target, keeps
 * picking at random between a single shot and a retreat. Init sets up the Bullets pool, then hands
 * StateMachine and CheckMcgState to ComeAnim. Each pattern keeps its coroutine in procCurrPattern
 * and clears it on exit, and info.nState 2 marks the firing frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class GoblinMgcCtrl : MonsterBase
{
    public override void Init()
    {
        this.info.fDefaultModeSpeed = 0.6f;
        this.info.fHP = this.info.fMaxHP = 2f;

        // Bullets is set up before base.Init, with 5 and the first entry of MyOriBullets.
        Bullets.Init(5, MyOriBullets[0]);
        base.Init();

        ComeAnim(StateMachine, CheckMcgState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        foreach (Coroutine proc in liUsedCoroutines)
            StopCoroutine(proc);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> firstList = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        firstList.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        firstList.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(firstList);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckMcgState()
    {
        while (true)
        {
            // Runs every frame. RunAway sets bRunAway and Fire sets state 2 before their first
            // yield, so this check skips while they last.
            if (info.bDetected && !info.bRunAway && info.nState != 2)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // An int Random.Range excludes its upper bound, so this picks 0 or 1. Case 0 fires
                // only in state 1; otherwise the pattern stopped above is not replaced this frame.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        if (info.nState == 1)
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

    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        info.nState = 1;
        // Clearing bRunAway lets CheckMcgState act again if a retreat was stopped before it could
        // reset the flag.
        info.bRunAway = false;
        while (timer < _during)
        {
            transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;

            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    private IEnumerator RunAway(float _during)
    {
        // Retreats opposite info.vDir only while detected; bRunAway and procCurrPattern are reset
        // on every exit.
        if (info.bDetected)
        {
            float timer = 0f;
            info.bRunAway = true;
            info.nState = 1;
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir) * info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    private IEnumerator Fire(float _during)
    {
        // When IsAttackableState is false, waits one frame and clears procCurrPattern without
        // firing.
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = 2;
            GetComponent<Animator>().SetBool("att", true);

            SoundManager.Instance.Play("sfx_mon_attack_one_01");
            GameObject go = Bullets.Alloc();
            if (go)
            {
                go.GetComponent<BulletCtrl>().Pool = Bullets;
                go.GetComponent<BulletCtrl>().Owner = gameObject;
                go.transform.position = transform.position;
                go.transform.rotation = transform.rotation;
                // The velocity is info.vDir scaled by 5.04 without normalizing, so the shot's
                // speed follows the length of vDir.
                go.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
            }

            // State 2 and the att flag last one frame before resetting to 0.
            yield return null;

            info.nState = 0;
            GetComponent<Animator>().SetBool("att", false);
        }

        procCurrPattern = null;
    }
}
