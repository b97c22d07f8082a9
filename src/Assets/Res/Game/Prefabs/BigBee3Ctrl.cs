/*
 * Drives a bee monster that, while info.bDetected holds, keeps choosing at random between firing
 * one pooled BigBeeBullet5Ctrl shot and backing away from info.vDir. CheckArcState does the
 * choosing. It stops whatever coroutine procCurrPattern holds and starts the next one, and each
 * pattern clears procCurrPattern when it ends. info.nState and info.bRunAway are the shared flags
 * that gate the chooser. An ATTACK state or a true bRunAway makes it skip choosing on that frame.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class BigBee3Ctrl : MonsterBase
{
	public override void Init() 
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 6;

        // Bullets is set up with a count of 4 and MyOriBullets[0] before base.Init runs.
        Bullets.Init(4, MyOriBullets[0]);
        base.Init();
        ComeAnim(StateMachine, CheckArcState);
	}

    public override void CancelAllState()
    {
        // Stops the current pattern through the base, then every coroutine recorded in
        // liUsedCoroutines. Clearing the list afterwards stops the same handles from being stopped
        // again on a later cancel.
        this.CancelCurrentState();
        foreach (var p in liUsedCoroutines)
        {
            StopCoroutine(p);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        var aList = new List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>>();

        // One sequence of two pairs: TargetHomming with 2.5, then Fire with 1.5. Each float is the
        // _during value that goes with its pattern.
        aList.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        aList.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 1.5f));

        info.liSeq.Add(aList);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckArcState()
    {
        while (true)
        {
            // This test runs every frame. While it holds, the running pattern is stopped and a new
            // one is chosen each frame, until Fire sets ATTACK or RunAway sets bRunAway and the
            // test fails.
            if (info.bDetected && info.nState != eState.ATTACK && !info.bRunAway)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                // The integer overload of Random.Range excludes its upper bound, so 0 and 1 are
                // equally likely. Case 0 starts Fire only when the state is ACTIVE; otherwise
                // nothing runs this frame.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        {
                            if (info.nState == eState.ACTIVE)
                                procCurrPattern = StartCoroutine(Fire(1.5f));
                        }
                        break;
                    case 1:
                        {
                            if (!info.bRunAway)
                                procCurrPattern = StartCoroutine(this.RunAway(1.5f));
                        }
                        break;
                }
            }
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        var timer = 0f;
        info.nState = eState.ACTIVE;
        info.bRunAway = false;
        while (timer < _during)
        {
            // Movement is scaled by Time.deltaTime, so it does not depend on frame rate. For
            // example, a speed of 2 over 2.5 s covers about 5 units.
            this.gameObject.transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            var timer = 0f;
            info.bRunAway = true;
            info.nState = eState.ACTIVE;
            while (timer < _during)
            {
                // Same motion with info.vDir negated. While bRunAway is true the chooser does not
                // interrupt it.
                this.gameObject.transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
        // Also reached when bDetected was false, so bRunAway always ends cleared and the chooser
        // can pick again.
        info.bRunAway = false;
        procCurrPattern = null;
    }
    IEnumerator Fire(float _during)
    {
        // When not attackable, the pattern only waits one frame before clearing procCurrPattern.
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = eState.ATTACK;
            this.GetComponent<Animator>().SetBool("att", true);
            yield return new WaitForSeconds(0.2f);

            // If every pooled bullet is out, the whole pool is reclaimed so Alloc has one to give.
            // With a pool of 4, a fifth shot while four are out recycles all of them.
            if (Bullets.IsAllUsed())
                Bullets.AllFree();

            var aBullet = Bullets.Alloc();
            SoundManager.Instance.Play("sfx_mon_attack_dia_02");
            if (aBullet)
            {
                aBullet.transform.position = this.gameObject.transform.position;
                aBullet.transform.rotation = this.gameObject.transform.rotation;
                aBullet.GetComponent<BigBeeBullet5Ctrl>().Owner = this.gameObject;
                aBullet.GetComponent<BigBeeBullet5Ctrl>().Init(Target);
            }
            // ATTACK is held for one more frame after the shot. Then the state returns to IDLE and
            // the att flag is reset.
            yield return null;
            info.nState = eState.IDLE;
            this.GetComponent<Animator>().SetBool("att", false);
        }
        procCurrPattern = null;
    }
}
