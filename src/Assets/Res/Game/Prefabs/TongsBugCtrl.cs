/*
 * Drives a bug with no projectile. CheckTongsBugState recomputes detection from the distance to
 * Target every frame and sets nState to ATTACK or IDLE. It mirrors detection in the att1 animator
 * flag and, while detected, plays a sound through Sic at most once per second. TargetHomming moves
 * the bug along info.vDir for its duration.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class TongsBugCtrl : MonsterBase
{
	public override void Init() 
    {
        info.fDefaultModeSpeed = 1.0f;
        info.fHP = info.fMaxHP = 10;

        base.Init();
        ComeAnim(StateMachine, CheckTongsBugState);
	}

    public override void CancelAllState()
    {
        this.CancelCurrentState();
        foreach (var p in liUsedCoroutines)
        {
            StopCoroutine(p);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        var aList = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        aList.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));

        info.liSeq.Add(aList);
    }

    protected override void ApplyData()
    {
    }

    Coroutine procS;
    private IEnumerator CheckTongsBugState ()
    {
        while (true)
        {
            // Without a Target, bDetected keeps whatever value it had before.
            if (Target != null)
            {
                var dis = Vector2.Distance(Target.transform.position, this.gameObject.transform.position);
                // Being exactly at the range counts as detected. For example, with a range of 3, a
                // distance of 3 detects and 3.1 does not.
                info.bDetected = dis <= info.fDetectRange;
            }
            
            if(info.bDetected)
            {
                info.nState = eState.ATTACK;
                // procS stays set for Sic's 1 s wait, which limits the sound to once per second
                // while detection holds.
                if (procS == null)
                    procS = StartCoroutine(Sic());
            }
            else
            {
                info.nState = eState.IDLE;
            }
            this.GetComponent<Animator>().SetBool("att1", info.bDetected);
           
            yield return null;
        }
    }

    IEnumerator Sic()
    {
        // Plays the sound at index 0 of this object's CustomSoundSource.
        this.GetComponent<CustomSoundSource>().Play(0);
        yield return new WaitForSeconds(1f);
        procS = null;
    }

    IEnumerator TargetHomming(float _during)
    {
        var timer = 0f;
        info.nState = eState.ACTIVE;
        while (timer < _during)
        {
            // Moves along info.vDir at info.fRunSpeed units per second for _during seconds.
            this.gameObject.transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }
}
