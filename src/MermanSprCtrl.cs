/*
 * Drives a monster that, once its detection flag is set and it is not already fleeing, picks at
 * random between backing away and a short melee swing, stopping whatever pattern coroutine was
 * running. Init sets speed and HP, fills the bullet pool from the first bullet prefab and hands
 * the state machine plus the reaction loop to ComeAnim. MakeMonstersSequence registers one
 * sequence of homing movement and a single aimed shot, each paired with 2.5. Each pattern
 * coroutine clears procCurrPattern when it ends, which is how the reaction loop learns that an
 * attack is over.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MermanSprCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 2f;

        // The pool holds five bullets; Fire tests each allocated object and skips the shot when
        // none comes back.
        Bullets.Init(5, MyOriBullets[0], null);

        base.Init();

        ComeAnim(new Func<IEnumerator>[] { StateMachine, CheckSprState });
    }

    public override void CancelAllState()
    {
        // The current pattern is stopped first, then every recorded coroutine; clearing the list
        // afterwards keeps a later call from stopping the same handles again.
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

    IEnumerator CheckSprState()
    {
        while (true)
        {
            if (info.bDetected && !info.bRunAway)
            {
                // Random.Range with int bounds excludes the upper bound, so r is 0 or 1, an even
                // choice between fleeing and attacking.
                int r = UnityEngine.Random.Range(0, 2);
                // A pattern stopped here never reaches its own trailing procCurrPattern = null, so
                // this block resets the handle, nState and the att flag in its place.
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                    info.nState = 0;
                    GetComponent<Animator>().SetBool("att", false);
                }
                
                if(r == 0)
                {
                    // RunAway keeps bRunAway set while it runs, so the outer check starts no new
                    // reaction while fleeing.
                    procCurrPattern = StartCoroutine(RunAway(2.5f));
                }
                else
                {
                    procCurrPattern = StartCoroutine(Attack(2.5f));
                    // Waits frame by frame until Attack clears procCurrPattern, about 0.2 seconds,
                    // so no second reaction overlaps the swing.
                    while (procCurrPattern != null)
                    {
                        yield return null;
                    }
                }
            }

            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0;

        info.nState = 1;
        while (timer < _during)
        {
            // Moves along vDir at fRunSpeed units per second; with fRunSpeed 1 the 2.5 second
            // duration covers about 2.5 units.
            transform.position = transform.position + (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);

            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0;

            info.bRunAway = true;

            info.nState = 1;
            while (timer < _during)
            {
                // Same motion as TargetHomming with the direction negated, so the monster moves
                // away along vDir.
                transform.position = transform.position + (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);

                timer += Time.deltaTime;
                yield return null;
            }
        }

        // Reached whether or not bDetected was set, so a finished RunAway clears both the flag and
        // the handle.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Attack(float _during)
    {
        SoundManager.Instance.Play("sfx_mon_scratch_01");

        // The swing holds nState 2 for a fixed 0.2 seconds, then drops back to 0.
        info.nState = 2;
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(0.2f);

        info.nState = 0;
        GetComponent<Animator>().SetBool("att", false);

        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // When attacking is not allowed the pattern waits one frame and ends without firing.
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = 2;

            GetComponent<Animator>().SetBool("att", true);
            yield return new WaitForSeconds(0.2f);
            SoundManager.Instance.Play("sfx_mon_attack_stick_01");

            GameObject bullet = Bullets.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                // The bullet spawns at the Weapon child's position and travels along vDir at 5.04
                // units per second.
                bullet.transform.position = transform.Find("Weapon").position;
                bullet.transform.rotation = this.transform.rotation;
                bullet.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
            }

            yield return null;

            // One frame after the shot, the state and att flag go back to idle.
            info.nState = 0;
            GetComponent<Animator>().SetBool("att", false);
        }

        procCurrPattern = null;
    }
}
