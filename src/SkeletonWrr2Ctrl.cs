/*
 * Drives a simple monster whose only sequenced pattern moves it along info.vDir. Meanwhile
 * CheckWrrState sets its state each frame to ATTACK when detected and IDLE otherwise. The attack
 * animation flag is raised once in Init and not lowered in this class.
 */
using System.Collections;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class SkeletonWrr2Ctrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 1.25f;
        info.fHP = info.fMaxHP = 6f;
        base.Init();

        ComeAnim(StateMachine, CheckWrrState);

        GetComponent<Animator>().SetBool("att", true);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine it in liUsedCoroutines)
            StopCoroutine(it);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        var sub = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>>();
        sub.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        info.liSeq.Add(sub);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckWrrState()
    {
        while (true)
        {
            // State is rewritten every frame from bDetected alone, so the MOVING set by
            // TargetHomming lasts only until the next pass of this loop.
            if (info.bDetected)
                info.nState = (int)STATE.ATTACK;
            else
                info.nState = (int)STATE.IDLE;

            yield return null;
        }

    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        info.nState = (int)STATE.MOVING;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);

            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }
}
