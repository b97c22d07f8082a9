using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//이전 몬스터의 방식을 한번에 사용하는 몬스터
public class DragonPrayer2Ctrl : MonsterBase
{
    private ObjectPool Bullets2 = new ObjectPool();
    public override void Init()
    { //기본 체력, 기본 이동 속도 할당
        info.fDefaultModeSpeed = 1.5f;
        info.fHP = info.fMaxHP = 80f;
        // 풀 초기화
        Bullets.Init(3, MyOriBullets[0]);
        Bullets2.Init(9, MyOriBullets[1]);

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

    public override void ActionBeforeDie()
    {
        //몬스터 죽을 때 몬스터 불렛들 초기화
        Bullets.AllFree();
        Bullets2.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        //플레이어를 감지하는 몬스터의패턴
        List<KeyValuePair<MonsterPattern, float>> Sequence1 = new List<KeyValuePair<MonsterPattern, float>>();
        // One sequence: home for 2.5 s, then Attack2.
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
            // Runs every frame while detected, not fleeing and not attacking. The current pattern
            // is stopped, then one is picked at random. Attack2 sets att and RunAway sets bRunAway
            // in their first frame, which closes this guard.
            if (info.bDetected && !info.bRunAway && info.nState != (int)E_MState.att) {
                if (procCurrPattern != null) { StopCoroutine(procCurrPattern); procCurrPattern = null; }
                switch (Random.Range(0, 2))
                {
                    case 0: //0으로 분기되었을 경우
                        //뽑은 상태가 패턴 사용 가능한 상태일 때
                        if ((int)info.nState == (int)E_MState.run)
                        { //메소드를 함수 포인터에 저장하여 대기 상태에 추가
                            // The attack starts only from the run state. Otherwise this frame
                            // leaves no pattern running.
                            procCurrPattern = StartCoroutine(Attack2(2.5f));
                        }
                        break;
                    case 1:
                        {
                            // Already known false from the outer check, so case 1 always starts
                            // RunAway.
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
            // Moves along info.vDir at fRunSpeed units per second.
            transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }
    //몬스터가 도망가는 패턴
    private IEnumerator RunAway(float _during)
    {
        // When not detected it exits at once, still clearing the flag and the handle.
        if (info.bDetected) //플레이어를 감지했을 때
        {//상태는 움직이는 상태
            float timer = 0f;
            info.bRunAway = true;
            info.nState = (int)E_MState.run;
            //도망가는 상태기계가 동작할 때 몬스터 이동
            while (timer < _during)
            {
                // Moves opposite to vDir.
                transform.position += (Vector3)(-info.vDir) * info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    private IEnumerator Attack2(float _during)
    {
        // When not attackable, waits one frame and clears the handle so CheckPrayerState can pick
        // again.
        if (!IsAttackableState()) { yield return null; procCurrPattern = null; yield break; }

        info.nState = (int)E_MState.att;

        //기본 공격 시작 전 애니메이터의 파라미터 전환
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(1f);
        GetComponent<Animator>().SetBool("att", false);

        // Bullets still in flight from the last volley are returned before the next.
        Bullets.AllFree();
        Bullets2.AllFree();

        // Div1 runs on its own: 3 bullets after 0.5 s, then Div2 with 9 more 0.5 s later.
        StartCoroutine(this.Div1(info.vDir.normalized));

        yield return new WaitForSeconds(_during);
        // The att state lasts 1 s of windup plus _during, 3.5 s with 2.5.
        info.nState = (int)E_MState.idle;

        procCurrPattern = null;
    }

    IEnumerator Div1(Vector2 _dir)
    {   //기본 공격 total 0.5 second
        yield return new WaitForSeconds(0.5f);
        // Three bullets at -30, 0 and +30° around _dir, moving at 5.04 units/s.
        float slice = 30f;
        float sdeg = -30f;
        Vector3 center = transform.position;

        SoundManager.Instance.Play("sfx_mon_attack_dia_01");

        for(int i = 0; i < 3; i++)
        {//몬스터의 중심을 기준으로 각도를 계산해 플레이어 방향으로 불렛 발사
            float deg = sdeg + (slice * i);
            Vector2 dir = Quaternion.Euler(0f, 0f, deg) * _dir;

            float bdeg = dir.y < 0 ? 360f - Vector2.Angle(dir, Vector2.right) : Vector2.Angle(dir, Vector2.right);
            GameObject bullet = Bullets.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.transform.position = center; //불렛을 몬스터 중심으로
                bullet.transform.rotation = Quaternion.Euler(0f, 0f, bdeg);
                bullet.GetComponent<LinearMovable>().velocity = dir * 5.04f;
            }
        }
        //공격의 전반부 종료 후 후반부 진행
        StartCoroutine(this.Div2(info.vDir.normalized));
    }

    IEnumerator Div2(Vector2 _dir)
    {
        yield return new WaitForSeconds(.5f);
        // Nine bullets 10° apart, from -42.5 to +37.5 around _dir.
        float slice = 10f;
        float sdeg = -42.5f;
        float dist = 3f;

        SoundManager.Instance.Play("sfx_mon_attack_stick_01");

        for(int i = 0; i< 9; i++)
        {
            float deg = sdeg + (slice * i);
            Vector2 dir = Quaternion.Euler(0f, 0f, deg) *  _dir;

            float bdeg = dir.y < 0 ? 360f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
            GameObject bullet = Bullets2.Alloc();
            if (bullet)
            {//현재 몬스터 중심에서 떨어진 구역에서 복사되어 플레이어 방향으로 발사
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = Bullets2;
                // Each bullet spawns 3 units from the monster along its own heading, forming an
                // arc in front.
                bullet.transform.position = transform.position + new Vector3(dist * Mathf.Cos(bdeg * Mathf.Deg2Rad), dist * Mathf.Sin(bdeg * Mathf.Deg2Rad), 0f);
                bullet.transform.rotation = Quaternion.Euler(0f, 0f, bdeg);
                bullet.GetComponent<LinearMovable>().velocity = dir * 5.04f;
            }
        }
    }
}
