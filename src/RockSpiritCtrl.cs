/*
 * A monster that keeps a ring of eight pooled rocks around itself and throws them outward.
 * CheckMcgState starts CreateCircle whenever every liCircle slot is empty. CreateCircle places one
 * rock every 45 degrees at radius 1, at 0.1-second intervals, then starts Track, which turns the
 * ring around the monster at 180 degrees per second. When the state becomes TRACE with all eight
 * slots filled, Fire launches each rock away from the centre and empties its slot, which lets the
 * next CreateCircle begin. liCircle, procCreate and procTrack are the state these coroutines
 * share.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class RockSpiritCtrl : MonsterBase
{
    /// <summary>
    /// Eight fixed slots, with index i matching the angle 45 * i. Null marks an empty slot; slots
    /// are only assigned by index, so the length stays eight.
    /// </summary>
    List<GameObject> liCircle = new List<GameObject>(new GameObject[8]{null, null, null, null, null, null, null, null });
    Coroutine procTrack = null;
    Coroutine procCreate = null;

    public override void Init()
    {
        info.fDefaultModeSpeed = .65f;
        info.fHP = info.fMaxHP = 6f;

        Bullets.Init(8, MyOriBullets[0]);
        // Clearing procCreate lets the first check after Init start a ring.
        procCreate = null;

        base.Init();

        ComeAnim(StateMachine, CheckMcgState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        foreach (var coro in liUsedCoroutines)
        {
            StopCoroutine(coro);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        var oli = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        oli.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        info.liSeq.Add(oli);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckMcgState()
    {
        while (true)
        {
            // Both counts cover the whole list, so a ring is rebuilt only once all eight slots are
            // null and no build is running.
            if (procCreate == null && liCircle.FindAll(obj => obj == null).Count == liCircle.Count)
            {
                procCreate = StartCoroutine(CreateCircle());
            }

            if (info.nState == MonsterState.TRACE)
            {
                // Fire starts only with a complete ring. Otherwise TRACE is still turned into
                // MOVE, so the request is dropped rather than queued.
                if (liCircle.FindAll(obj => obj != null).Count >= liCircle.Count)
                {
                    if (procCurrPattern != null)
                    {
                        StopCoroutine(procCurrPattern);
                    }
                    procCurrPattern = StartCoroutine(Fire(2.5f));
                }
                info.nState = MonsterState.MOVE;
            }

            //dead
            if (info.fHP <= 0f)
            {
                // Bullets are freed on every frame in which HP is at or below zero while this loop
                // runs.
                Bullets.AllFree();
            }

            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;

        info.nState = MonsterState.MOVE;
        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0f;

            info.bRunAway = true;
            info.nState = MonsterState.MOVE;
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * (float)info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null;
            procCurrPattern = null;
            yield break;
        }

        info.nState = MonsterState.ATTACK;
        GetComponent<Animator>().SetBool("att", true);

        Vector3 center = transform.position;
        SoundManager.Instance.Play("sfx_mon_attack_one_01");
        for (int i = 0; i < 8; i++)
        {
            var go = liCircle[i];
            if (go != null)
            {
                // The direction runs from the monster's position at fire time to each rock, so the
                // rocks fly radially outward at 5.04 units per second.
                Vector2 dir = (Vector2)(go.transform.position - center).normalized;
                go.GetComponent<RockBulletCtrl>().bHitMode = true;
                go.GetComponent<LinearMovable>().velocity = dir * .504f * 10f;

                // Emptying the slot stops Track from moving this rock and counts toward the
                // all-empty test that restarts CreateCircle.
                liCircle[i] = null;
            }
        }

        yield return new WaitForSeconds(0.1f * 3f);

        info.nState = MonsterState.IDLE;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }

    IEnumerator CreateCircle()
    {
        float slice = 45f;
        Vector3 center = transform.position;

        for (int i = 0; i < 8; i++)
        {
            float deg = slice * i;
            // Worked example: i = 2 gives 90 degrees, so (cos, sin) = (0, 1), one unit above the
            // centre.
            float x = 1f * Mathf.Cos(deg * Mathf.Deg2Rad);
            float y = 1f * Mathf.Sin(deg * Mathf.Deg2Rad);
            Vector3 pos = new Vector3(x, y, 0);
            var go = Bullets.Alloc();
            if (go)
            {
                go.GetComponent<RockBulletCtrl>().Owner = gameObject;
                go.GetComponent<RockBulletCtrl>().Pool = Bullets;
                go.GetComponent<RockBulletCtrl>().bHitMode = false;
                go.transform.position = center + pos;
                go.transform.rotation = Quaternion.Euler(0f, 0f, deg);

                liCircle[i] = go;
            }

            yield return new WaitForSeconds(0.1f);

            // The centre is read again after each wait, so rocks spawned later follow the moving
            // monster.
            center = transform.position;
        }

        // Any earlier Track is stopped first, so only one coroutine positions the ring.
        if (procTrack != null)
        {
            StopCoroutine(procTrack);
        }
        procTrack = StartCoroutine(Track());
        procCreate = null;
    }

    IEnumerator Track()
    {
        float deg = 0f;
        // Base offsets are the same 45-degree unit-circle points CreateCircle used, so slot i
        // keeps its angle relative to the rotation.
        var circle = new Vector3[8] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, 
                                      Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero};

        for (int i = 0; i < 8; i++)
        {
            float slice = 45f;
            float dch = slice * i;
            float x = 1f * Mathf.Cos(dch * Mathf.Deg2Rad);
            float y = 1f * Mathf.Sin(dch * Mathf.Deg2Rad);
            circle[i] = new Vector3(x, y, 0);
        }

        while (true)
        {
            for (int i = 0; i < 8; i++)
            {
                float cs = Mathf.Cos(deg * Mathf.Deg2Rad);
                float ss = Mathf.Sin(deg * Mathf.Deg2Rad);
                // Standard 2D rotation of the base offset by deg: rotating (1, 0) by 90 degrees
                // gives (0, 1).
                Vector3 dest = new Vector3(cs * circle[i].x - ss * circle[i].y, ss * circle[i].x + cs * circle[i].y, 0);
                if (liCircle[i] != null)
                {
                    // Positions are set from the current transform every frame, so the ring moves
                    // with the monster.
                    liCircle[i].transform.position = transform.position + dest;
                }
            }
            yield return null;

            // deg grows by 180 per second; at 60 frames per second that is 3 degrees per frame.
            deg += Time.deltaTime * 180f;
        }
    }
}
