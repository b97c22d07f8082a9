/*
 * Controls a monster that homes toward the player and throws a hook taken from its child Weapon
 * object. Init sets its stats and hands StateMachine and CheckWrrState to ComeAnim, and the
 * StateMachine override first wires up the child ChargeUI. CheckWrrState starts ThrowHook whenever
 * the player is detected in FREE state with no charge underway. ThrowHook then runs a timed
 * warning, an animation and a short collider window. BerserkersHook calls StopState when a pull
 * ends, and Hooking and Attacking restart the monster with a recoil or melee pattern. All of these
 * share procCurrPattern and info's nState, bHumming and bCharged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class BerserkerZombieCtrl : MonsterBase
{
    /// <summary>
    /// Charge warning UI child, looked up only while still null, on a StateMachine call.
    /// </summary>
    GameObject ui;

    /// <summary>
    /// 초기화 함수
    /// </summary>
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 2f;
        // 기본 코루틴 효과 종료
        base.Init();
        // 고유 코루틴 시작
        ComeAnim(new Func<IEnumerator>[] { StateMachine, CheckWrrState });
    }

    public override void CancelAllState()
    {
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
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liAddItem = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        // Cycle: home for 1.5s, then throw the hook with 4.5s.
        liAddItem.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 1.5f));
        liAddItem.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(ThrowHook), 4.5f));
        info.liSeq.Add(liAddItem);
    }

    /// <summary>
    /// Prefab에서 설정된 enum값을 기준으로 실제 값을 넣어주는 함수
    /// </summary>
    protected override void ApplyData() { }


    protected override IEnumerator StateMachine()
    {
        // StateMachine is not an iterator here, so this lookup runs as soon as the method is
        // called, before the base enumerator is returned and stepped.
        if (ui == null)
        {
            ui = transform.Find("ChargeUI").gameObject;
            ui.GetComponent<ChargeUIAnim>().Init();
        }

        return base.StateMachine();
    }

    /// <summary>
    /// 몬스터의 공격을 지속적으로 체크하는 코루틴
    /// </summary>
    IEnumerator CheckWrrState()
    {
        while (true)
        {
            // ThrowHook sets bCharged before its first yield once it passes the attack check, so
            // the throw is not restarted every frame. bCharged stays true until the throw finishes
            // or IdleAnim resets it.
            if (info.bDetected && info.nState == (int)M_STATE.FREE && !info.bCharged)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                // 플레이어를 감지하면 갈고리 발사
                procCurrPattern = StartCoroutine(ThrowHook(4.5f));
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
        // Clears any leftover charge flag and turns homing back on before moving.
        info.bCharged = false;
        info.bHumming = true;
        while (timer < _during)
        {
            if (info.bHumming)
            {
                transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * UnityEngine.Time.deltaTime);
            }
            timer += UnityEngine.Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    /// <summary>
    /// 근접 공격
    /// </summary>
    IEnumerator Attack(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = (int)M_STATE.ATTACK;
            // Holds the att2 animation flag for 0.41s with the state at ATTACK, then returns to
            // FREE.
            GetComponent<Animator>().SetBool("att2", true);
            yield return new WaitForSeconds(0.41f);
            GetComponent<Animator>().SetBool("att2", false);
            info.nState = (int)M_STATE.FREE;
        }
        procCurrPattern = null;
    }

    /// <summary>
    /// Warning shown before a throw. It runs as its own coroutine and is not stored in
    /// procCurrPattern, so StopState does not cancel it.
    /// </summary>
    IEnumerator Caution()
    {
        if (ui)
        {
            if(Target != null)
                ui.GetComponent<ChargeUIAnim>().fDist = Vector2.Distance(transform.position, Target.transform.position) * 1.5f;
            ui.GetComponent<ChargeUIAnim>().Fire();

            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// 갈고리 발사
    /// </summary>
    IEnumerator ThrowHook(float _during)
    {
        if(!IsAttackableState())
        {
            yield return null;
            procCurrPattern = null;
        }
        else
        {
            // Timeline: 1s warning, 0.35s windup, 0.03s hit window, 0.57s follow-through and 0.5s
            // recovery, 2.45s in all. bCharged blocks CheckWrrState and homing stays off
            // throughout.
            info.nState = (int)M_STATE.FREE;
            GameObject hook = transform.Find("Weapon").gameObject;
            info.bCharged = true;
            info.bHumming = false;

            StartCoroutine(Caution());
            yield return new WaitForSeconds(1f);
            // Resets the hook's targets and any running pull, and disables its collider so it
            // cannot hit during the windup.
            hook.GetComponent<BerserkersHook>().Init();
            hook.GetComponent<CircleCollider2D>().enabled = false;
            GetComponent<Animator>().SetBool("att4", true);
            yield return new WaitForSeconds(0.35f);
            SoundManager.Instance.Play("sfx_mon_attack_chain_01");
            // The collider is live from here on, while the state stays ATTACK for only 0.03s.
            info.nState = (int)M_STATE.ATTACK;
            hook.GetComponent<CircleCollider2D>().enabled = true;
            yield return new WaitForSeconds(0.03f);
            info.nState = (int)M_STATE.FREE;
            SoundManager.Instance.Play("sfx_mon_attack_chain_01");

            yield return new WaitForSeconds(0.57f);
            GetComponent<Animator>().SetBool("att4", false);
            yield return new WaitForSeconds(0.5f);
            info.bCharged = false;
            info.bHumming = true;
            procCurrPattern = null;
        }
    }

    /// <summary>
    /// 갈고리에 플레이어가 걸렸을 때의 회수 애니메이션 패턴
    /// </summary>
    IEnumerator BackHook(float _during)
    {
        // The 0.28s att3 recoil matches the 0.28s pull in BerserkersHook.
        info.nState = (int)M_STATE.ATTACK;
        info.bHumming = false;
        GetComponent<Animator>().SetBool("att3", true);
        yield return new WaitForSeconds(0.28f);
        GetComponent<Animator>().SetBool("att3", false);
        info.bHumming = true;
        info.nState = (int)M_STATE.FREE;
        procCurrPattern = null;
    }

    /// <summary>
    /// 애니메이션 Kill 외부 함수
    /// </summary>
    public void IdleAnim()
    {
        // Clears att1 through attN, where N is the Animator's parameter count; with 4 parameters
        // that means att1 to att4. It also resets the state to FREE, turns homing on and clears
        // the charge.
        int iAnimParamCount = GetComponent<Animator>().parameterCount;
        info.nState = (int)M_STATE.FREE;
        info.bHumming = true;
        info.bCharged = false;
        for (int i = 0; i < iAnimParamCount;++i)
        {
            GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
        }
    }

    /// <summary>
    /// 갈고리 후퇴 시작 함수
    /// </summary>
    public void Hooking()
    {
        IdleAnim();
        // Any running pattern is stopped before the recoil starts, so procCurrPattern refers to a
        // single pattern.
        if (procCurrPattern != null)
        {
            StopCoroutine(procCurrPattern);
        }
        procCurrPattern = StartCoroutine(BackHook(0));
    }

    /// <summary>
    ///  몬스터 공격 시작 함수
    /// </summary>
    public void Attacking()
    {
        // Resets the animation flags so that att2 starts from a clean animator.
        IdleAnim();
        if (procCurrPattern != null)
        {
            StopCoroutine(procCurrPattern);
        }
        procCurrPattern = StartCoroutine(Attack(1));
    }

    /// <summary>
    /// 외부 강제 코루틴 종료 함수
    /// </summary>
    public void StopState()
    {
        // Called by BerserkersHook when a pull ends. It resets the flags and stops the pattern
        // without starting another.
        IdleAnim();
        if (procCurrPattern != null)
        {
            StopCoroutine(procCurrPattern);
        }
        procCurrPattern = null;
    }

}
