/*
 * Drives a small monster with a single pattern sequence: walk along its facing direction for 2.5
 * seconds, then fire fanned bullet volleys. Init sets its speed and 2 HP, fills a 24-bullet pool
 * and hands CheckCrapState to ComeAnim. CheckCrapState refreshes detection every frame. Each
 * pattern coroutine sets procCurrPattern to null when it finishes, and that lets the loop drive
 * the idle animator flag again.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class CrapmanCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 2;
        StartCoroutine(Bullets.InitAsync(24, 24, MyOriBullets[0]));
        base.Init();

        ComeAnim(StateMachine, CheckCrapState);
    }

    public override void CancelAllState()
    {
        // Stops the running pattern first, then every coroutine in liUsedCoroutines; clearing the
        // list stops later calls from reusing stale handles.
        CancelCurrentState();
        foreach (Coroutine proc in liUsedCoroutines)
            StopCoroutine(proc);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>> liPattern = new List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>>();

        liPattern.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterBase.MonsterPattern(TargetHomming), 2.5f));
        liPattern.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterBase.MonsterPattern(Fire), 2.5f));
        info.liSeq.Add(liPattern);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckCrapState()
    {
        while (true)
        {
            // Detection is refreshed only while a target exists; with no target the last bDetected
            // value keeps deciding the state.
            if (Target != null)
                info.bDetected = Vector2.Distance(Target.transform.position, transform.position) <= info.fDetectRange;
            if (info.bDetected)
            {
                info.nState = (ObscuredInt)2;
            }
            else
            {
                info.nState = (ObscuredInt)1;
            }
            // att2 is written only between patterns, so it never overrides a pattern's own
            // animator flags.
            if (procCurrPattern == null)
            {
                GetComponent<Animator>().SetBool("att2", info.bDetected);
            }

            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;

        info.nState = (ObscuredInt)1;

        while (timer < _during)
        {
            // Each frame moves by vDir × fRunSpeed × frame time until _during seconds have
            // accumulated.
            transform.position = transform.position + (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // When attacking is not allowed the pattern still waits one frame and clears
        // procCurrPattern, so the sequence can move on.
        if (!this.IsAttackableState())
        {
            yield return null;
            procCurrPattern = null;
            yield break;
        }

        info.nState = (ObscuredInt)2;
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(1.0f);
        float slice = 15f;
        // The first shot is at -60 degrees and each next shot adds 15, so the eight shots point at
        // -60, -45 … +45 degrees relative to vDir.
        float sdeg = slice * -4;

        SoundManager.Instance.Play("sfx_mon_attack_one_02");
        // Three passes of eight shots at one shot per frame take 24 frames and can use the whole
        // 24-bullet pool.
        for (int n = 0; n < 3; n++)
        {
            for (int i = 0; i < 8; i++)
            {
                GameObject arrow = Bullets.Alloc();
                float deg = sdeg + slice * i;

                // When the pool is exhausted that shot is skipped, but the frame still passes.
                if (arrow)
                {
                    arrow.GetComponent<BulletCtrl>().Pool = Bullets;
                    arrow.GetComponent<BulletCtrl>().Owner = gameObject;
                    arrow.transform.position = transform.Find("Weapon").position;
                    arrow.transform.rotation = transform.rotation;
                    arrow.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, deg) * info.vDir) * 5.04f;
                }
                yield return null;
            }
        }
        info.nState = (ObscuredInt)0;
        GetComponent<Animator>().SetBool("att", false);

        procCurrPattern = null;
    }
}
