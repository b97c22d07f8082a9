/*
 * Drives a bug that homes along info.vDir and, while detected, is switched every frame between a
 * three-bullet Fire and WaRiGaRi, a dash in a random direction. Fire turns the bug 180 degrees
 * over 0.25 s, fires a -15/0/15 degree spread along info.vDir, then turns back over another 0.25
 * s. CheckDropBugState, the patterns and procCurrPattern share info.nState and info.vDir. WaRiGaRi
 * overwrites info.vDir, which the other patterns then use.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DropBugCtrl : MonsterBase
{
    public override void Init() 
    {
        info.fDefaultModeSpeed = 1.0f;
        info.fHP = info.fMaxHP = 10;

        // The pool holds 5 and each Fire asks for 3. Fire never reclaims the pool, so a shot with
        // no free bullet is skipped.
        Bullets.Init(5, MyOriBullets[0]);
        base.Init();
        ComeAnim(StateMachine, CheckDropBugState);        
	}

    public override void CancelAllState()
    {
        // Stops the base's current pattern, then every coroutine in liUsedCoroutines, and empties
        // that list.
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

        // TargetHomming gets 2.5 and Fire gets 1.5 as their _during values in a single sequence.
        aList.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));        
        aList.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 1.5f));

        info.liSeq.Add(aList);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckDropBugState()
    {
        while (true)
        {
            // This check has no guard for ATTACK or bRunAway. While bDetected holds, the running
            // pattern is stopped and a new one is chosen on every frame.
            if (info.bDetected)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                // Fire is chosen only if the state is ACTIVE. WaRiGaRi is chosen only while
                // bRunAway is false.
                switch(Random.Range(0, 2))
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
                                procCurrPattern = StartCoroutine(this.WaRiGaRi(1.5f));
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
        while (timer < _during)
        {
            // Moves along info.vDir at info.fRunSpeed per second, scaled by frame time.
            this.gameObject.transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator WaRiGaRi(float _during)
    {
        var timer = 0f;

        // A random angle from 0 to 360 becomes the new info.vDir. For example, 90 degrees rotates
        // Vector3.right to (0, 1).
        float deg = Random.Range(0f, 360f);
        info.vDir = (Quaternion.Euler(0, 0, deg) * Vector3.right);
        info.vDir.Normalize();
        info.nState = eState.ACTIVE;
        while (timer < _during)
        {
            this.gameObject.transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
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
        }
        else
        {
            info.nState = eState.ATTACK;

            var fDeg = 0f;
            var fTimer = 0f;
            var fMtimer = 0.25f;
            var rot = this.gameObject.transform.rotation;
            // Turns the bug through 180 degrees over 0.25 s, relative to rot. The ratio is clamped
            // to 1, so the last frame lands exactly on 180.
            while (fTimer < fMtimer)
            {
                yield return null;
                fTimer += Time.deltaTime;
                var fRatio = Mathf.Min(fTimer / fMtimer, 1f);
                this.gameObject.transform.rotation = rot * Quaternion.Euler(0f, 0f, 180f * fRatio);
            }

            

            this.GetComponent<Animator>().SetBool("att", true);
            yield return new WaitForSeconds(0.2f);
            SoundManager.Instance.Play("sfx_mon_attack_one_02");
            // Offsets for a three-way spread centred on info.vDir.
            float[] aFSlice = {-15f, 0f, 15f };

            for(int a = 0; a < 3; a++)
            {
                var aBullet = Bullets.Alloc();
                


                // When Alloc gives nothing, that bullet of the spread is skipped.
                if (aBullet)
                {
                    aBullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    aBullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    aBullet.transform.position = this.gameObject.transform.position;
                    aBullet.transform.rotation = this.gameObject.transform.rotation;
                    aBullet.transform.Rotate(0f, 0f, aFSlice[a]);
                    // The velocity is info.vDir rotated by the offset. For example, vDir (1, 0) at
                    // 15 degrees gives about (0.966, 0.259) × 5.04 ≈ (4.87, 1.30).
                    aBullet.GetComponent<LinearMovable>().velocity = ((Quaternion.Euler(0, 0, aFSlice[a]) * info.vDir).normalized * 5.04f); // ->>1.68m/s이므로 3배로. 
                }
            }
            yield return null;
            // Back to IDLE one frame after the spread, before the return turn.
            info.nState = eState.IDLE;

            fTimer = 0f;
            fMtimer = 0.25f;
            while (fTimer < fMtimer)
            {
                yield return null;
                fTimer += Time.deltaTime;
                var fRatio = Mathf.Min(fTimer / fMtimer, 1f);
                // Eases from 180 back to 0 over 0.25 s, ending on the starting rotation rot.
                this.gameObject.transform.rotation = rot * Quaternion.Euler(0f, 0f, 180f * (1f - fRatio));
            }
        }
        // Reached on both branches, so the chooser always sees the pattern as finished.
        procCurrPattern = null;
    }
}
