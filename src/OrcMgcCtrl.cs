/*
 * Drives a simpler caster that, once detected, randomly fires a single pooled bullet along its aim
 * or backs away, and it also lists TargetHomming in its sequence. The patterns share
 * procCurrPattern and clear it when they end, so CheckMcgState can choose again. nState and
 * bRunAway decide which choice may start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrcMgcCtrl : MonsterBase
{
    
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 6f;

        // Five bullets in the pool; each Fire takes one.
        Bullets.Init(5, MyOriBullets[0]);

        base.Init();
        ComeAnim(StateMachine, CheckMcgState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine iter in liUsedCoroutines)
        {
            StopCoroutine(iter);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, float>> runAwayToFire = new List<KeyValuePair<MonsterPattern, float>>();

        runAwayToFire.Add(new KeyValuePair<MonsterPattern, float>(TargetHomming, 2.5f));
        runAwayToFire.Add(new KeyValuePair<MonsterPattern, float>(Fire, 1.5f));

        info.liSeq.Add(runAwayToFire);
    }

    protected override void ApplyData()
    {
        
    }

    #region MachineStatePattern

    IEnumerator CheckMcgState()
    {
        while (true)
        {
            // Picks only when no pattern is running; the int roll is 0 or 1 because the max is
            // exclusive.
            if (info.bDetected == true && procCurrPattern == null)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                switch (UnityEngine.Random.Range(0, 2))
                {
                    case 0:
                        {
                            // Fire requires Walking and itself ends at Idle, so two shots in a row
                            // need RunAway or TargetHomming between them to set Walking again.
                            if (info.nState == (int)State.Walking)
                            {
                                procCurrPattern = StartCoroutine(Fire(1.5f));
                            }
                        }
                        break;
                    case 1:
                        {
                            if (info.bRunAway == false)
                            {
                                procCurrPattern = StartCoroutine(RunAway(1.5f));
                            }
                        }
                        break;
                }
            }

            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;

        info.nState = (int)State.Walking;
        // Homing also clears bRunAway as it starts.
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
        if (info.bDetected == true)
        {
            float timer = 0f;

            info.bRunAway = true;
            info.nState = (int)State.Walking;
            while (timer < _during)
            {
                // Backs straight away from the target at fRunSpeed for _during seconds; the move
                // is skipped entirely when not detected.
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
        // When not attackable it waits one frame, then clears the handle.
        if (IsAttackableState() == false)
        { yield return null; }
        else
        {
            info.nState = (int)(State.Attacking);

            {
                GetComponent<Animator>().SetBool("att", true);

                SoundManager.Instance.Play("sfx_mon_attack_one_01");

                // One bullet starts at the monster's position and rotation and moves along vDir at
                // 5.04 units per second; an empty Alloc skips the shot.
                GameObject bullet = Bullets.Alloc();

                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;

                    bullet.transform.position = transform.position;
                    bullet.transform.rotation = transform.rotation;
                    bullet.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
                }


                // "att" stays on for a single frame before the state returns to Idle.
                yield return null;
            }
            info.nState = (int)(State.Idle);

            GetComponent<Animator>().SetBool("att", false);
        }
        procCurrPattern = null;
    }

    #endregion

}
