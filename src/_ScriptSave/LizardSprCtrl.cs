/*
 * Drives a monster whose sequence alternates walking along vDir with a five-way fan shot.
 * CheckSprState runs beside the state machine. On detection it replaces the current pattern with
 * either a backward retreat or a melee swipe, chosen at random. RunAway sets bRunAway and Attack
 * sets Aggresive, and these flags keep CheckSprState from restarting a reaction every frame. Each
 * pattern clears procCurrPattern when it ends.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LizardSprCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 2;
        // Ten bullets; each Fire takes at most five.
        Bullets.Init(10, MyOriBullets[0], null);
        base.Init();

        ComeAnim(StateMachine, CheckSprState);
    }

    // 객체 파괴 전, 꼭 산재한 Coroutines를 StopCoroutine해주어야 함.
    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (var pro in liUsedCoroutines)
            StopCoroutine(pro);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> seq0 = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        seq0.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        seq0.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(seq0);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckSprState()
    {
        while (true)
        {
            // Triggers only when detected, not fleeing and not already aggressive; without this
            // guard a new reaction would start every frame.
            if (info.bDetected && !info.bRunAway && info.nState != (int)State.Aggresive)
            {
                // The integer Range excludes its upper bound, so r is 0 or 1 with equal chance.
                int r = Random.Range(0, 2);
                if (procCurrPattern != null)
                {
                    // Stops whatever pattern is running, including one from the sequence, before
                    // starting the reaction.
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                if (r == 0)
                    procCurrPattern = StartCoroutine(RunAway(2.5f));
                else
                    procCurrPattern = StartCoroutine(Attack(2.5f));
            }
            yield return null;
        }
    }

    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;
        info.nState = (int)State.Walk;
        // Clears bRunAway in case a RunAway was stopped before it could reset the flag.
        info.bRunAway = false;
        while (timer < _during)
        {
            this.transform.position += (Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    private IEnumerator RunAway(float _during)
    {
        // If detection has already been lost, the pattern skips straight to cleanup.
        if (info.bDetected)
        {
            float timer = 0.0f;
            info.bRunAway = true;
            info.nState = (int)State.Walk;
            while (timer < _during)
            {
                this.transform.position += -(Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    private IEnumerator Attack(float _during)
    {
        SoundManager.Instance.Play("sfx_mon_scratch_01");

        info.nState = (int)State.Aggresive;
        GetComponent<Animator>().SetBool("att", true);
        // Holds Aggresive for 1.03 s, during which CheckSprState will not interrupt.
        yield return new WaitForSeconds(1.03f);

        info.nState = (int)State.Idle;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }

    private IEnumerator Fire(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null;
            procCurrPattern = null;
            yield break;
        }

        info.nState = (int)State.Aggresive;
        GetComponent<Animator>().SetBool("att", true);

        yield return new WaitForSeconds(1.03f);
        // Rotations of 70, 35, 0, -35 and -70 degrees about z, which spread the five shots over
        // 140 degrees centred on vDir.
        Quaternion[] dirs = new Quaternion[5] { Quaternion.Euler(0, 0, 70), Quaternion.Euler(0, 0, 35),
                                                Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, 0, -35), Quaternion.Euler(0, 0, -70) };
        SoundManager.Instance.Play("sfx_mon_attack_stick_01");

        for (int i = 0; i < 5; ++i)
        {
            var bullet = Bullets.Alloc();
            if (bullet)
            {
                Vector2 shootDir = (Vector2)(dirs[i] * (Vector3)info.vDir).normalized;
                // Gives the sprite a 0 to 360 angle: for example, (0,-1) gives 270, and a
                // direction with y exactly 0 falls into the 360-minus branch.
                float rot = shootDir.y > 0.0f ? Vector2.Angle(Vector2.right, shootDir) : 360.0f - Vector2.Angle(Vector2.right, shootDir);
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                bullet.transform.position = this.transform.position;
                bullet.transform.rotation = Quaternion.Euler(0, 0, rot);
                // Each shot flies at 5.04 units per second along its fan direction.
                bullet.GetComponent<LinearMovable>().velocity = shootDir * 5.04f;

            }
        }

        // Waits one frame before returning to Idle.
        yield return null;

        info.nState = (int)State.Idle;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }
}
