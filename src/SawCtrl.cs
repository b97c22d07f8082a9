/*
 * Drives a boss saw enemy. Awake fills five bullet pools, Init sets boss stats and hands
 * StateMachine, CheckSawState and Attack to ComeAnim, and ApplyData maps two named patterns to
 * DoubleAtt and RotationAtt before parsing the loaded sequences into info.liSeq. The coroutines
 * share info.nState, info.bHumming and procCurrPattern. Attack fires its radial burst only while
 * procCurrPattern is null, and the patterns here clear procCurrPattern when they finish so Attack
 * can fire again. DoubleAtt dashes the boss to one side and launches the single p1_1 saw, and
 * SecondAttack then sprays vertical shots from that saw for as long as it stays active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class SawCtrl : MonsterBase
{
    /// <summary>
    /// Handle of the running SecondAtt, kept so SecondAttack can stop an earlier spray before
    /// starting a new one.
    /// </summary>
    Coroutine procSec;
    ObjectPool Bullet2s = new ObjectPool();
    ObjectPool p1_1 = new ObjectPool();
    ObjectPool p1_2 = new ObjectPool();
    ObjectPool p2_1 = new ObjectPool();

    public SawCtrl() : base() { }

    /// <summary>
    /// Pool sizes match per-use shot counts: Bullet2s holds 12 for Attack's 3 volleys of 4, p2_1
    /// holds 36 for RotationAtt's 6 rings of 6, and p1_1 holds the one saw that SecondAtt reads
    /// from slot 0.
    /// </summary>
    void Awake()
    {
        StartCoroutine(Bullets.InitAsync(36, 36, MyOriBullets[0]));            //톱날의 4갈래 발사
        StartCoroutine(Bullet2s.InitAsync(12, 12, MyOriBullets[1]));           //톱날의 4개 갈래끝 12개
        StartCoroutine(p1_1.InitAsync(1, 1, MyOriBullets[2]));                 //앞으로 톱 1개
        StartCoroutine(p1_2.InitAsync(36, 36, MyOriBullets[3]));               //1번에서 파생된 1번탄 2개씩 발사(상하끝)
        StartCoroutine(p2_1.InitAsync(36, 36, MyOriBullets[4]));               //회전탄 1번에서 사실상 이게 2번이지만 이 톱날은 1+2번의 공격능력 보유
    }

    public override void Init()
    {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        // fHP and fMaxHP start equal at 100, and CheckSawState divides them to get the remaining
        // health fraction.
        info.fHP = info.fMaxHP = 100f;
        info.fDetectRange = 4f;
        base.Init();

        ComeAnim(StateMachine, CheckSawState, Attack);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        // After the current state is cancelled, each coroutine recorded in liUsedCoroutines is
        // stopped and the list is emptied, so later calls don't stop stale handles.
        foreach(var item in liUsedCoroutines)
        {
            StopCoroutine(item);
        }
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        Bullets.AllFree();
        p1_1.AllFree();
        p1_2.AllFree();
        p2_1.AllFree();
    }

    /// <summary>
    /// Each string in LoadData.liSeq becomes one list in info.liSeq. Entries are comma separated
    /// and shaped like "(name:2.5)": the first character is dropped to get the name, and the text
    /// before ')' is the duration, so that example gives pattern "name" and 2.5 seconds.
    /// </summary>
    protected override void MakeMonstersSequence()
    {
        for (int k = 0; k < LoadData.liSeq.Count; k++)
        {
            List<string> li = new List<string>(LoadData.liSeq[k].Split(','));
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> liPattern = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
            for (int i = 0; i < li.Count; i++)
            {
                // Empty entries, such as the one after a trailing comma, are skipped, while an
                // entry without ':' or with a non-numeric time throws.
                if (li[i].Length > 0)
                {
                    string[] chunk = li[i].Split(':');
                    string pattern = chunk[0].Substring(1, chunk[0].Length - 1);
                    // InvariantCulture makes '.' the decimal separator whatever the device locale
                    // is.
                    float time = float.Parse(chunk[1].Substring(0, chunk[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);

                    if (dicKorPatterns.ContainsKey(pattern))
                    {
                        liPattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[pattern], time));
                    }
                    else
                    {
                        liPattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), time)); //패턴 없을경우 0값으로 로딩
                    }
                }
            }

            info.liSeq.Add(liPattern);
        }
    }

    protected override void ApplyData()
    {
        // Dictionary.Add throws on an existing key, so this must run only once while
        // dicKorPatterns keeps these entries. Nothing is registered or parsed when
        // LoadData.liPattern_Kor is empty.
        if (LoadData.liPattern_Kor.Count > 0)
        {
            dicKorPatterns.Add("이중공격", DoubleAtt);
            dicKorPatterns.Add("회전공격", RotationAtt);

            MakeMonstersSequence();
        }
    }

    /// <summary>
    /// Runs every frame: while a target exists and bHumming is set, the boss slides along info.vDir
    /// at fRunSpeed, so attacks halt its movement by clearing bHumming.
    /// </summary>
    IEnumerator CheckSawState()
    {
        while (true)
        {
            if (Target && info.bHumming == true)
            {
                transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            }
            // On stages whose number ends in 5, while AppData.bBossAction is set, health at or
            // below 30% is forced to zero; with fMaxHP 100, an fHP of 30 gives 0.3 and sets fHP to
            // 0.
            if (AppData.nCurrentStageNum % 10 == 5)
            {
                if (AppData.bBossAction)
                { 
                    float percent = (float)info.fHP / info.fMaxHP;
                    if (percent <= 0.3f)
                    {
                        info.fHP = 0;
                    }
                }
            }

            yield return null;
        }
    }

    public override IEnumerator EnumeratorActionBeforeDie()
    {
        CancelCurrentState();

        // On stages whose number is a multiple of 10, the boss shows a speech line for 3 seconds,
        // and after 1.5 seconds the clear animation plays at the boss's position; other stages
        // just wait one frame.
        if (AppData.nCurrentStageNum % 10 == 0)
        {
            GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Saw_Ment5"), 3f);
            yield return new WaitForSeconds(1.5f);
            GameObject.Find("ClearAnimation_Normal").GetComponent<LastManAnimation_Normal>().LastExp(1, transform.position);
        }
        else
        {
            yield return null;
        }
    }

    public void RunAway()
    {
        StartCoroutine(RunSaw());
    }

    /// <summary>
    /// Moves the boss 100 units straight back from its facing direction over 5 seconds, then raises
    /// AppData.bBossActionAfterBattle. rot is computed once at the start, so the heading stays
    /// fixed at 180 degrees from the original during the retreat.
    /// </summary>
    IEnumerator RunSaw()
    {
        float timer = 0f;
        float mtimer = 5f;
        Vector2 start = transform.position;
        Vector2 end = start - GetComponent<MonsterBase>().info.vDir.normalized * 100f;
        Quaternion rot = transform.rotation * Quaternion.Euler(0, 0, -180f);
        while (timer < mtimer)
        {
            // Yielding before the step puts the first move one frame after the call, and the last
            // step lands on end because Lerp clamps t to 1.
            yield return null;
            timer += Time.deltaTime;
            transform.position = Vector2.Lerp(start, end, timer / mtimer);
            transform.rotation = rot;
        }

        AppData.bBossActionAfterBattle = true;  
    }

    /// <summary>
    /// Clears the animator bools att1 to attN, where N is the animator's parameter count, and
    /// resets the boss to state 0 at default speed, aimed at the object tagged Player.
    /// </summary>
    void IdleMode()
    {
        int max = GetComponent<Animator>().parameterCount;
        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = 0;
        info.fRunSpeed = info.fDefaultModeSpeed;

        for (int i = 0; i < max; i++)
            GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
    }

    /// <summary>
    /// Every 2 seconds, when no pattern is running, the boss stops humming, plays att1 for 1
    /// second, then fires 3 volleys 0.15 seconds apart. Each volley sends 4 Bullets shots at 90
    /// degree steps at speed 7.8 and 4 Bullet2s shots offset by 45 degrees at speed 9, all relative
    /// to info.vDir.
    /// </summary>
    IEnumerator Attack()
    {
        while (true)
        {
            if (procCurrPattern == null)
            {
                info.nState = 2;
                info.bHumming = false;  //공격 시작시 톱 회전 멈춘다
                GetComponent<Animator>().SetBool("att1", true);
                yield return new WaitForSeconds(1f);
                info.nState = 0;
                GetComponent<Animator>().SetBool("att1", false);

                Vector2 dir = info.vDir.normalized;
                float slice = 90f;
                // Vector2.Angle gives only 0 to 180 degrees, so downward directions map to 360
                // minus the angle. For vDir (0,-1) the angle is 90 and ori becomes 270, giving
                // Bullets shots at 270, 0, 90 and 180 and Bullet2s shots at 315, 45, 135 and 225.
                float ori = dir.y < 0 ? (360f - Vector2.Angle(Vector2.right, dir)) : Vector2.Angle(Vector2.right, dir);

                Bullets.AllFree();  //이전 아이템들이 자유를 찾는상황? _(:3 」∠)
                // Freeing both pools first reclaims the shots from the previous burst, which lets
                // this burst's 12 Bullet2s fill the 12-slot pool.
                Bullet2s.AllFree();
                for (int i = 0;i<3; ++i)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        float newdeg = (slice * k);
                        float newdeg2 = (45f + slice * k);

                        GameObject item = Bullets.Alloc();
                        Quaternion rot = Quaternion.Euler(0f, 0f, ori + newdeg);
                        // When Alloc gives nothing, only that one shot is skipped and the other
                        // directions still fire.
                        if (item)
                        {
                            item.GetComponent<BulletCtrl>().Pool = Bullets;
                            item.GetComponent<BulletCtrl>().Owner = gameObject;
                            item.transform.position = transform.position;
                            item.transform.rotation = rot;
                            item.GetComponent<LinearMovable>().velocity = (rot * Vector2.right).normalized * 7.8f;
                        }

                        item = Bullet2s.Alloc();
                        rot = Quaternion.Euler(0f, 0f, ori + newdeg2);
                        if (item)
                        {
                            item.GetComponent<BulletCtrl>().Owner = gameObject;
                            item.GetComponent<BulletCtrl>().Pool = Bullet2s;
                            item.transform.position = transform.position;
                            item.transform.rotation = rot;
                            item.GetComponent<LinearMovable>().velocity = (rot * Vector2.right).normalized * 9f;
                        }

                    }
                    yield return new WaitForSeconds(0.15f);
                }

                // Humming resumes only after the third volley.
                info.bHumming = true;
            }
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Waits for MoveBeforeDoubleAtt to finish the dash and saw launch, then restores movement and
    /// state 1 and clears procCurrPattern so Attack may fire again.
    /// </summary>
    IEnumerator DoubleAtt(float _during)
    {
        info.nState = 2;
        info.bHumming = false;  //공격 시작시 톱 회전 멈춘다

        yield return StartCoroutine(MoveBeforeDoubleAtt());

        info.nState = 1;
        info.bHumming = true;

        procCurrPattern = null;
    }

    /// <summary>
    /// Spins the boss for 1.15 seconds while releasing 6 rings of 6 p2_1 shots, one ring every
    /// 0.19166666 seconds. The 6 rings therefore take the same 1.15 seconds and use all 36 pool
    /// slots.
    /// </summary>
    IEnumerator RotationAtt(float _during)
    {
        info.nState = 2;
        info.bHumming = false;  //공격 시작시 톱 회전 멈춘다

        StartCoroutine(Rotate(1.15f));

        float tslice = 0.19166666f;
        float slice = 60f;
        float r = 2f;
        float deg = 0f;

        Vector2[] poss = new Vector2[6];
        // center is captured once, so every ring spawns around the starting position.
        Vector3 center = transform.position;
        for (int i = 0; i < 6; ++i)
        {
            // Base offsets lie on a circle of radius 2 at 0, 60, 120, 180, 240 and 300 degrees.
            poss[i] = new Vector2(r * Mathf.Cos(slice * i * Mathf.Deg2Rad), r * Mathf.Sin(slice * i * Mathf.Deg2Rad));
        }

        SoundManager.Instance.Play("sfx_boss_04_saw_turn_shot_01");
        for (int j = 0; j < 6; ++j)
        {
            for (int i = 0; i < 6; i++)
            {
                float coss = Mathf.Cos(deg * Mathf.Deg2Rad);
                float sinn = Mathf.Sin(deg * Mathf.Deg2Rad);
                // This is a 2D rotation of the base offset by deg, so each shot sits on the circle
                // at angle deg + 60i and flies outward along dir at 4.62. For ring 1, deg is 10.5
                // and shot 0 spawns about (1.97, 0.36) from center.
                Vector3 offset = new Vector3(coss * poss[i].x - sinn * poss[i].y, sinn * poss[i].x + coss * poss[i].y, 0);
                Vector2 dir = (Quaternion.Euler(0, 0, deg + slice * i) * Vector2.right).normalized;
                float ori = dir.y < 0 ? (360f - Vector2.Angle(Vector2.right, dir)) : Vector2.Angle(Vector2.right, dir);

                GameObject item = p2_1.Alloc();
                if (item)
                {
                    item.GetComponent<BulletCtrl>().Pool = p2_1;
                    item.GetComponent<BulletCtrl>().Owner = gameObject;
                    item.transform.position = center + offset;
                    item.transform.rotation = Quaternion.Euler(0f, 0f, ori);
                    item.GetComponent<LinearMovable>().velocity = dir * 4.62f;
                }
            }
            yield return new WaitForSeconds(tslice);
            // Each ring is turned 10.5 degrees from the one before, so the six rings spiral from 0
            // to 52.5 degrees.
            deg += 6f * 1.75f;
        }

        yield return null;

        info.bHumming = true;

        info.nState = 1;

        procCurrPattern = null;
    }

    /// <summary>
    /// Dashes for 1.5 seconds to x = -13 when facing left (vDir.x &lt; 0) or to x = 13 otherwise,
    /// at y = 0, turning toward the end point each frame. It then faces back toward the middle and
    /// launches the single p1_1 saw that way at 5.46.
    /// </summary>
    IEnumerator MoveBeforeDoubleAtt()
    {
        Vector3[] ends = { new Vector3(-13f, 0, 0), new Vector3(13f, 0, 0) };

        int nd = info.vDir.x < 0 ? 0 : 1;
        Vector3 start = transform.position;
        Vector3 center = Vector3.zero;
        Vector3 end = ends[nd];
        float timer = 0f;
        float mtimer = 1.5f;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            transform.position = Vector3.Lerp(start, end, timer / mtimer);

            // info.vDir is rewritten here, so the boss's stored heading changes during the dash.
            info.vDir = (end - transform.position).normalized;

            float deg = info.vDir.y < 0 ? (360f - Vector2.Angle(Vector2.right, info.vDir)) : Vector2.Angle(Vector2.right, info.vDir);
            transform.rotation = Quaternion.Euler(0, 0, deg);
        }

        transform.position = end;
        // p1_1 holds a single saw, and freeing it first clears any earlier saw before this one is
        // allocated.
        p1_1.AllFree();
        GameObject item = p1_1.Alloc();
        Vector2 dir2 = (nd == 0 ? Vector2.right : Vector2.left);
        float ori2 = dir2.y < 0 ? (360f - Vector2.Angle(Vector2.right, dir2)) : Vector2.Angle(Vector2.right, dir2);
        transform.rotation = Quaternion.Euler(0, 0, ori2);                   //몸체 회전 
        if (item)
        {
            // This projectile is set up through SawBullet3Ctrl rather than BulletCtrl.
            item.GetComponent<SawBullet3Ctrl>().Owner = gameObject;
            item.GetComponent<SawBullet3Ctrl>().Pool = p1_1;
            item.transform.position = transform.position;
            item.transform.rotation = Quaternion.Euler(0f, 0f, ori2);        //발사방향으로 톱 회전
            item.GetComponent<LinearMovable>().velocity = dir2 * 5.46f;
            item.GetComponent<SawBullet3Ctrl>().Init(gameObject);            //자식으로 이펙트도 있습니다.
        }
    }

    /// <summary>
    /// Turns the boss from 0 degrees at 1.15 full turns per second for _during seconds; with 1.15
    /// seconds that is about 1.32 turns, and the rotation stays wherever the last frame left it.
    /// </summary>
    IEnumerator Rotate(float _during)
    {
        float timer = 0f;
        float deg = 0;
        while (timer < _during)
        {
            yield return null;
            timer += Time.deltaTime;
            deg += Time.deltaTime * 1.15f * 360f;
            transform.rotation = Quaternion.Euler(0, 0, deg);
        }
    }

    /// <summary>
    /// Restarts the vertical spray: a running SecondAtt is stopped first, so only one spray reads
    /// the saw at a time.
    /// </summary>
    public void SecondAttack()
    {
        if (procSec != null)
        {
            StopCoroutine(procSec);
            procSec = null;
        }
        procSec = StartCoroutine(SecondAtt());
    }

    /// <summary>
    /// Every 0.2 seconds while p1_1 slot 0 is active, fires one p1_2 shot up and one down at 5.46
    /// from the saw's child named fire. Once the saw is inactive, humming, state 1 and
    /// procCurrPattern are restored. The 36-slot pool covers 18 pairs, about 3.6 seconds of spray.
    /// </summary>
    IEnumerator SecondAtt()
    {
        p1_2.AllFree();
        while (p1_1.IsActive(0))
        {
            GameObject item = p1_2.Alloc();
            if (item)
            {
                item.GetComponent<BulletCtrl>().Pool = p1_2;
                item.GetComponent<BulletCtrl>().Owner = gameObject;
                item.transform.position = p1_1.Get(0).transform.Find("fire").position;
                item.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
                item.GetComponent<LinearMovable>().velocity = Vector2.up * 5.46f;
            }
            item = p1_2.Alloc();
            if (item)
            {
                item.GetComponent<BulletCtrl>().Pool = p1_2;
                item.GetComponent<BulletCtrl>().Owner = gameObject;
                item.transform.position = p1_1.Get(0).transform.Find("fire").position;
                item.transform.rotation = Quaternion.Euler(0f, 0f, -90f);
                item.GetComponent<LinearMovable>().velocity = Vector2.down * 5.46f;
            }
            yield return new WaitForSeconds(0.2f);
        }
        info.bHumming = true;
        info.nState = 1;
        procCurrPattern = null;
    }
}
