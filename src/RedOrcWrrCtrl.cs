/*
 * A monster that switches between ATTACK and IDLE by its distance to Target. CheckWrrState runs
 * every frame after ComeAnim: it recomputes bDetected, sets the state, and drives the animator's
 * att flag when no pattern is running. Fire sends a single pooled bullet along vDir and passes it
 * a point five units ahead through Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class RedOrcWrrCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 1.25f;
        info.fHP = info.fMaxHP = 6f;

        // The pool holds five bullets; Fire takes one per call and does nothing if Alloc yields no
        // object.
        Bullets.Init(5, MyOriBullets[0]);

        base.Init();

        ComeAnim(StateMachine, CheckWrrState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        foreach (var coro in liUsedCoroutines)
        {
            StopCoroutine(coro);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        var oli = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        oli.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        oli.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
        info.liSeq.Add(oli);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckWrrState()
    {
        bool bWasDetected = false;
        while (true)
        {
            if (Target != null)
            {
                // bDetected keeps its last value while Target is null.
                info.bDetected = (Vector2.Distance(Target.transform.position, transform.position) <= info.fDetectRange);
            }
            if (info.bDetected)
            {
                info.nState = MonsterState.ATTACK;
                // bWasDetected carries the previous frame's result, so the sound plays only on the
                // rising edge: false then true plays once, and true then true does not.
                if (!bWasDetected)
                    SoundManager.Instance.Play("sfx_mon_scratch_01");
            }
            else
            {
                info.nState = MonsterState.IDLE;
            }
            // While a pattern runs it owns the att flag, so the animator is synced here only when
            // procCurrPattern is null.
            if (procCurrPattern == null)
            {
                GetComponent<Animator>().SetBool("att", info.bDetected);
            }
            bWasDetected = info.bDetected;
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;

        info.nState = MonsterState.MOVE;
        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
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
            procCurrPattern = null;
            yield break;
        }

        info.nState = MonsterState.ATTACK;
        GetComponent<Animator>().SetBool("att", true);

        SoundManager.Instance.Play("sfx_mon_spin_01");
        var go = Bullets.Alloc();
        if (go)
        {
            // dir holds a world point: the current position plus five units along the normalized
            // vDir.
            Vector2 dir = (Vector2)transform.position + info.vDir.normalized * 5f;
            go.GetComponent<RedOrcWrrBulletCtrl>().Pool = Bullets;
            go.GetComponent<RedOrcWrrBulletCtrl>().Owner = gameObject;
            go.transform.position = transform.position;
            go.transform.rotation = transform.rotation;
            // vDir is used without normalising here, so the speed is 5.04 times its length.
            go.GetComponent<LinearMovable>().velocity = info.vDir * .504f * 10f;
            go.GetComponent<RedOrcWrrBulletCtrl>().Init(dir);
        }
        // The attack state is held for 0.4 seconds before returning to IDLE.
        yield return new WaitForSeconds(0.1f * 4f);

        info.nState = MonsterState.IDLE;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }
}
