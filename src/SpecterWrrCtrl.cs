/*
 * Drives a melee monster that measures its own detection each frame from the distance to Target.
 * It holds ATTACK while the target is within info.fDetectRange and IDLE otherwise. Its only
 * sequenced pattern moves it along info.vDir, and detection stops that pattern.
 */
using System.Collections;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class SpecterWrrCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 2f;

        base.Init();

        ComeAnim(StateMachine, CheckWrrState);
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
        bool wasDetected = false;
        while (true)
        {
            // With no Target, bDetected keeps its last value. Distance is measured in 2D, so z is
            // ignored.
            if (Target != null)
                info.bDetected = (Vector2.Distance(Target.transform.position, this.gameObject.transform.position) <= info.fDetectRange) ? true : false;

            if (info.bDetected)
            {
                info.nState = (int)STATE.ATTACK;
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                }

                procCurrPattern = null;
                // wasDetected makes the sound play once per entry into range. Being detected on
                // frames 1 to 3 gives one sound on frame 1, and leaving and re-entering plays it
                // again.
                if (!wasDetected)
                    SoundManager.Instance.Play("sfx_mon_cut_01");
            }
            else
            {
                info.nState = (int)STATE.IDLE;
            }

            // While detected, procCurrPattern is always null here, so the flag turns on. When not
            // detected, it drops only once no pattern is running.
            if (procCurrPattern == null)
                GetComponent<Animator>().SetBool("att", info.bDetected);
            wasDetected = info.bDetected;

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
