/*
 * Drives a monster that alternates between fleeing and firing a line of five bullets that launch
 * one by one, in random order, along its facing. Init fills a pool of 20 bullets and hands
 * CheckMcgState to ComeAnim. The checker picks Fire or RunAway on each frame it may interrupt. The
 * patterns share info.nState, info.bRunAway and procCurrPattern, and each pattern clears
 * procCurrPattern when it ends.
 */
using System.Collections;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class SpecterMgcCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 2f;

        Bullets.Init(20, MyOriBullets[0]);

        base.Init();

        ComeAnim(StateMachine, CheckMcgState);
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
        sub.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
        info.liSeq.Add(sub);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckMcgState()
    {
        while (true)
        {
            // A running Fire (ATTACK) or RunAway (bRunAway) is left alone. Anything else is
            // stopped before the 50/50 roll of Random.Range(0, 2), whose upper bound is exclusive.
            if (info.bDetected && !info.bRunAway && info.nState != (int)STATE.ATTACK)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                switch (Random.Range(0, 2))
                {
                    case 0:
                        if (info.nState == (int)STATE.MOVING)
                            procCurrPattern = StartCoroutine(Fire(2.5f));
                        break;
                    case 1:
                        if (!info.bRunAway)
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        break;
                }
            }

            yield return null;
        }

    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        info.nState = (int)STATE.MOVING;
        info.bRunAway = false;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);

            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    /// <summary>
    /// Moves along -vDir at fRunSpeed for _during seconds while bRunAway keeps the checker out. It
    /// clears bRunAway on every exit, even when nothing moved.
    /// </summary>
    IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0f;

            info.bRunAway = true;
            info.nState = (int)STATE.MOVING;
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
            yield return null; // notice not attackable
            procCurrPattern = null;
            yield break;
        }

        info.nState = (int)STATE.ATTACK;
        // A five-point line at x = 0.1 spanning y from 1.5 to -1.5. Rotated by the facing angle it
        // stands across vDir; for vDir (1, 0) it is vertical just in front of the monster.
        Vector3[] line = new Vector3[] {
        new Vector3(0.1f, 1.5f, 0.0f),
        new Vector3(0.1f, 0.5f, 0.0f),
        new Vector3(0.1f, 0.0f, 0.0f),
        new Vector3(0.1f, -0.5f, 0.0f),
        new Vector3(0.1f, -1.5f, 0.0f),
        };

        // Pause after each launch, each random in [0.1, 0.15] s, so the five launches take about
        // 0.5 to 0.75 s.
        float[] timer = new float[] {
        Random.Range(0.1f, 0.15f),
        Random.Range(0.1f, 0.15f),
        Random.Range(0.1f, 0.15f),
        Random.Range(0.1f, 0.15f),
        Random.Range(0.1f, 0.15f)
        };

        var liIdx = new System.Collections.Generic.List<int> { 0, 1, 2, 3, 4 };
        var liObj = new System.Collections.Generic.List<GameObject>();
        // Shuffled launch order; liIdx[i] picks both the bullet in liObj and its pause.
        AppData.RandomShuffle.ShuffleList<int>(ref liIdx);

        // bHumming is off during the attack and turned back on when Fire finishes.
        info.bHumming = false;
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(1f);
        GetComponent<Animator>().SetBool("att", false);
        {
            // Facing angle in [0, 360). Downward directions map to 360 minus Vector2.Angle, so
            // vDir (0, -1) gives 270.
            float ori = (info.vDir.y < 0) ? 360.0f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);
            float s = Mathf.Sin(ori * Mathf.Deg2Rad);
            float c = Mathf.Cos(ori * Mathf.Deg2Rad);
            Vector3 center = gameObject.transform.position;
            Vector2 dir = info.vDir.normalized;
            for (int i = 0; i < 5; i++)
            {
                float dx = c * line[i].x - s * line[i].y;
                float dy = s * line[i].x + c * line[i].y;
                Vector3 add = new Vector3(dx, dy, 0.0f);

                GameObject obj = Bullets.Alloc();
                if (obj)
                {
                    BulletCtrl ctrl = obj.GetComponent<BulletCtrl>();
                    ctrl.Owner = this.gameObject;
                    ctrl.Pool = Bullets;

                    obj.transform.position = center + add;
                    obj.transform.rotation = transform.rotation;

                    liObj.Add(obj);
                }
            }
        }
        // The bullets sit in place for 0.5 s before any of them moves.
        yield return new WaitForSeconds(0.5f);
        SoundManager.Instance.Play("sfx_mon_attack_dia_01");
        for (int i = 0; i < 5; i++)
        {
            int idx = liIdx[i];
            GameObject obj = liObj[idx];
            // Heading is recomputed at each launch, so each bullet follows vDir as it is at that
            // moment, at vDir times 5.04.
            float deg = (info.vDir.y < 0) ? 360.0f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);
            // Unity's bool test on a GameObject is also false for a destroyed object, so a bullet
            // removed during the waits is skipped.
            if (obj)
            {
                obj.transform.rotation = Quaternion.Euler(0, 0, deg);

                LinearMovable lm = obj.GetComponent<LinearMovable>();
                lm.velocity = info.vDir * 5.04f;
            }

            yield return new WaitForSeconds(timer[idx]);
        }


        // ATTACK lasts for the 1 s wind-up, the 0.5 s hold and the launches, about 2.0 to 2.25 s
        // in all.
        info.bHumming = true;
        info.nState = (int)STATE.IDLE;
        procCurrPattern = null;
    }
}
