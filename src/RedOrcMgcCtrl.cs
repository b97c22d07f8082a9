/*
 * A ranged monster that alternates between firing and backing away. Init sets speed and HP,
 * prepares a bullet pool and a four-slot orvs pool, and hands CheckMcgState to ComeAnim. Once the
 * target is detected, and the monster is neither attacking nor running away, CheckMcgState stops
 * the current pattern each frame and picks at random between Fire (only from MOVE) and RunAway.
 * Fire launches four spinning objects at right angles; after 0.1 seconds it starts a Spin
 * coroutine on each, which sprays rings of four bullets from that object. procCurrPattern is the
 * shared handle that every pattern clears when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class RedOrcMgcCtrl : MonsterBase
{
    ObjectPool orvs = new ObjectPool();

    public override void Init()
    {
        info.fDefaultModeSpeed = .65f;
        info.fHP = info.fMaxHP = 6f;

        // Bullets are filled in a coroutine with these sizes, while orvs is filled directly with
        // four objects, one per direction Fire launches.
        StartCoroutine(Bullets.InitAsync(80, 40, MyOriBullets[0]));
        orvs.Init(4, MyOriBullets[1]);

        base.Init();

        ComeAnim(StateMachine, CheckMcgState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        // Coroutines recorded in liUsedCoroutines are stopped and the list is emptied, so a later
        // cancel does not touch them again.
        foreach (var coro in liUsedCoroutines)
        {
            StopCoroutine(coro);
        }
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        Bullets.AllFree();
        orvs.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        var oli = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        // One step list is added: home toward the target and fire, each given 2.5 seconds.
        oli.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        oli.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
        info.liSeq.Add(oli);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckMcgState()
    {
        while (true)
        {
            // The check skips frames while ATTACK or bRunAway holds, so a running Fire or RunAway
            // is only interrupted after it has reset those values.
            if (info.bDetected && info.nState != MonsterState.ATTACK && !info.bRunAway)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                switch (UnityEngine.Random.Range(0, 2))
                {
                    case 0:
                        // Fire leaves the state IDLE, so unless something else sets MOVE, a roll
                        // of 0 does nothing and the roll repeats next frame until RunAway is
                        // picked.
                        if (info.nState == MonsterState.MOVE)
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

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;

        info.nState = MonsterState.MOVE;
        info.bRunAway = false;
        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        // Without detection, RunAway only clears the flags and ends at once.
        if (info.bDetected)
        {
            float timer = 0f;

            info.bRunAway = true;
            info.nState = MonsterState.MOVE;
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * (float)info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // When attacking is not allowed, the pattern waits one frame before clearing
        // procCurrPattern and ending.
        if (!IsAttackableState())
        {
            yield return null;
            procCurrPattern = null;
            yield break;
        }

        info.nState = MonsterState.ATTACK;
        GetComponent<Animator>().SetBool("att", true);
        float slice = 90f;
        var ori_dir = info.vDir.normalized;
        // Both pools are emptied first, so objects from an earlier Fire are reclaimed before the
        // four new ones are allocated.
        orvs.AllFree();
        Bullets.AllFree();

        SoundManager.Instance.Play("sfx_mon_spin_01");
        for (int i = 0; i < 4; i++)
        {
            float deg = slice * i;
            var dir = (Vector2)(Quaternion.Euler(0f, 0f, deg) * ori_dir);
            var go = orvs.Alloc();
            if (go)
            {
                go.GetComponent<OrcsOrv>().Owner = gameObject;
                go.GetComponent<OrcsOrv>().Pool = orvs;

                go.transform.position = transform.position;
                go.transform.rotation = Quaternion.Euler(0f, 0f, deg);
                // 0.504 * 10 gives 5.04 units per second, and each object also spins at 360
                // degrees per second.
                go.GetComponent<LinearMovable>().velocity = dir * .504f * 10f;
                go.GetComponent<LinearRotatable>().angularVelocity = 360f;
            }
        }

        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < 4; i++)
        {
            // Spin is started for orvs indices 0 to 3, matching the four objects allocated above.
            StartCoroutine(Spin(orvs.Get(i)));
        }

        yield return new WaitForSeconds(_during);

        info.nState = MonsterState.IDLE;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }

    IEnumerator Spin(GameObject _orv)
    {
        float sdeg = 0f;
        float slice = 90f;

        SoundManager.Instance.Play("sfx_mon_attack_one_02");
        // Five waves 0.25 seconds apart, each with four bullets 90 degrees apart relative to the
        // object's current facing. The base offset grows by 90/12 = 7.5 degrees per wave, giving
        // 0, 7.5, 15, 22.5 and 30, on top of the object's own spin.
        for (int i = 0; i < 5; i++)
        {
            for (int a = 0; a < 4; a++)
            {
                float deg = sdeg + (slice * a);
                var dir = (Vector2)(Quaternion.Euler(0f, 0f, deg) * _orv.transform.right);
                var go = Bullets.Alloc();
                if (go)
                {
                    go.GetComponent<BulletCtrl>().Owner = gameObject;
                    go.GetComponent<BulletCtrl>().Pool = Bullets;

                    go.transform.position = _orv.transform.position;
                    go.GetComponent<LinearMovable>().velocity = dir * .504f * 10f;
                }
            }
            sdeg += 90f / 12f;

            yield return new WaitForSeconds(0.25f);
        }
    }
}
