using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dragonian2Ctrl : MonsterBase
{
    ObjectPool b2 = new ObjectPool();

    /// <summary>
    /// The bullet pool is filled by a coroutine (30, 30 from MyOriBullets[0]) before base.Init(),
    /// not in place.
    /// </summary>
    public override void Init()
    { //기본 체력, 기본 이동 속도 할당
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 6f;
        // 풀 초기화
        StartCoroutine(Bullets.InitAsync(30, 30, MyOriBullets[0]));

        // 옵셔널 상태기계 사용 시
        base.Init();
        //상태기계 옵셔널 메소드 추가
        ComeAnim(new System.Func<IEnumerator>[] {
            StateMachine, CheckMcgState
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
        Sequence1.Add(new KeyValuePair<MonsterPattern, float>(this.Fire, 2.5f));
        info.liSeq.Add(Sequence1);
    }

    protected override void ApplyData()
    {
        // 데이터 적용
    }

    //플레이어를 감지했을 때 사용하는 패턴 셔플
    private IEnumerator CheckMcgState()
    {
        for (; ; ) //플레이어의 감지 상황에 따라 다른 두 가지 상태로 나뉨
        {
            // This runs every frame while the player is detected, the monster is not attacking and
            // not fleeing. Any running pattern is stopped and replaced by a coin flip.
            if (info.bDetected && !info.bRunAway && info.nState != (int)E_MState.att) {
                if (procCurrPattern != null) { StopCoroutine(procCurrPattern); procCurrPattern = null; }
                switch (Random.Range(0, 2))
                {
                    case 0: //0으로 분기되었을 경우
                        //뽑은 상태가 패턴 사용 가능한 상태일 때
                        if (info.nState == (int)E_MState.run)
                        { //메소드를 함수 포인터에 저장하여 대기 상태에 추가
                            // Fire starts only from the run state. Otherwise case 0 leaves no
                            // pattern running this frame.
                            procCurrPattern = StartCoroutine(Fire(2.5f));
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
    //몬스터가 플레이어를 추적하는 패턴(쳐다보는 패턴)
    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        //이동 상태로 전환한 뒤 시간동안 플레이어 추적
        info.nState = (int)E_MState.run;
        info.bRunAway = false;
        while (timer < _during)
        {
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
                // The monster moves opposite to vDir for _during seconds. bRunAway stays true
                // meanwhile, which keeps CheckMcgState from interrupting.
                transform.position += (Vector3)(-info.vDir) * info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    //사방으로 바늘을 발사하는 상태기계
    private IEnumerator Fire(float _during)
    {
        // When attacking is not allowed, the pattern waits one frame, clears procCurrPattern and
        // ends.
        if (!IsAttackableState()) { yield return null; procCurrPattern = null; yield break; }
        //공격상태로 전환
        info.nState = (int)E_MState.att;
        //기본 공격 상태 시작전 미리 공격중 상태의 애니메이터 파라미터 전환
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(1f);
        //1초 후 상태를 idle로 되돌림과 동시에 미리 상태의 파라미터를 불변 상태로 전환
        info.nState = (int)E_MState.idle;
        GetComponent<Animator>().SetBool("att", false);

        List<Vector2> liV = new List<Vector2>();
        //공격 시작 전 사용 중인 불렛이 절반 이하일 때
        if (Bullets.GetUsingCount() <= (Bullets.Count/2))
        {
            Bullets.AllFree();

            SoundManager.Instance.Play("sfx_mon_attack_one_01");

            for (int i = 0; i < Bullets.Count; i++)
            {
                GameObject bullet = Bullets.Alloc();
                if (bullet)
                {
                    // Each bullet gets a random direction over the full circle and a drag of 1.5
                    // to 2 that slows it.
                    Vector2 dir = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)) * Vector2.right;
                    // liV holds one direction per allocated bullet, in allocation order. The
                    // second phase reads it by pool index.
                    liV.Add(dir);
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet.transform.position = transform.position;
                    bullet.GetComponent<LinearMovable>().drag = Random.Range(1.5f, 2f);
                    bullet.GetComponent<LinearMovable>().velocity = dir * 5.04f;
                }    
            }
        }
        yield return new WaitForSeconds(1.5f);
        for(int i = 0; i < Bullets.Count; i++)
        {//발사 후 1.5초 뒤에 방향을 바꾸고, 드래그 0
            GameObject bullet = Bullets.Get(i);
            // The i < liV.Count check skips bullets that got no direction in this volley.
            if(bullet && i < liV.Count)
            {
                bullet.GetComponent<LinearMovable>().drag = 0f;
                // The same direction is kept, but drag is set to 0 and the speed drops from 5.04
                // to a steady 3.53.
                bullet.GetComponent<LinearMovable>().velocity = liV[i] * 3.53f;
            }
        }
        yield return new WaitForSeconds(_during);
        procCurrPattern = null;
    }
}
