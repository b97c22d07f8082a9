/*
 * Drives the tree boss. Init sets its stats and fills three object pools. ApplyData maps the
 * pattern names used in LoadData.liSeq to attack coroutines, and MakeMonstersSequence turns each
 * sequence line into a list of (pattern, duration) steps in info.liSeq. Each attack coroutine sets
 * info.nState to Attack, times animator flags and sounds with fixed waits, and spawns pooled
 * bullets, mini trees or thorns. It ends by setting Idle and clearing procCurrPattern. Mini trees
 * call back into MiniBoom when they burst, and TreeThron and MiniTree return themselves to the
 * public throns and minis pools.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BossTreeCtrl : MonsterBase {
    /// <summary>
    /// Public so TreeThron and MiniTree can hand themselves back with Free after a hit or burst;
    /// Init sizes throns to 4 and minis to 5.
    /// </summary>
    public ObjectPool throns = new ObjectPool();
    public ObjectPool minis = new ObjectPool();

    /// <summary>
    /// Stats are set before base.Init() runs. The pools take fixed MyOriBullets slots: 0 is the
    /// shared bullet, 1 the thorn and 2 the mini tree.
    /// </summary>
    public override void Init() {
        info.bBoss = true;
        info.fDefaultModeSpeed = 0.35f;
        info.fHP = info.fMaxHP = 60.0f;
        info.fDetectRange = 10;
        // The shared pool serves several patterns at once: one Fire_FromHand fan takes 30 bullets,
        // Fire 25 and each ProcMiniBoom 20.
        Bullets.Init(200, MyOriBullets[0]);
        throns.Init(4, MyOriBullets[1]);
        minis.Init(5, MyOriBullets[2]);
        base.Init();
        ComeAnim(Idle, StateMachine, CheckBossTreeState);
    }
    /// <summary>
    /// Stops the current pattern, then every coroutine recorded in liUsedCoroutines; clearing the
    /// list afterwards keeps the same handles from being stopped again on a later call.
    /// </summary>
    public override void CancelAllState() {
        CancelCurrentState();
        foreach (Coroutine _ in liUsedCoroutines) {
            StopCoroutine(_);
        }
        liUsedCoroutines.Clear();
    }
    /// <summary>
    /// Calls AllFree on all three pools before the boss dies, covering bullets, thorns and mini
    /// trees alike.
    /// </summary>
    public override void ActionBeforeDie() {
        Bullets.AllFree();
        throns.AllFree();
        minis.AllFree();
    }
    /// <summary>
    /// Each line of LoadData.liSeq becomes one step list in info.liSeq, with tokens split on ','
    /// and read as (name:duration). Example: "(A:2.5),(B:1)" splits into "(A" and "2.5)", then "A"
    /// and "2.5", giving step A for 2.5 s and step B for 1 s.
    /// </summary>
    protected override void MakeMonstersSequence() {
        for (int i = 0; i < LoadData.liSeq.Count; i++) {
            string[] strArr = LoadData.liSeq[i].Split(',').ToList<string>().ToArray();
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> act =
                new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
            for (int j = 0; j < strArr.Length; j++) {
                // Empty tokens, such as the one after a trailing comma, are skipped.
                if (strArr[j].Length > 0) {
                    string[] command = strArr[j].Split(':');
                    // Substring(1) drops the opening parenthesis. A token with no ':' throws on
                    // command[1], and one with no ')' makes IndexOf return -1, so Substring
                    // throws.
                    string name = command[0].Substring(1, command[0].Length - 1);
                    // InvariantCulture makes a dotted value like 2.5 parse the same under any
                    // device locale.
                    float during = float.Parse(command[1].Substring(0, command[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);
                    if (dicKorPatterns.ContainsKey(name)) {
                        act.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[name], during));
                    } else {
                        act.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(
                            new MonsterPattern(NonePattern), during));
                    }
                }
            }
            info.liSeq.Add(act);
        }
    }

    /// <summary>
    /// Registers the names before MakeMonstersSequence runs, since that method looks each token's
    /// name up in dicKorPatterns; Dictionary.Add throws if the same name is added twice.
    /// </summary>
    protected override void ApplyData() {
        if (LoadData.liPattern_Kor.Count >= 0) {
            dicKorPatterns.Add("나뭇잎5갈래", new MonsterPattern(Fire));
            dicKorPatterns.Add("팔직선공격", new MonsterPattern(Streight));
            dicKorPatterns.Add("팔휘적휘적", new MonsterPattern(FakeAttack));
            dicKorPatterns.Add("작은나무소환", new MonsterPattern(MiniMini));
            MakeMonstersSequence();
        }
    }
    IEnumerator Idle() {
        GetComponent<CustomSoundSource>().Play((int)BossTreeSound.Appear);
        yield return new WaitForSeconds(1.5f);
        GetComponent<Animator>().SetBool("idle", true);
    }
    IEnumerator CheckBossTreeState() {
        while (true) {
            yield return null;
        }
    }
    /// <summary>
    /// Animator and sound only, with no projectiles: att1 is held for 2.3 s, with attack sounds at
    /// 0.3 s and 1.8 s.
    /// </summary>
    IEnumerator Streight(float _during) {
        info.nState = (int)MonsterState.Attack;
        GetComponent<Animator>().SetBool("att1", true);
        yield return new WaitForSeconds(0.3f);
        GetComponent<CustomSoundSource>().Play((int)BossTreeSound.Attack);
        yield return new WaitForSeconds(1.5f);
        GetComponent<CustomSoundSource>().Play((int)BossTreeSound.Attack);
        yield return new WaitForSeconds(0.5f);
        info.nState = (int)MonsterState.Idle;
        GetComponent<Animator>().SetBool("att1", false);
        procCurrPattern = null;
    }
    /// <summary>
    /// Two hand sweeps: Fire_FromHand starts from the Weapon child at 0 s and from Weapon (1) at
    /// 2.0 s. Paired sounds play at 0.3/0.4 s and 2.0/2.1 s, and the pattern ends at 2.3 s.
    /// Fire_FromHand begins with Bullets.AllFree(), so the second sweep also calls it on bullets
    /// the first one launched.
    /// </summary>
    IEnumerator FakeAttack(float _during) { // 손 휘적
        info.nState = (int)MonsterState.Attack;
        GetComponent<Animator>().SetBool("att2", true);
        StartCoroutine(Fire_FromHand(transform.Find("Weapon").gameObject));
        yield return new WaitForSeconds(0.3f);
        GetComponent<CustomSoundSource>().Play((int)BossTreeSound.Attack);
        yield return new WaitForSeconds(0.1f);
        GetComponent<CustomSoundSource>().Play((int)BossTreeSound.Attack);
        yield return new WaitForSeconds(1.6f);
        StartCoroutine(Fire_FromHand(transform.Find("Weapon (1)").gameObject));
        GetComponent<CustomSoundSource>().Play((int)BossTreeSound.Attack);
        yield return new WaitForSeconds(0.1f);
        GetComponent<CustomSoundSource>().Play((int)BossTreeSound.Attack);
        yield return new WaitForSeconds(0.2f);
        info.nState = (int)MonsterState.Idle;
        GetComponent<Animator>().SetBool("att2", false);
        procCurrPattern = null;
    }
    /// <summary>
    /// Releases mini trees in ticks 0.2 s apart, up to five per tick, along vDir turned by +45,
    /// +30, 0, -30 and -45 degrees at speed 2.5. The if (b) check skips any slot Alloc cannot fill,
    /// and minis holds only 5.
    /// </summary>
    IEnumerator MiniMini(float _during) { // 미니 트리 소환
        float timer = 0;
        float mtimer = 1;
        WaitForSeconds wait = new WaitForSeconds(mtimer / 5);

        Quaternion[] dirs = {
            Quaternion.Euler(0,0,45),
            Quaternion.Euler(0,0,30),
            Quaternion.Euler(0,0,0),
            Quaternion.Euler(0,0,-30),
            Quaternion.Euler(0,0,-45)
        };
        info.nState = (int)MonsterState.Attack;
        // The timer advances by mtimer / 5 per tick, so the loop normally runs five times before
        // reaching mtimer.
        while (timer < mtimer) {
            for (int i = 0; i < 5; i++) {
                GameObject b = minis.Alloc();
                if (b) {
                    b.GetComponent<MiniTree>().owner = gameObject;
                    b.transform.position = transform.position;
                    b.transform.rotation = Quaternion.Euler(0, 0, dirs[i].z + transform.rotation.z);
                    // MiniTree.Init starts the tree's own homing timer; after it the boss only
                    // sets the initial drift velocity.
                    b.GetComponent<MiniTree>().Init();
                    // 방향 적용
                    b.GetComponent<LinearMovable>().velocity =
                        (dirs[i] * info.vDir).normalized * 2.5f;
                }
            }
            yield return wait;
            timer += (mtimer / 5);
        }
        info.nState = (int)MonsterState.Idle;
        procCurrPattern = null;
    }
    /// <summary>
    /// Raises att3 and waits 1.5 s. It then fires volleys 0.2 s apart, each with a sound and five
    /// bullets along the fan angles at speed 7, normally 25 bullets in all.
    /// </summary>
    IEnumerator Fire(float _during) {
        GetComponent<Animator>().SetBool("att3", true);
        yield return new WaitForSeconds(1.5f);
        float timer = 0;
        float mtimer = 1;
        WaitForSeconds wait = new WaitForSeconds(mtimer / 5);

        Quaternion[] dirs = {
            Quaternion.Euler(0,0,45), // 오른쪽 비틀어짐 45
            Quaternion.Euler(0,0,30), // 오른쪽 비틀어짐 30
            Quaternion.Euler(0,0,0), // 정방향
            Quaternion.Euler(0,0,-30), // 오른쪽 비틀어짐 -30
            Quaternion.Euler(0,0,-45) // 오른쪽 비틀어짐 -45
        };
        info.nState = (int)MonsterState.Attack;
        while (timer < mtimer) { // 방사형 탄
            GetComponent<CustomSoundSource>().Play((int)BossTreeSound.Fire);
            for (int i = 0; i < 5; i++) {
                GameObject b = Bullets.Alloc();
                if (b) {
                    // 총알이 발사되는 방향
                    Vector2 lastDir = ((dirs[i] * info.vDir)).normalized;
                    // 총알의 rotation 계산 proc 시작
                    float bulletAngle = lastDir.y > 0 ?
                        Vector2.Angle(Vector2.right, lastDir) : 360 - Vector2.Angle(Vector2.right, lastDir);
                    b.GetComponent<BulletCtrl>().Pool = Bullets; // 풀 주입
                    b.GetComponent<BulletCtrl>().Owner = gameObject; // 나 자신이 발사
                    b.transform.position = transform.position;
                    b.transform.rotation = Quaternion.Euler(0, 0, bulletAngle); // 발사 방향으로
                    // 이동
                    b.GetComponent<LinearMovable>().velocity = lastDir * 7.0f;
                }
            }
            yield return wait;
            timer += (mtimer / 5);
        }
        GetComponent<Animator>().SetBool("att3", false);
        info.nState = (int)MonsterState.Idle;
        procCurrPattern = null;
    }
    /// <summary>
    /// Drops a thorn at the target's current position every 0.5 s while timer is below 2, so four
    /// thorns at 0, 0.5, 1 and 1.5 s, matching the pool size. It waits one more 0.5 s, then frees
    /// the thorn pool.
    /// </summary>
    IEnumerator FieldAttack(float _during) {
        float timer = 0;
        float mtimer = 2;
        WaitForSeconds wait = new WaitForSeconds(0.5f);

        info.nState = (int)MonsterState.Attack;
        while (timer < mtimer) {
            GameObject b = throns.Alloc();
            if (b) {
                b.GetComponent<TreeThron>().owner = gameObject;
                b.transform.position = Target.transform.position;
                b.transform.rotation = Quaternion.Euler(0, 0, 0);
                // 이동
                b.GetComponent<LinearMovable>().velocity = Vector2.zero;
                // 시작
                b.GetComponent<TreeThron>().Init();
            }
            yield return wait;
            timer += 0.5f;
        }
        yield return wait;
        throns.AllFree();
        info.nState = (int)MonsterState.Idle;
        procCurrPattern = null;
    }

    // 손에서 발사하는 총알
    IEnumerator Fire_FromHand(GameObject _from) {
        // Fires five rows of six bullets from _from, with a 0.01 s wait after each bullet. Angles
        // are 45 - (15 * j + 3 * i) degrees off vDir: row 0 gives 45, 30, 15, 0, -15, -30, and row
        // 4 shifts them 12 degrees, down to -42.
        WaitForSeconds wait = new WaitForSeconds(0.01f);
        WaitForSeconds ratio = new WaitForSeconds(0.01f);
        int nSCount = 6;
        int nRow = 5;
        float slice = 90.0f / nSCount; // 90도
        // Calls AllFree on the shared Bullets pool, which Fire and ProcMiniBoom also draw from, so
        // it acts on their bullets as well.
        Bullets.AllFree();
        for (int i = 0; i < nRow; i++) {
            for (int j = 0; j < nSCount; j++) {
                float deg = slice * j;
                GameObject b = Bullets.Alloc();
                Quaternion bulletRot = Quaternion.Euler(0, 0, 45 - (deg + i * slice / 5));
                if (b) {
                    // 총알이 발사되는 방향
                    Vector2 lastDir = ((bulletRot * info.vDir));
                    // 총알의 rotation 계산 proc 시작
                    float bulletAngle = lastDir.y > 0 ? Vector2.Angle(Vector2.right, lastDir) : 360 - Vector2.Angle(Vector2.right, lastDir);
                    b.GetComponent<BulletCtrl>().Pool = Bullets; // 풀 주입
                    b.GetComponent<BulletCtrl>().Owner = gameObject; // 나 자신이 발사
                    b.transform.position = _from.transform.position;
                    b.transform.rotation = Quaternion.Euler(0, 0, bulletAngle); // 발사 방향으로
                                                                     // 이동
                    b.GetComponent<LinearMovable>().velocity = lastDir.normalized * 8;
                }
                yield return ratio;
            }
            yield return wait;
        }
    }
    /// <summary>
    /// Bursts from a mini tree's last position: five rows of four bullets 90 degrees apart, each
    /// row turned i * 90 / 5 degrees further. Row 0 goes 0, 90, 180, 270 and row 1 goes 18, 108,
    /// 198, 288, giving a spiral at speed 3.5. Directions start from Vector2.right, not vDir, so
    /// the spiral ignores the boss's facing.
    /// </summary>
    IEnumerator ProcMiniBoom(Vector2 _mini) {
        WaitForSeconds wait = new WaitForSeconds(0.1f);
        WaitForSeconds ratio = new WaitForSeconds(0.05f);
        int nSCount = 4;
        int row = 5;
        float slice = 360.0f / nSCount; // 90도
        for (int i = 0; i < row; i++) {
            for (int j = 0; j < nSCount; j++) {
                float deg = slice * j;
                GameObject b = Bullets.Alloc();
                Quaternion bulletRot = Quaternion.Euler(0, 0, deg + i * slice / 5);
                if (b) {
                    // 총알이 발사되는 방향
                    Vector2 lastDir = ((bulletRot * Vector2.right));
                    // 총알의 rotation 계산 proc 시작
                    float bulletAngle = lastDir.y > 0 ? Vector2.Angle(Vector2.right, lastDir) : 360 - Vector2.Angle(Vector2.right, lastDir);
                    b.GetComponent<BulletCtrl>().Pool = Bullets; // 풀 주입
                    b.GetComponent<BulletCtrl>().Owner = gameObject; // 나 자신이 발사
                    b.transform.position = _mini;
                    b.transform.rotation = Quaternion.Euler(0, 0, bulletAngle); // 발사 방향으로
                                                                     // 이동
                    b.GetComponent<LinearMovable>().velocity = lastDir.normalized * 3.5f;
                }
                yield return ratio;
            }
            yield return wait;
        }
    }
    /// <summary>
    /// MiniTree calls this when its timer runs out. The coroutine runs on the boss, not on the mini
    /// tree that is freed right after the call.
    /// </summary>
    public void MiniBoom(Vector2 _mini) {
        StartCoroutine(ProcMiniBoom(_mini));
    }
}
