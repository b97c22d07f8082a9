/*
 * Drives a monster that alternates homing movement with a spread shot fired in three fans. Init
 * sets speed and HP, fills a nine-bullet pool from the first prefab before base.Init, and passes
 * CheckWrrState to ComeAnim beside the state machine. CheckWrrState recomputes bDetected from 2D
 * distance each frame and writes nState and att2 from it, so its writes interleave with those of
 * the running pattern.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Minotaurs2Ctrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 1.25f;
        info.fHP = info.fMaxHP = 6f;


        Bullets.Init(9, MyOriBullets[0], null);
        base.Init();

        ComeAnim(new Func<IEnumerator>[] { StateMachine, CheckWrrState });
    }

    public override void CancelAllState()
    {
        // Stops the current pattern and every recorded coroutine, then empties the list so the
        // handles are not stopped twice.
        CancelCurrentState();

        foreach (Coroutine c in liUsedCoroutines)
        {
            StopCoroutine(c);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> list = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        list.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
        list.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f));

        info.liSeq.Add(list);
    }

    protected override void ApplyData()
    {

    }

    IEnumerator CheckWrrState()
    {
        while (true)
        {
            if (Target != null)
            {
                // While Target is null, bDetected keeps its last value.
                info.bDetected = Vector2.Distance(Target.transform.position, transform.position) <= info.fDetectRange;
            }

            // This runs every frame, so nState set by TargetHomming or Fire can be replaced with 2
            // or 0 on the next frame.
            if (info.bDetected)
            {
                info.nState = 2;
            }
            else
            {
                info.nState = 0;
            }

            // att2 follows detection only while no pattern is running.
            if(procCurrPattern == null)
                GetComponent<Animator>().SetBool("att2", info.bDetected);

            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0;

        info.nState = 1;

        while (timer < _during)
        {
            transform.position = transform.position + (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);

            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = 2;

            GetComponent<Animator>().SetBool("att", true);

            // Nine slots equal exactly three fans of three; when IsAllUsed reports none free,
            // AllFree is called before this volley allocates.
            if (Bullets.IsAllUsed())
            {
                Bullets.AllFree();
            }

            SoundManager.Instance.Play("sfx_mon_attack_dia_01");

            // Angles are deg = -30 + 30 * i, giving -30, 0 and 30 degrees from vDir.
            float slice = 30f;
            float sdeg = -slice;

            for (int k = 0; k < 3; k++)
            {
                for (int i = 0; i < 3; i++)
                {
                    GameObject bullet = Bullets.Alloc();
                    float deg = sdeg + slice * i;

                    if (bullet)
                    {
                        bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                        bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                        bullet.transform.position = transform.position;
                        bullet.transform.rotation = this.transform.rotation;
                        // vDir is rotated about z by deg and scaled to 5.04 units per second;
                        // bullets start at the monster's own position.
                        bullet.GetComponent<LinearMovable>().velocity = (Vector2)(Quaternion.Euler(0, 0, deg) * (Vector3)info.vDir) * 5.04f;
                    }
                }

                // Half a second between fans; with the final 0.45 seconds, the attack state lasts
                // about 1.95 seconds.
                yield return new WaitForSeconds(0.5f);
            }

            yield return new WaitForSeconds(0.45f);

            info.nState = 0;

            GetComponent<Animator>().SetBool("att", false);
        }

        procCurrPattern = null;
    }
}
