/*
 * Bee monster that homes, flees or fires a spinning flower bullet which throws rings of eight
 * smaller bullets every second. CheckArcState runs each frame; when the bee is detected and
 * neither fleeing nor attacking, it stops the current pattern and starts Fire or RunAway.
 * procCurrPattern, info.nState and info.bRunAway therefore decide when the next roll happens. Fire
 * keeps the Flower handle in procFlower so CheckArcState can stop the rings once the flower
 * bullet's slot is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BigBee2Ctrl : MonsterBase {
    Coroutine procFlower = null;
    ObjectPool fla = new ObjectPool();
    public override void Init() {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 6f;
        // One-slot pool, so only one flower bullet is out at a time, and slot 0 is what
        // CheckArcState checks; fla gets 3 * 8 = 24, three of Flower's eight-bullet rings.
        Bullets.Init(1, MyOriBullets[0]);
        StartCoroutine(fla.InitAsync(3 * 8, 3 * 8, MyOriBullets[1]));
        base.Init();
        ComeAnim(StateMachine, CheckArcState);
    }

    public override void CancelAllState() {
        CancelCurrentState();
        foreach (Coroutine _ in liUsedCoroutines) {
            StopCoroutine(_);
        }
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie() {
        Bullets.AllFree();
        fla.AllFree();
    }

    /// <summary>
    /// Fixed single sequence of 2.5 s homing followed by a 1.5 s Fire.
    /// </summary>
    protected override void MakeMonstersSequence() {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> act = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        act.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
        act.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 1.5f));
        info.liSeq.Add(act);
    }

    protected override void ApplyData() {

    }
    IEnumerator CheckArcState() {
        while (true) {
            if (info.bDetected && !info.bRunAway && info.nState != (int)MonsterState.Attack) {
                if (procCurrPattern != null) {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                // Integer Range(0, 2) returns 0 or 1. Case 0 starts Fire only in Move state;
                // otherwise nothing runs this frame and the roll repeats next frame.
                switch (UnityEngine.Random.Range(0, 2)) {
                    case 0:
                        if (info.nState == (int)MonsterState.Move) {
                            procCurrPattern = StartCoroutine(Fire(1.5f));
                        }
                        break;
                    case 1:
                        if (!info.bRunAway) {
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        }
                        break;
                }

            }
            // Stops the ring emitter once the flower bullet's pool slot is no longer active.
            if (procFlower != null) { if (!Bullets.IsActive(0)) { StopCoroutine(procFlower); } }
            yield return null;
        }
    }
    IEnumerator TargetHomming(float _during) {
        float timer = 0;
        info.nState = (int)MonsterState.Move;
        info.bRunAway = false;
        while (timer < _during) {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during) {
        if (info.bDetected) {
            float timer = 0;
            info.bRunAway = true;
            info.nState = (int)MonsterState.Move;
            while (timer < _during) {
                transform.position -= (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
        // Cleared at the end even when the bee was not detected and did not move.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during) {
        // On failure, waits one frame and clears procCurrPattern without touching nState.
        if (!IsAttackableState()) {
            yield return null;
            procCurrPattern = null;
            yield break;
        }
        info.nState = (int)MonsterState.Attack;
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(0.2f);
        GameObject b = Bullets.Alloc();
        if (b) {
            b.GetComponent<BigBeeBullet2Ctrl>().Pool = Bullets;
            b.GetComponent<BigBeeBullet2Ctrl>().Owner = gameObject;
            b.transform.position = transform.Find("Weapon").position;
            b.transform.rotation = transform.rotation;
            b.GetComponent<Rigidbody2D>().angularVelocity = 360;
            // The flower moves at 3 * 1.68 = 5.04 times vDir and spins 360 degrees per second,
            // which turns each following ring.
            b.GetComponent<LinearMovable>().velocity = (info.vDir * 3 * 1.68f);
            procFlower = StartCoroutine(Flower(b));
        }
        yield return null;
        info.nState = (int)MonsterState.Idle;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }
    /// <summary>
    /// Has no exit of its own. Every second, while _b still refers to a live object, it emits eight
    /// bullets 45 degrees apart, offset by the flower's rotation, at speed 1.5 * 2.8 = 4.2.
    /// Rotation 10 gives 10, 55, ... 325.
    /// </summary>
    IEnumerator Flower(GameObject _b) {
        while (true) {
            yield return new WaitForSeconds(1.0f);
            if (_b) {
                float slice = 45;
                SoundManager.Instance.Play("sfx_mon_attack_one_01");
                for (int i = 0; i < 8; i++) {
                    GameObject bullet = fla.Alloc();
                    if (bullet) {
                        float nAngle = (slice * i) + _b.GetComponent<Rigidbody2D>().rotation;
                        Vector2 vDir = (Quaternion.Euler(0, 0, nAngle) * Vector2.right).normalized;
                        bullet.GetComponent<BigBeeBullet3Ctrl>().Owner = gameObject;
                        bullet.GetComponent<BigBeeBullet3Ctrl>().Pool = fla;
                        bullet.transform.position = _b.transform.position;
                        bullet.transform.rotation = Quaternion.Euler(0, 0, nAngle);
                        bullet.GetComponent<LinearMovable>().velocity = vDir * 1.5f * 2.8f;
                    }
                }
            }
        }
    }
}
