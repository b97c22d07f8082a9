/*
 * Drives a melee monster whose only sequence step walks along vDir for 2.5. Alongside it,
 * CheckWrrState sets the state from bDetected every frame and plays a spin sound on the frame
 * detection begins. bWasDetected stores the previous frame's value so the sound fires only on that
 * change.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LizardWrrCtrl : MonsterBase
{
    /// <summary>
    /// Starts false, so detection on the very first frame still plays the sound.
    /// </summary>
    private bool bWasDetected;

    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 2;
        base.Init();

        ComeAnim(StateMachine, CheckWrrState);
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
        
        info.liSeq.Add(seq0);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckWrrState()
    {
        while (true)
        {
            if (info.bDetected)
            {
                info.nState = (int)State.Aggresive;
                // Plays only on the change from undetected to detected, not every detected frame.
                if (!bWasDetected)
                    SoundManager.Instance.Play("sfx_mon_spin_01");
            }
            else
                info.nState = (int)State.Idle;
            bWasDetected = info.bDetected;
            yield return null;
        }
    }

    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;
        info.nState = (int)State.Walk;
        while (timer < _during)
        {
            // Moves at fRunSpeed along vDir for _during seconds of scaled time.
            this.transform.position += (Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }
}
