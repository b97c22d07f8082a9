/*
 * Controls a 6 HP monster that chases, retreats and fires fan volleys. Init sets its stats, fills
 * a 16-shot pool and hands StateMachine and CheckArcState to ComeAnim, and MakeMonstersSequence
 * sets a fixed sequence of TargetHomming then Fire, 2.5 seconds each. On every frame the target is
 * detected, CheckArcState may replace the running pattern with Fire or RunAway at random. The
 * coroutines coordinate through info.nState (set to 1 while moving and 2 while firing),
 * info.bRunAway and procCurrPattern, which each pattern clears when it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class SkeletonArcCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 6;
        // 16 slots match Fire's two volleys of 8.
        Bullets.Init(16, MyOriBullets[0]);
        base.Init();

        ComeAnim(StateMachine, CheckArcState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        foreach (var item in liUsedCoroutines)
        {
            StopCoroutine(item);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liPattern = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();    //패턴 종류, 시간
        liPattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        liPattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(liPattern);
    }

    protected override void ApplyData()
    {

    }

    /// <summary>
    /// On each frame the target is detected and the monster is neither retreating nor firing, any
    /// running pattern is stopped and a coin flip picks either Fire, started only in state 1, or a
    /// 1.5 second RunAway. When Fire is picked outside state 1, nothing replaces the stopped
    /// pattern.
    /// </summary>
    IEnumerator CheckArcState()
    {
        while (true)
        {
            if (info.bDetected && !info.bRunAway && info.nState != 2)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                switch (Random.Range(0, 2))
                {
                    case 0:
                        if (info.nState == 1)
                        {
                            procCurrPattern = StartCoroutine(Fire(2.5f));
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

    /// <summary>
    /// Moves along info.vDir at fRunSpeed for _during seconds in state 1, the state CheckArcState
    /// needs before it can start Fire.
    /// </summary>
    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        info.nState = 1;
        info.bRunAway = false;
        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    /// <summary>
    /// Backs away against info.vDir for _during seconds, but only when detected. bRunAway stays set
    /// meanwhile, which keeps CheckArcState from interrupting, and it is cleared either way at the
    /// end.
    /// </summary>
    IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0;
            info.bRunAway = true;
            info.nState = 1;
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
        // When IsAttackableState refuses, the pattern waits a frame and gives up its slot without
        // firing.
        if (!IsAttackableState())
        {
            yield return null;
            procCurrPattern = null;
            yield break;
        }
        info.nState = 2;
        float slice = 15f;
        float sdeg = -60f;
        // Vector2.Angle stops at 180, so a downward vDir uses 360 minus the angle to get a full 0
        // to 360 heading.
        float ori = info.vDir.y < 0 ? (360f - Vector2.Angle(Vector2.right, info.vDir)) : Vector2.Angle(Vector2.right, info.vDir);

        for (int i = 0; i < 2; ++i)
        {
            GetComponent<Animator>().SetBool("att", true);
            SoundManager.Instance.Play("sfx_mon_attack_stick_01");
            for (int k = 0; k < 8; k++)
            {
                GameObject item = Bullets.Alloc();
                // Offsets run from -60 to +45 degrees in 15 degree steps around the heading; with
                // ori 0 the eight shots fly at -60, -45, -30, -15, 0, 15, 30 and 45.
                float newdeg = sdeg + slice * k;
                Quaternion rot = Quaternion.Euler(0f, 0f, ori + newdeg);
                if (item)
                {
                    item.GetComponent<BulletCtrl>().Pool = Bullets;
                    item.GetComponent<BulletCtrl>().Owner = gameObject;
                    item.transform.position = transform.Find("Weapon").position;
                    item.transform.rotation = rot;
                    item.GetComponent<LinearMovable>().velocity = rot * Vector2.right * 5.04f;
                }
            }
            // Each of the two volleys holds the att animation for 0.45 seconds, and after both the
            // monster returns to state 0.
            yield return new WaitForSeconds(0.45f);
            GetComponent<Animator>().SetBool("att", false);
        }
        info.nState = 0;
        procCurrPattern = null;
    }
}
