/*
 * Small monster that alternates drifting toward its target with firing a five-way ring of razor
 * projectiles, and, once detected, randomly fires or backs away. Init sets its stats, prepares the
 * bullet pool and hands StateMachine and CheckMcgState to ComeAnim. The data sequence pairs
 * TargetHomming with Fire; procCurrPattern holds whichever pattern coroutine is running, and each
 * pattern clears it on exit so another can start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SeerCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 6f;

        // Five objects cover the five razors that Fire spawns at once.
        Bullets.Init(5, MyOriBullets[0]);
        base.Init();
        ComeAnim(new System.Func<IEnumerator>(StateMachine), new System.Func<IEnumerator>(CheckMcgState));
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine c in liUsedCoroutines)
            StopCoroutine(c);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> parts = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        parts.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        // 4.5 matches the duration CheckMcgState passes to Fire directly.
        parts.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 4.5f));
        info.liSeq.Add(parts);
    }

    protected override void ApplyData()
    {
        
    }

    IEnumerator CheckMcgState()
    {
        while (true)
        {
            // While detected, not attacking and not retreating, any running pattern is replaced by
            // a coin flip; Fire sets ATT and RunAway sets bRunAway before their first yield, which
            // closes this check until they finish.
            if (info.bDetected && info.nState != (int)MonsterInfo.State.ATT && !info.bRunAway)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                switch (Random.Range(0,2))
                {
                    case 0:
                        // Fire starts only from Chase; otherwise nothing starts and the flip
                        // repeats next frame.
                        if (info.nState == (int)MonsterInfo.State.Chase)
                            procCurrPattern = StartCoroutine(Fire(4.5f));
                        break;
                    case 1:
                        if(!info.bRunAway)
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        break;
                }
            }
            yield return null;
        }
    }


    IEnumerator TargetHomming(float _during)
    {
        float timer= 0f;
        info.nState = (int)MonsterInfo.State.Chase;
        info.bRunAway = false;
        info.fRunSpeed = info.fDefaultModeSpeed;
        // Movement happens only while bHumming is set; otherwise the pattern ends at once without
        // waiting.
        if (info.bHumming)
        {
            Bullets.AllFree();
            while (timer < _during)
            {
                transform.position += (Vector3)((info.vDir * info.fRunSpeed) * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
        procCurrPattern = null;
    }
    IEnumerator RunAway(float _during)
    {
        if (info.bDetected && info.nState != (int)MonsterInfo.State.ATT)
        {
            Bullets.AllFree();
            float timer = 0f;
            info.bRunAway = true;
            info.nState = (int)MonsterInfo.State.Chase;
            while (timer < _during)
            {
                // Moves against vDir, away from the target; at the default speed of 0.65, 1.5 s
                // covers about 0.98 units.
                transform.position += (Vector3)((-info.vDir * info.fRunSpeed) * Time.deltaTime);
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
        }
        else
        {
            info.nState = (int)MonsterInfo.State.ATT;
            info.fRunSpeed = 0f;
            GetComponent<Animator>().SetBool("att", true);
            Bullets.AllFree();
            Vector2 dir = info.vDir;
            // vDir's angle counter-clockwise from +x in the range 0 to 360; e.g. (0,-1) gives 360
            // - 90 = 270.
            float ori = dir.y < 0f ? 360f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
            // 72 degrees apart, so the five razors form an even star starting at the facing
            // direction.
            float slice = 360f / 5f;
            for (int i = 0; i < 5; ++i)
            {
                var obj = Bullets.Alloc();
                if (obj)
                {
                    obj.GetComponent<BeholderRasorCtrl>().Pool = Bullets;
                    obj.GetComponent<BeholderRasorCtrl>().Owner = gameObject;
                    obj.transform.position = transform.position;
                    obj.transform.rotation = Quaternion.Euler(0f, 0f, ori + slice * i);
                    obj.GetComponent<BeholderRasorCtrl>().Init(true, true);
                }    
            }
            // The razors stay out for _during seconds, then are freed and speed, state and
            // animation are restored.
            yield return new WaitForSeconds(_during);
            Bullets.AllFree();
            info.fRunSpeed = info.fDefaultModeSpeed;
            info.nState = (int)MonsterInfo.State.Idle;
            GetComponent<Animator>().SetBool("att", false);
        }
        procCurrPattern = null;
    }

}
