/*
 * Drives a stone golem monster that walks toward its target, backs away and throws two arm
 * projectiles one after the other. Init sets speed and HP, fills two bullet pools, and passes
 * StateMachine and CheckArcState to ComeAnim. While the monster is detected, CheckArcState runs
 * every frame, stops the pattern held in procCurrPattern and randomly starts Fire or RunAway. The
 * moving patterns set info.nState to 1, Fire sets it to 2 and then back to 0, and each pattern
 * clears procCurrPattern when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class StoneGolemCtrl : MonsterBase {
    /// <summary>
    /// Second pool, used by Boom. It is filled by a coroutine started in Init rather than in a
    /// single call.
    /// </summary>
    ObjectPool Bullet2s = new ObjectPool();

    public override void Init() {
        info.fDefaultModeSpeed        = 0.85f;
        info.fHP = info.fMaxHP       = 6.0f;

        // Bullets, built from MyOriBullets[0], serves Fire; Bullet2s, built from MyOriBullets[1],
        // serves Boom.
        Bullets.Init(4, MyOriBullets[0], null);
        StartCoroutine(Bullet2s.InitAsync(32, 32, MyOriBullets[1], null, null));
        
        base.Init();
        ComeAnim(StateMachine, CheckArcState);
    }

    /// <summary>
    /// Stops the current state and every coroutine listed in liUsedCoroutines, then empties the
    /// list so a later call does not stop stale handles.
    /// </summary>
    public override void CancelAllState() {
        CancelCurrentState();
        foreach(var kType in liUsedCoroutines) {
            StopCoroutine(kType);
        }
        liUsedCoroutines.Clear();
    }

    /// <summary>
    /// Frees every object from both pools.
    /// </summary>
    public override void ActionBeforeDie() {
        Bullets.AllFree();
        Bullet2s.AllFree();
    }

    /// <summary>
    /// One sequence: 2.5 seconds of TargetHomming followed by 2.5 seconds of Fire, added as a
    /// single entry of info.liSeq.
    /// </summary>
    protected override void MakeMonstersSequence() {
        var seq = new List<KeyValuePair<MonsterPattern, ObscuredFloat/*during*/>>();
        seq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
        seq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f));

        info.liSeq.Add(seq);
    }

    protected override void ApplyData() {
    }

    /// <summary>
    /// Each frame the monster is detected, not running away and not attacking (nState 2), the
    /// running pattern is stopped and one of two branches is picked with equal odds, since
    /// Random.Range(0, 2) returns 0 or 1. StartCoroutine runs Fire and RunAway up to their first
    /// yield at once, setting nState 2 or bRunAway, which keeps the next frame's pass from stopping
    /// them. If case 0 comes up while nState is not 1, nothing starts that frame.
    /// </summary>
    IEnumerator CheckArcState() {
        while(true) {
            if(info.bDetected && !info.bRunAway && 2 != info.nState) {
                if(null != procCurrPattern) {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                switch(Random.Range(0, 2)) {
                    case 0:
                        if(1 == info.nState) {
                            procCurrPattern = StartCoroutine(Fire(2.5f));
                        }
                        break;

                    case 1:
                        if(!info.bRunAway) {
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        }
                        break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Clears bRunAway and sets nState to 1, then moves along vDir at fRunSpeed scaled by
    /// Time.deltaTime for _during seconds.
    /// </summary>
    IEnumerator TargetHomming(float _during) {
        float fTimer = 0f;
        info.nState = 1;
        info.bRunAway = false;
        while (fTimer < _during) {
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            fTimer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    /// <summary>
    /// Backs away along -vDir only if the monster is detected when the coroutine starts; otherwise
    /// it just clears the flags and ends.
    /// </summary>
    IEnumerator RunAway(float _during) {
        if(info.bDetected) {
            float fTimer = 0f;
            info.bRunAway = true;
            info.nState = 1;
            while(fTimer < _during) {
                transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
                fTimer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    /// <summary>
    /// If IsAttackableState fails, the coroutine waits one frame and ends without setting nState.
    /// </summary>
    IEnumerator Fire(float _during) {
        if(!IsAttackableState()) {
            yield return null;
            procCurrPattern = null;
            yield break;
        }
        info.nState = 2;
        GetComponent<Animator>().SetBool("att", true);
        SoundManager.Instance.Play("sfx_mon_spin_01");

        // The first arm leaves from the child named Weapon and the second, 0.7 seconds later, from
        // Weapon (1); both get velocity vDir × 5.04.
        var obj = Bullets.Alloc();
        if(obj) {
            obj.GetComponent<StoneGolemArmBulletCtrl>().Pool = Bullets;
            obj.GetComponent<StoneGolemArmBulletCtrl>().Owner = gameObject;
            var vCenter          = transform.Find("Weapon").position;
            obj.transform.position = vCenter;
            obj.transform.rotation = transform.rotation;
            obj.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
        }
        yield return new WaitForSeconds(0.7f);

        var obj2 = Bullets.Alloc();
        if(obj2) {
            obj2.GetComponent<StoneGolemArmBulletCtrl>().Pool = Bullets;
            obj2.GetComponent<StoneGolemArmBulletCtrl>().Owner = gameObject;
            var vCenter = transform.Find("Weapon (1)").position;
            obj2.transform.position = vCenter;
            obj2.transform.rotation = transform.rotation;
            obj2.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
        }
        yield return null;
        // Reset one frame after the second throw, which lets CheckArcState choose again.
        info.nState = 0;
        GetComponent<Animator>().SetBool("att", false);

        procCurrPattern = null;
    }

    /// <summary>
    /// Fires 8 shots from _center in a fan around the direction to Target, at offsets of -30.5 + 10
    /// × i degrees, so from -30.5 to 39.5.
    /// </summary>
    IEnumerator Boom(Vector3 _center) {
        var dir = (Vector2)(Target.transform.position - _center).normalized;
        float sDeg = -30.5f;
        float slice = 10f;

        SoundManager.Instance.Play("sfx_mon_attack_dia_02");
        for(int i = 0; i < 8; ++i) {
            float deg = sDeg + slice * i;
            Vector2 vDir = (Quaternion.Euler(0, 0, deg) * dir);
            // Turns the shot direction into a 0–360 heading from the x axis, since Vector2.Angle
            // only returns 0 to 180; for example (0, -1) gives 90, so the rotation becomes 270.
            float fAng = vDir.y >= 0 ? Vector2.Angle(Vector2.right, vDir) : 360f - Vector2.Angle(Vector2.right, vDir);

            var obj = Bullet2s.Alloc();
            if(obj) {
                obj.GetComponent<BulletCtrl>().Owner = gameObject;
                obj.GetComponent<BulletCtrl>().Pool = Bullet2s;
                var vCenter          = _center;
                obj.transform.position = vCenter;
                obj.transform.rotation = Quaternion.Euler(0, 0, fAng);
                obj.GetComponent<LinearMovable>().velocity = vDir * 5.04f;
            }
        }

        yield return null;
    }
}
