using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 수정된 드래곤프레이어의 모션을 적용한 몬스터(예정)
/// </summary>
public class DragonPrayerCtrl : MonsterBase
{
    /// <summary>
    /// Stats and the bullet pool are set before base.Init(). The pool holds 16 copies of
    /// MyOriBullets[0], and that count also sets how many shots Attack2 fires.
    /// </summary>
    public override void Init()
    { //기본 체력, 기본 이동 속도 할당
        info.fDefaultModeSpeed = 1.5f;
        info.fHP = info.fMaxHP = 80f;
        // 풀 초기화
        Bullets.Init(16, MyOriBullets[0]);
        base.Init();
        //상태기계 옵셔널 메소드 추가
        ComeAnim(new System.Func<IEnumerator>[] {
            StateMachine, CheckPrayerState
        });
    }

    public override void CancelAllState()
    {
        //현재 몬스터의 패턴을 모두 끊음
        CancelCurrentState();
        foreach (Coroutine em in liUsedCoroutines)
            StopCoroutine(em);
        liUsedCoroutines.Clear();
    }
    protected override void MakeMonstersSequence()
    {
        //플레이어를 감지하는 몬스터의패턴
        List<KeyValuePair<MonsterPattern, float>> Sequence1 = new List<KeyValuePair<MonsterPattern, float>>();
        Sequence1.Add(new KeyValuePair<MonsterPattern, float>(this.TargetHomming, 2.5f));
        Sequence1.Add(new KeyValuePair<MonsterPattern, float>(this.Attack2, 2.5f));
        info.liSeq.Add(Sequence1);
    }

    protected override void ApplyData()
    {
        // 데이터 적용
    }

    //플레이어를 감지했을 때 사용하는 패턴 셔플
    private IEnumerator CheckPrayerState()
    {
        for (; ; ) //플레이어의 감지 상황에 따라 다른 두 가지 상태로 나뉨
        {
            // This runs every frame while the player is detected, the monster is not attacking and
            // not fleeing. Any running pattern is stopped and replaced by a coin flip.
            if (info.bDetected && !info.bRunAway && info.nState != (int)E_MState.att) {
                if (procCurrPattern != null) { StopCoroutine(procCurrPattern); procCurrPattern = null; }
                switch(UnityEngine.Random.Range(0, 2))
                {
                    case 0: //0으로 분기되었을 경우
                        //뽑은 상태가 패턴 사용 가능한 상태일 때
                        if(info.nState == (int)E_MState.run)
                        { //메소드를 함수 포인터에 저장하여 대기 상태에 추가
                            // The attack starts only from the run state. In any other state, case
                            // 0 leaves no pattern running this frame.
                            procCurrPattern = StartCoroutine(Attack2(2.5f));
                        }
                        break;
                    case 1:
                        {
                            if (!info.bRunAway)
                            {
                                procCurrPattern = StartCoroutine(RunAway(1.5f));
                            }
                        }
                        break;
                }
            }
            yield return null;
        }
    }

    //몬스터가 플레이어를 추적하는 패턴
    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;

        info.nState = (int)E_MState.run;
        info.bRunAway = false;

        while (timer < _during)
        {
            // The monster moves along vDir at fRunSpeed units per second, scaled by frame time.
            transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }
    //몬스터가 도망가는 패턴
    private IEnumerator RunAway(float _during)
    {
        if (info.bDetected) //플레이어를 감지했을 때
        {//상태는 움직이는 상태
            float timer = 0f;
            info.bRunAway = true;
            info.nState = (int)E_MState.run;
            //도망가는 상태기계가 동작할 때 몬스터 이동
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir) * info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }
        // bRunAway is cleared even when the player was not detected and no movement happened.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    private IEnumerator Attack2(float _during)
    {
        // When attacking is not allowed, the pattern waits one frame, clears procCurrPattern and
        // ends.
        if (!IsAttackableState()) { yield return null; procCurrPattern = null; yield break; }

        // While nState is att, CheckPrayerState starts no other pattern.
        info.nState = (int)E_MState.att;

        //기본 공격 시작 전 애니메이터의 파라미터 전환
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(1f);
        GetComponent<Animator>().SetBool("att", false);

        float timer = 0f;
        float mtimer = _during;
        // There is one shot per slice. With _during 2.5 and 16 bullets, a shot goes out every
        // 0.15625 seconds.
        float tslice = mtimer / Bullets.Count;

        // Every bullet is returned to the pool before the volley so Alloc can hand them out again.
        Bullets.AllFree();

        SoundManager.Instance.Play("sfx_mon_attack_one_01");

        while (timer < mtimer)
        {//불렛을 일정 간격으로 플레이어 방향으로 발사
            GameObject bullet = Bullets.Alloc();
            // When Alloc returns nothing the shot is skipped, but the wait and the timer still
            // advance.
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.transform.position = transform.position;
                // vDir is read per shot, so later shots follow the direction at that moment.
                bullet.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
            }
            yield return new WaitForSeconds(tslice);
            timer += tslice;
        }
        //발사가 끝나면 원래의 상태로 복귀하며 패턴 종료
        yield return new WaitForSeconds(1f);
        // The state goes back to idle only here, after a 1 second pause that follows the last
        // shot.
        info.nState = (int)E_MState.idle;
        procCurrPattern = null;
    }
}
