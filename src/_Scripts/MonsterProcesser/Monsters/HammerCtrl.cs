/*
 * Boss monster that throws a spinning bullet whenever no pattern runs, and plays patterns read
 * from data: a spread of hammers laid out from a template, and a dash to one arena edge followed
 * by waves of bullets. Awake fills four pools from MyOriBullets; Init sets stats, copies template
 * offsets and hands the state machine, drift loop and basic attack loop to ComeAnim. Patterns
 * share info.nState, info.vDir, info.bHumming and procCurrPattern, and each clears procCurrPattern
 * when it ends so Attack and the next pattern can proceed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class HammerCtrl : MonsterBase
{
    ObjectPool p1_1 = new ObjectPool(); // 기본 망치
    ObjectPool p2_1 = new ObjectPool(); // 버블로 감쌀 공격기
    ObjectPool p3_1 = new ObjectPool(); // 협오의 버블

    /// <summary>
    /// Local offsets of the children of MyOriBullets[4], appended in Init and used by HammerAtt as
    /// spawn points.
    /// </summary>
    List<Vector3> Positions = new List<Vector3>();
    void Awake()
    {
        // The pools fill inside coroutines rather than all at once, and every spawn site below
        // checks Alloc's result before using it.
        StartCoroutine(Bullets.InitAsync(3, 3, MyOriBullets[0]));
        StartCoroutine(p1_1.InitAsync(60, 20, MyOriBullets[1]));
        StartCoroutine(p2_1.InitAsync(52, 26, MyOriBullets[2]));
        StartCoroutine(p3_1.InitAsync(10, 10, MyOriBullets[3]));
    }

    public override void Init()
    {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 100f;
        info.fDetectRange = 4f;

        // MyOriBullets[4] serves only as a layout template; its children's local positions become
        // the spread's offsets.
        GameObject _4pattern = MyOriBullets[4];
        for (int i = 0; i < _4pattern.transform.childCount; ++i)
        {
            Positions.Add(_4pattern.transform.GetChild(i).localPosition);
        }

        base.Init();
        // Stats are set before base.Init, and ComeAnim receives the state machine, the drift loop
        // and the basic attack loop.
        ComeAnim(new System.Func<IEnumerator>(StateMachine), new System.Func<IEnumerator>(CheckHammerState), new System.Func<IEnumerator>(Attack));
    }


    public override void CancelAllState()
    {
        // Stops the running pattern, then each recorded coroutine, and empties the list so those
        // handles are not stopped a second time.
        CancelCurrentState();
        foreach (Coroutine c in liUsedCoroutines)
            StopCoroutine(c);
        liUsedCoroutines.Clear();
    }
    public override void ActionBeforeDie()
    {
        // Frees the objects of all four pools at once, so no projectile from this boss stays
        // active.
        Bullets.AllFree();
        p1_1.AllFree();
        p2_1.AllFree();
        p3_1.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        // Each row is a comma-separated list of tokens shaped like (name:seconds); e.g.
        // "(A:2.5),(B:3)" yields A for 2.5 and B for 3.
        for (int i = 0; i < LoadData.liSeq.Count; ++i)
        {
            List<string> seq = new List<string>(LoadData.liSeq[i].Split(new char[] { ',' }));
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> patterns = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

            for (int j = 0; j < seq.Count; ++j)
            {
                // Empty tokens, such as one after a trailing comma, are skipped.
                if (seq[j].Length > 0)
                {
                    string[] strPair = seq[j].Split(new char[] { ':' });
                    // Substring(1) drops the opening parenthesis, and the time is read up to the
                    // closing one; a token without ':' or ')' throws here.
                    string patternStr = strPair[0].Substring(1, strPair[0].Length - 1);
                    // InvariantCulture makes '.' the decimal separator regardless of the device
                    // locale.
                    float time = float.Parse(strPair[1].Substring(0, strPair[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);
                    // Unknown names still take their time slot, with NonePattern in place of an
                    // attack.
                    if (dicKorPatterns.ContainsKey(patternStr))
                    {
                        patterns.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[patternStr], time));
                    }
                    else
                    {
                        patterns.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), time));
                    }
                }
            }
            // Each parsed row becomes one sequence in info.liSeq, so row order is sequence order.
            info.liSeq.Add(patterns);
        }
    }

    protected override void ApplyData()
    {
        // Names are registered only when Korean pattern data exists, and names in the rows must
        // match these keys exactly or they fall back to NonePattern.
        if (LoadData.liPattern_Kor.Count > 0)
        {
            Dictionary<string, MonsterPattern> dicPattern = new Dictionary<string, MonsterPattern>();
            dicKorPatterns.Add("망치탄막", new MonsterPattern(HammerAtt));
            dicKorPatterns.Add("물고기공격", new MonsterPattern(FishAtt));

            MakeMonstersSequence();
        }
    }

    IEnumerator CheckHammerState()
    {
        while (true)
        {
            // Drifts along vDir each frame only while a target exists and bHumming is on; FishAtt
            // turns bHumming off so this drift does not mix with its scripted dash.
            if (Target && info.bHumming)
            {
                transform.position += (Vector3)(info.vDir * info.fRunSpeed) * Time.deltaTime;
            }
            yield return null;
        }
    }

    public override IEnumerator EnumeratorActionBeforeDie()
    {
        CancelCurrentState();
        // Only every tenth stage plays the speech and the clear explosion; e.g. stage 20 gives 0
        // and plays them, stage 15 gives 5 and only waits one frame.
        if (AppData.nCurrentStageNum % 10 == 0)
        {
            GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Hammer_Ment2"), 3f);
            yield return new WaitForSeconds(1.5f);
            GameObject.Find("ClearAnimation_Normal").GetComponent<LastManAnimation_Normal>().LastExp(1, transform.position);
        }
        else
        {
            yield return null;
        }
    }

    void IdleMode()
    {
        // The parameter count decides how many att1..attN bools are reset, e.g. 3 resets att1,
        // att2 and att3.
        int cnt = GetComponent<Animator>().parameterCount;

        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = (int)MonsterInfo.State.Idle;
        info.fRunSpeed = info.fDefaultModeSpeed;
        for (int i = 0; i < cnt; ++i)
            GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
    }

    IEnumerator Attack()
    {
        while (true)
        {
            // Throws only while no pattern runs: a 1 s wind-up with att1 on, then one bullet along
            // vDir at 7.02 spinning 360 degrees per second; the 1.5 s wait applies either way, so
            // the throw repeats about every 2.5 s.
            if (procCurrPattern == null)
            {
                info.nState = (int)MonsterInfo.State.ATT;
                GetComponent<Animator>().SetBool("att1", true);
                yield return new WaitForSeconds(1f);
                info.nState = (int)MonsterInfo.State.Idle;
                GetComponent<Animator>().SetBool("att1", false);
                SoundManager.Instance.Play("sfx_boss_02_ax_throw_01");
                var obj = Bullets.Alloc();
                if (obj)
                {
                    obj.GetComponent<BulletCtrl>().Pool = Bullets;
                    obj.GetComponent<BulletCtrl>().Owner = gameObject;
                    obj.transform.position = transform.position;
                    obj.transform.rotation = transform.rotation;
                    obj.GetComponent<LinearMovable>().velocity = info.vDir.normalized * 7.02f;
                    obj.GetComponent<LinearRotatable>().angularVelocity = 360f;
                }
                yield return null;
            }
            yield return new WaitForSeconds(1.5f);
        }
    }

    IEnumerator HammerAtt(float _during)
    {
        info.nState = (int)MonsterInfo.State.ATT;
        // Freeing first recalls any hammers left from an earlier spread before the same pool is
        // reused.
        p1_1.AllFree();
        // vDir's angle counter-clockwise from +x in the range 0 to 360, since Vector2.Angle alone
        // stops at 180; e.g. vDir (0,-1) gives 270.
        float deg = info.vDir.y < 0f ? 360f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);

        float c = Mathf.Cos(deg * Mathf.Deg2Rad);
        float s = Mathf.Sin(deg * Mathf.Deg2Rad);
        for (int i = 0; i < Positions.Count; ++i)
        {
            Vector3 vRot = new Vector3(c * Positions[i].x - s * Positions[i].y,
                                       s * Positions[i].x + c * Positions[i].y,
                                       0f);
            var obj = p1_1.Alloc();
            if (obj)
            {
                obj.GetComponent<HammerBulletCtrl>().Owner = gameObject;
                obj.GetComponent<HammerBulletCtrl>().Pool = p1_1;
                // TransformVector applies the boss's rotation and scale to the template offset, so
                // the whole spread turns with the boss.
                obj.transform.position = transform.position + transform.TransformVector(Positions[i]);
                obj.transform.rotation = transform.rotation;
                // All hammers start with the same velocity, vDir times 4.68, until each one's Init
                // timer picks a random direction one second later.
                obj.GetComponent<LinearMovable>().velocity = info.vDir * 4.68f;
                obj.GetComponent<HammerBulletCtrl>().Init();
            }
        }
        // The pattern holds state ATT for about a second before handing back to Chase.
        yield return new WaitForSeconds(1f);
        SoundManager.Instance.Play("sfx_boss_04_hammer_pattern_spread_01");
        yield return null;
        info.nState = (int)MonsterInfo.State.Chase;
        procCurrPattern = null;
    }

    IEnumerator FishAtt(float _during)
    {
        info.nState = (int)MonsterInfo.State.ATT;
        info.bHumming = false;

        // Yielding the nested coroutine makes FishAtt wait for the whole dash and both bullet
        // waves.
        yield return StartCoroutine(MoveBeforeFishAtt());

        info.nState = (int)MonsterInfo.State.Chase;
        info.bHumming = true;
        procCurrPattern = null;
    }

    IEnumerator BoubleBouble(float _during)
    {
        info.nState = (int)MonsterInfo.State.ATT;
        p3_1.AllFree();
        // One bubble per pooled object, each placed at a random point in a 28 by 14 area centred
        // on the world origin.
        for (int i = 0; i < p3_1.Count; ++i)
        {
            var obj = p3_1.Alloc();
            if (obj)
            {
                obj.GetComponent<HammerBoubleCtrl>().Owner = gameObject;
                obj.GetComponent<HammerBoubleCtrl>().Pool = p3_1;
                obj.transform.position = new Vector3(Random.Range(-14f, 14f),
                                                     Random.Range(-7f, 7f),
                                                     0f);
            }
        }

        yield return null;
        info.nState = (int)MonsterInfo.State.Chase;
        procCurrPattern = null;
    }

    IEnumerator MoveBeforeFishAtt()
    {
        // The dash ends at the left edge (x = -13) when vDir points left, otherwise at the right
        // edge (x = 13).
        Vector3[] ends = { new Vector3(-13f, 0f, 0f), new Vector3(13f, 0f, 0f) };
        int nd = info.vDir.x < 0f ? 0 : 1;
        Vector3 start = transform.position, center = Vector3.zero, end = ends[nd];

        float timer = 0f, mtimer = 1.5f;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            // Lerp clamps its t, so the final frame lands exactly on end even when timer passes
            // 1.5; vDir and rotation are re-aimed at end each frame so the boss faces its travel.
            transform.position = Vector3.Lerp(start, end, timer / mtimer);
            info.vDir = (end - transform.position).normalized;

            float deg = info.vDir.y < 0f ? 360f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);
            transform.rotation = Quaternion.Euler(0f, 0f, deg);
        }

        p2_1.AllFree();
        // The four-bullet column sits in the gaps of the three-bullet one, so consecutive waves
        // interleave.
        Vector3[] p3s = { new Vector3(0f, -2.5f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 2.5f, 0f) };
        Vector3[] p4s = { new Vector3(0f, 3.75f, 0f), new Vector3(0f, 1.25f, 0f), new Vector3(0f, -1.25f, 0f), new Vector3(0f, -3.75f, 0f) };

        // Bullets fly back across the arena from the edge reached: rightward with bdeg 0 from the
        // left edge, leftward with bdeg 180 from the right edge.
        Vector2 bdir = nd == 0 ? Vector2.right : Vector2.left;
        float bdeg = bdir.y < 0f ? 360f - Vector2.Angle(Vector2.right, bdir) : Vector2.Angle(Vector2.right, bdir);
        transform.rotation = Quaternion.Euler(0f, 0f, bdeg);
        SoundManager.Instance.Play("sfx_boss_04_hammer_torpedo_01");
        // Two rounds of a three-bullet column and, 0.5 s later, a four-bullet column, all at speed
        // 4.32: 14 bullets over 2 s.
        for (int i = 0; i < 2; ++i)
        {
            for (int j = 0; j < 3; ++j)
            {
                var obj = p2_1.Alloc();
                if (obj)
                {
                    obj.GetComponent<Bullet2Ctrl>().Owner = gameObject;
                    obj.GetComponent<Bullet2Ctrl>().Pool = p2_1;
                    obj.transform.position = transform.position + p3s[j];
                    obj.transform.rotation = Quaternion.Euler(0f, 0f, bdeg);
                    obj.GetComponent<LinearMovable>().velocity = bdir * 4.32f;
                }
            }
            yield return new WaitForSeconds(0.5f);

            for (int j = 0; j < 4; ++j)
            {
                var obj = p2_1.Alloc();
                if (obj)
                {
                    obj.GetComponent<Bullet2Ctrl>().Owner = gameObject;
                    obj.GetComponent<Bullet2Ctrl>().Pool = p2_1;
                    obj.transform.position = transform.position + p4s[j];
                    obj.transform.rotation = Quaternion.Euler(0f, 0f, bdeg);
                    obj.GetComponent<LinearMovable>().velocity = bdir * 4.32f;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
        info.bHumming = true;
        info.nState = (int)MonsterInfo.State.Chase;
        procCurrPattern = null;
    }
}
