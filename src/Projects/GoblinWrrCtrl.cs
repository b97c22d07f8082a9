/*
 * Drives a melee monster that moves along info.vDir and switches to attack state 2 while its
 * Target is within fDetectRange. Init hands StateMachine and CheckWrrState to ComeAnim;
 * TargetHomming moves it and clears procCurrPattern when done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class GoblinWrrCtrl : MonsterBase
{
    public override void Init()
    {
        this.info.fDefaultModeSpeed = 0.85f;
        this.info.fHP = this.info.fMaxHP = 2f;
        base.Init();

        ComeAnim(StateMachine, CheckWrrState);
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

        info.liSeq.Add(firstList);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckWrrState()
    {
        // Keeps last frame's detection so the sound plays only when detection turns from false to
        // true, not on every frame it stays true.
        bool bWasDetected = false;
        while (true)
        {
            // Without a Target, bDetected keeps its previous value.
            if (Target != null)
                info.bDetected = Vector2.Distance(Target.transform.position, transform.position) <= info.fDetectRange;

            if (info.bDetected)
            {
                info.nState = 2;
                if (!bWasDetected)
                    SoundManager.Instance.Play("sfx_mon_cut_01");
            }
            else
                info.nState = 0;

            GetComponent<Animator>().SetBool("att", info.bDetected);
            bWasDetected = info.bDetected;

            yield return null;
        }
    }

    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        info.nState = 1;
        // Moves at fRunSpeed units per second for _during seconds, scaled by frame time.
        while (timer < _during)
        {
            transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;

            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }
}
