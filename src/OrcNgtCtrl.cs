/*
 * Drives a melee monster whose check coroutine sets detection from its distance to the target on
 * each frame. While detected, it holds nState at Attacking with the "att" animation on, otherwise
 * Idle. The sequence lists only TargetHomming, which moves toward the target for a set time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrcNgtCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 1.5f;
        info.fHP = info.fMaxHP = 10f;

        base.Init();
        ComeAnim(StateMachine,CheckNgtState);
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

        info.liSeq.Add(runAwayToFire);
    }

    protected override void ApplyData()
    {
        
    }

    #region MachineStatePattern

    IEnumerator CheckNgtState()
    {
        bool bWasDetected = false;
        while (true)
        {
            if (Target != null)
            {
                // Range test against fDetectRange; with no Target, bDetected keeps its last value.
                info.bDetected = (Vector2.Distance(Target.transform.position, transform.position) <= (float)info.fDetectRange);
            }

            if (info.bDetected == true)
            {
                info.nState = (int)(State.Attacking);
                // bWasDetected makes the cut sound play only on the frame detection begins.
                if (!bWasDetected)
                    SoundManager.Instance.Play("sfx_mon_cut_01");
            }
            else
            {
                info.nState = (int)(State.Idle);
            }

            GetComponent<Animator>().SetBool("att", info.bDetected);
            bWasDetected = info.bDetected;

            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;

        // CheckNgtState rewrites nState on every pass, so this Walking value lasts only until its
        // next pass.
        info.nState = (int)State.Walking;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;

            yield return null;
        }
        procCurrPattern = null;
    }


    #endregion

}
