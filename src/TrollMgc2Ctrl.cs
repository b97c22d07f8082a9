/*
 * Drives a troll monster that walks toward its target, backs away and casts a fan of four shots.
 * Its control flow matches StoneGolemCtrl: Init fills one bullet pool and passes CheckMcgState to
 * ComeAnim, and CheckMcgState stops procCurrPattern each frame it may choose and randomly starts
 * Fire or RunAway. nState 2 marks an attack in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class TrollMgc2Ctrl : MonsterBase {

    public override void Init() {
        info.fDefaultModeSpeed        = 0.6f;
        info.fHP = info.fMaxHP       = 2.0f;

        // This single pool, built from MyOriBullets[0], supplies every shot of Fire.
        Bullets.Init(8, MyOriBullets[0], null);
        base.Init();

        ComeAnim(StateMachine, CheckMcgState);
    }

    /// <summary>
    /// Stops the current state and each listed coroutine, then clears the list.
    /// </summary>
    public override void CancelAllState() {
        CancelCurrentState();
        foreach(var kType in liUsedCoroutines) {
            StopCoroutine(kType);
        }
        liUsedCoroutines.Clear();
    }

    /// <summary>
    /// Homing for 2.5 seconds followed by Fire for 2.5 seconds, as one entry of info.liSeq.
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
    /// Fire sets nState 2 and RunAway sets bRunAway before their first yield, which keeps the next
    /// frame's pass from stopping them. Case 0 only fires while nState is 1.
    /// </summary>
    IEnumerator CheckMcgState() {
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
    /// Sets nState to 1 before moving, which makes the Fire branch of CheckMcgState possible, then
    /// advances by vDir × fRunSpeed × Time.deltaTime each frame.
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
    /// Reverses along -vDir only when detected at the start; bRunAway is cleared at the end either
    /// way.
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
    /// If IsAttackableState fails, the coroutine ends after one frame without attacking.
    /// </summary>
    IEnumerator Fire(float _during) {
        if(!IsAttackableState()) {
            yield return null;
            procCurrPattern = null;
            yield break;
        }
        info.nState = 2;
        GetComponent<Animator>().SetBool("att", true);
        SoundManager.Instance.Play("sfx_mon_attack_one_02");

        // Four shots at -60, -30, 0 and 30 degrees from vDir, all from the troll's own position at
        // speed 5.04.
        float slice = 30f;
        float sDeg = -slice * 2f;
        for(int i = 0; i < 4; ++i) {
            var obj = Bullets.Alloc();
            float deg = sDeg + slice * i;
            if(obj) {
                obj.GetComponent<BulletCtrl>().Pool = Bullets;
                obj.GetComponent<BulletCtrl>().Owner = gameObject;
                obj.transform.position          = transform.position;
                obj.transform.rotation = transform.rotation;
                // Rotating vDir about z sets the aim, while the shot objects keep the troll's own
                // rotation.
                obj.GetComponent<LinearMovable>().velocity = (Vector2)(Quaternion.Euler(0, 0, deg) * info.vDir * 5.04f);
            }
        }
        yield return null;
        // One frame after the volley the attack state ends, letting CheckMcgState pick again.
        info.nState = 0;
        GetComponent<Animator>().SetBool("att", false);

        procCurrPattern = null;
    }
}
