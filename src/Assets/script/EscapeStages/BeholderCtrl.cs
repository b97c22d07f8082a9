/*
 * Controls a monster with a wander, idle, home and fire cycle that reacts to detection by firing
 * or retreating, shooting a single pooled laser along its own rotation. Init sets its stats and a
 * one-entry laser pool, then hands StateMachine and CheckMgcState to ComeAnim. Patterns coordinate
 * through procCurrPattern, which each one sets to null on exit. They also share info's nState,
 * bRunAway, bHumming, fRunSpeed and vDir.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class BeholderCtrl : MonsterBase
{
    /// <summary>
    /// 초기화 함수
    /// </summary>
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 6;
        // One pooled laser is enough, since Fire allocates exactly one per attack and frees it
        // afterwards.
        Bullets.Init(1, MyOriBullets[(int)M_BULLETS.LASER_RASOR]);
        // 기본 코루틴 효과 종료
        base.Init();
        // 고유 코루틴 시작
        ComeAnim(new Func<IEnumerator>[] { StateMachine, CheckMgcState });
    }

    public override void CancelAllState()
    {
        // Stops the current pattern, then every coroutine in liUsedCoroutines, and clears the
        // list.
        CancelCurrentState();
        // 사용중인 모든 코루틴 종료
        foreach (Coroutine c in liUsedCoroutines)
        {
            StopCoroutine(c);
        }
        liUsedCoroutines.Clear();
    }

    /// <summary>
    /// 몬스터의 행동 순서와 행동을 수행할 시간을 만드는 함수
    /// </summary>
    protected override void MakeMonstersSequence()
    {
        // One cycle of patterns with their times: wander 5s, idle 2s, home 5s, fire 4.5s.
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liAddItem = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        liAddItem.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(WaRiGaRi), 5f));
        liAddItem.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), 2f));
        liAddItem.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 5f));
        liAddItem.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 4.5f));
        info.liSeq.Add(liAddItem);
    }

    /// <summary>
    /// Prefab에서 설정된 enum값을 기준으로 실제 값을 넣어주는 함수
    /// </summary>
    protected override void ApplyData() { }

    /// <summary>
    /// 몬스터의 상태가 변경되는지 지속적으로 체크하는 코루틴
    /// </summary>
    IEnumerator CheckMgcState()
    {
        while (true)
        {
            // Each frame, while the player is detected and the monster is neither attacking nor
            // retreating, the current pattern is stopped and a reaction is rolled.
            if (info.bDetected && info.nState != (int)M_STATE.ATTACK && info.bRunAway == false)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                // Yields 0 or 1. Firing needs FREE, so a roll of 0 from any other state starts
                // nothing and the next frame rolls again. Fire sets ATTACK and RunAway sets
                // bRunAway before their first yield, which ends the rerolling.
                switch (UnityEngine.Random.Range(0, 2))
                {
                    case 0:
                        if (info.nState == (int)M_STATE.FREE)
                            procCurrPattern = StartCoroutine(Fire(4.5f));
                        break;
                    case 1: 
                        if (info.bRunAway == false)
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        break;
                    default:
                        break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// 몬스터가 플레이어의 위치를 추적하는 패턴
    /// </summary>
    IEnumerator TargetHomming(float _during)
    {
        float timer = 0;
        info.nState = (int)M_STATE.FREE;
        info.bRunAway = false;
        // Homing is skipped while bHumming is false, as it is during an attack.
        if (info.bHumming)
        {
            Bullets.AllFree();

            while (timer < _during)
            {
                // Moves along vDir by fRunSpeed times deltaTime each frame.
                transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * UnityEngine.Time.deltaTime);
                timer += UnityEngine.Time.deltaTime;
                yield return null;
            }
        }
        procCurrPattern = null;
    }

    /// <summary>
    /// 상태는 자유롭지만 조금 더 멍청하게 랜덤 한 방향으로 움직이는 행동
    /// </summary>
    IEnumerator WaRiGaRi(float _during)
    {
        // Frees any laser left over from an earlier attack before wandering.
        Bullets.AllFree();

        float timer = 0;
        // Random heading made by rotating Vector2.right by 0 to 360 degrees. At an fRunSpeed of
        // 0.65 over 5s, the monster drifts about 3.25 units.
        info.vDir = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f)) * Vector2.right;
        info.vDir.Normalize();
        info.nState = (int)M_STATE.FREE;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * UnityEngine.Time.deltaTime);
            timer += UnityEngine.Time.deltaTime;
            yield return null;
        }
        
        procCurrPattern = null;
    }

    /// <summary>
    /// 플레이어의 반대 방향으로 후퇴
    /// </summary>
    IEnumerator RunAway(float _during)
    {
        // bRunAway is cleared on exit even when the retreat was skipped.
        if(info.bDetected && info.nState != (int)M_STATE.ATTACK)
        { 
            Bullets.AllFree();
            float timer = 0;
            info.bRunAway = true;
            info.nState = (int)M_STATE.FREE;
            while (timer < _during)
            {
                // Backs off opposite to vDir for _during seconds.
                transform.position += (Vector3)(-info.vDir * (float)info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    /// <summary>
    /// 바라보는 방향으로 레이저를 발사하는 공격
    /// </summary>
    IEnumerator Fire(float _during)
    {
        // When not attackable, the pattern waits one frame and ends without changing state.
        if (!IsAttackableState())
        {
            yield return null;
        }
        else { 
            info.nState = (int)M_STATE.ATTACK;
            // Speed 0 and bHumming false hold the monster still while the laser is out.
            info.fRunSpeed = 0;
            GameObject ma = Bullets.Alloc();
            info.bHumming = false;
            if (ma)
            {
                ma.GetComponent<BeholderRasorCtrl>().Pool = Bullets;
                ma.GetComponent<BeholderRasorCtrl>().Owner = gameObject;
                ma.transform.position = transform.position;
                // The laser copies the monster's transform rotation rather than vDir.
                ma.transform.rotation = transform.rotation;
                ma.GetComponent<BeholderRasorCtrl>().Init(false, false);
            }

            // 몬스터 공격 모션 시 시간 딜레이
            yield return new WaitForSeconds(_during);
            // Returns the laser after _during and restores speed and homing. The state is left
            // NORMAL rather than FREE, so CheckMgcState cannot fire again straight away.
            Bullets.AllFree();
            info.fRunSpeed = info.fDefaultModeSpeed;
            info.bHumming = true;
            info.nState = (int)M_STATE.NORMAL;
        }
        procCurrPattern = null;
    }
}
