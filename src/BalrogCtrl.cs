/*
 * Runs a boss monster's attack patterns and projectile volleys. Awake pre-fills eight object pools
 * of projectile prefabs, and Init sets the boss stats and hands three looping coroutines to
 * ComeAnim. ApplyData maps text pattern names to attack coroutines, then MakeMonstersSequence
 * parses the loaded sequence strings into lists of (pattern, delay) pairs in info.liSeq. Each
 * attack coroutine sets info.nState to 2, takes bullets from a pool and sets their Owner and Pool
 * so they can return themselves, then sets nState back to 1 and nulls procCurrPattern.
 * NormalAttack fires only when procCurrPattern is null or bCross is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BalrogCtrl : MonsterBase
{
    public GameObject SwordFirePos;
    public GameObject RWingFirePos;
    public GameObject LWingFirePos;
    public GameObject SwordSommonPos;

    /// <summary>
    /// Set to true only inside WingAtt's firing window, so that NormalAttack's ring can fire while
    /// that pattern is still running.
    /// </summary>
    bool bCross = false;

    /// <summary>
    /// Child object "GroundArea", looked up once in Init; GroundOn and GroundOff fade its alpha
    /// between 0 and 0.2.
    /// </summary>
    GameObject SwordArea = null;

    /// <summary>
    /// Each pool serves one prefab from MyOriBullets; the inherited Bullets pool serves
    /// NormalAttack and BulletAtt's spirals.
    /// </summary>
    ObjectPool SBullets = new ObjectPool();
    ObjectPool WBullets = new ObjectPool();
    ObjectPool Fires = new ObjectPool();
    ObjectPool Swords = new ObjectPool();
    ObjectPool Bullet3s = new ObjectPool();
    ObjectPool Centers = new ObjectPool();
    ObjectPool Bounds = new ObjectPool();

    /// <summary>
    /// The first argument to each InitAsync matches the largest burst that pool serves: Bullets 400
    /// = 8 spirals × 50, SBullets 70 = 7 fans × 10, WBullets 50 = 10 spirals × 5, Bullet3s 216 = 6
    /// orbs × 6 waves × 6, Bounds 72 = 9 rings × 8.
    /// </summary>
    void Awake()
    {
        StartCoroutine(Bullets.InitAsync(400, 20, MyOriBullets[0]));
        StartCoroutine(SBullets.InitAsync(70, 35, MyOriBullets[1]));
        StartCoroutine(WBullets.InitAsync(50, 25, MyOriBullets[2]));
        StartCoroutine(Fires.InitAsync(6, 6, MyOriBullets[3]));
        StartCoroutine(Swords.InitAsync(1, 1, MyOriBullets[4]));
        StartCoroutine(Bullet3s.InitAsync(216, 36, MyOriBullets[5]));
        StartCoroutine(Centers.InitAsync(8, 8, MyOriBullets[6]));
        StartCoroutine(Bounds.InitAsync(72, 36, MyOriBullets[7]));
    }

    public override void Init()
    {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 100; 
        info.fDetectRange = 4;
        base.Init();

        // Each of the three coroutines loops forever; CheckBalrogState drifts the boss and
        // NormalAttack fires the periodic ring.
        ComeAnim(new System.Func<IEnumerator>[] 
        { StateMachine, CheckBalrogState, NormalAttack});
        SoundManager.Instance.Play("sfx_boss_09_voice_01");

        // The lookup runs only on the first Init, so later calls reuse the cached object.
        if (SwordArea == null)
        {
            SwordArea = transform.Find("GroundArea").gameObject;
        }
    }
    /// <summary>
    /// Stops every coroutine handle kept in liUsedCoroutines, then clears the list so the same
    /// handles are not stopped again on the next call.
    /// </summary>
    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine proc in liUsedCoroutines)
        {
            StopCoroutine(proc);
        }
        liUsedCoroutines.Clear();
    }
    /// <summary>
    /// Each liSeq string is a comma list of entries like "(name:2.5)": the first character of the
    /// part before ':' is dropped, giving "name", and the text after ':' up to ')' gives 2.5,
    /// parsed with the invariant culture so '.' is always the decimal point. Empty pieces, such as
    /// one left by a trailing comma, are skipped. A name missing from dicKorPatterns becomes a
    /// NonePattern entry, so each step keeps its delay and its place in the sequence.
    /// </summary>
    protected override void MakeMonstersSequence()
    {
        for (int i = 0; i < LoadData.liSeq.Count; i++)
        {
            List<string> liSeqStrs = new List<string>(LoadData.liSeq[i].Split(','));
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> liProc = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

            for (int j = 0; j < liSeqStrs.Count; j++)
            {
                if (liSeqStrs[j].Length > 0)
                {
                    string[] strs = liSeqStrs[j].Split(':');
                    string skey = strs[0].Substring(1, strs[0].Length - 1);
                    float fDelay = float.Parse(strs[1].Substring(0, strs[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);
                    if (dicKorPatterns.ContainsKey(skey))
                    {
                        liProc.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[skey], fDelay));
                    }
                    else
                    {
                        liProc.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), fDelay));
                    }
                }
            }
            info.liSeq.Add(liProc);
        }
    }

    /// <summary>
    /// Returns the objects of all eight pools, so no projectile outlives the boss.
    /// </summary>
    public override void ActionBeforeDie()
    {
        Bullets.AllFree();
        SBullets.AllFree();
        WBullets.AllFree();
        Fires.AllFree();
        Swords.AllFree();
        Bullet3s.AllFree();
        Centers.AllFree();
        Bounds.AllFree();
    }

    /// <summary>
    /// The names must be registered before MakeMonstersSequence runs, since it looks them up.
    /// Dictionary.Add throws on a repeated key, so this runs once per instance.
    /// </summary>
    protected override void ApplyData()
    {
        if (LoadData.liPattern_Kor.Count >= 0)
        {
            dicKorPatterns.Add("검공격", new MonsterPattern(SwordAtt));
            dicKorPatterns.Add("날개공격", new MonsterPattern(WingAtt));
            dicKorPatterns.Add("불꽃패턴", new MonsterPattern(FireAtt));
            dicKorPatterns.Add("구슬패턴", new MonsterPattern(BubbleAtt));
            dicKorPatterns.Add("검휘두르기", new MonsterPattern(FireSwordRotAtt));
            dicKorPatterns.Add("탄막", new MonsterPattern(BulletAtt));
            MakeMonstersSequence();
        }
    }

    /// <summary>
    /// Each frame, while a Target exists and bHumming is set, moves the boss along info.vDir; at
    /// fRunSpeed 1.65 and 60 fps that is about 0.0275 units per frame.
    /// </summary>
    IEnumerator CheckBalrogState()
    {
        while (true)
        {
            if (Target && info.bHumming)
            {
                transform.position = transform.position + (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Clears the bools att1 through attN, where N is the Animator's total parameter count, and
    /// turns drifting back on at the default speed.
    /// </summary>
    void IdleMode()
    {
        int nAttCount = GetComponent<Animator>().parameterCount;
        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = 0;
        info.fRunSpeed = info.fDefaultModeSpeed;
        info.bHumming = true;
        for (int i = 0; i < nAttCount; i++)
        {
            GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
        }
    }
  

    /// <summary>
    /// Shows SwordArea and raises its alpha from 0 to 0.2 over 1.5 s.
    /// </summary>
    IEnumerator GroundOn()
    {
        float timer = 0.0f;
        float mtimer = 1.5f;
        Color colStart = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Color colEnd = new Color(1.0f, 1.0f, 1.0f, 0.2f);

        SpriteRenderer spr = SwordArea.GetComponent<SpriteRenderer>();
        SwordArea.SetActive(true);
        spr.color = colStart;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            spr.color = Color.Lerp(colStart, colEnd, timer / mtimer);
        }
        spr.color = colEnd;
    }

    /// <summary>
    /// Fades SwordArea's alpha from 0.2 to 0 over _during seconds and then hides it; with _during 0
    /// the loop is skipped and it hides at once.
    /// </summary>
    IEnumerator GroundOff(float _during)
    {
        float timer = 0.0f;
        float mtimer = _during;
        Color colStart = new Color(1.0f , 1.0f , 1.0f , 0.2f);
        Color colEnd = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        SpriteRenderer spr = SwordArea.GetComponent<SpriteRenderer>();
        spr.color = colStart;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            spr.color = Color.Lerp(colStart, colEnd, timer / mtimer);
        }
        spr.color = colEnd;
        SwordArea.SetActive(false);
    }

    /// <summary>
    /// A firing cycle takes 4 s: 2 s idle, 1 s wind-up with att1, the ring, then 1 s before att1 is
    /// cleared. While a pattern runs without bCross, the loop yields one frame and goes back to its
    /// 2 s wait.
    /// </summary>
    IEnumerator NormalAttack()
    {
        while (true)
        {
            yield return new WaitForSeconds(2.0f);
            if (procCurrPattern == null || (procCurrPattern != null && bCross))
            {
                GetComponent<Animator>().SetBool("att1", true);
                yield return new WaitForSeconds(1f);
                // 360 / 36 is integer division giving exactly 10, so the 36 bullets cover the full
                // circle at 10° steps with speed 5.4.
                float slice = 360 / 36;
                for (int i = 0; i < 36; i++)
                {
                    float deg = slice * i;
                    GameObject goBullet = Bullets.Alloc();
                    if (goBullet)
                    {
                        goBullet.GetComponent<BulletCtrl>().Pool = Bullets;
                        goBullet.GetComponent<BulletCtrl>().Owner = gameObject;
                        goBullet.transform.position = transform.position;
                        goBullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, deg) * Vector3.right) * 5.4f;
                    }
                }
                yield return new WaitForSeconds(1f);
                GetComponent<Animator>().SetBool("att1", false);
            }
            else if (procCurrPattern != null && !bCross)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Fires 7 fans, 0.2 s apart, whose axes step from +90° to 0° of vDir in 15° steps (i = 6 gives
    /// 90 − 90 = 0).
    /// </summary>
    IEnumerator SwordAtt(float _during)
    {
        info.nState = 2;
        info.bHumming = false;

        GetComponent<Animator>().SetBool("att5", true);
        yield return new WaitForSeconds(0.12f);
        yield return new WaitForSeconds(1.0f);
        SoundManager.Instance.Play("sfx_boss_09_sword_tanmak_01");
        // Freeing the pool first leaves all 70 objects for the 7 × 10 bullets.
        SBullets.AllFree();
        for (int i = 0; i < 7; i++) 
        {
            Vector2 vs = (Quaternion.Euler(0, 0, 90.0f - 15.0f * i) * info.vDir).normalized;
            for (int j = 0; j < 10; j++)
            {
                GameObject goBullet = SBullets.Alloc();
                // Bullet j starts 0.25·j units out along a direction turned −30 + 5.5j degrees
                // from the fan axis, and flies at −45 + 5.5j degrees. For j = 9 it starts 2.25
                // units out at 19.5° and flies at 4.5°, so each fan leaves as a slanted line of
                // bullets.
                Vector2 cv = (Quaternion.Euler(0, 0, -30.0f + 5.5f * j) * vs).normalized;
                Vector3 pos = new Vector3(cv.x * 0.25f * j, cv.y * 0.25f * j, 0);
                if (goBullet)
                {
                    goBullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    goBullet.GetComponent<BulletCtrl>().Pool = SBullets;
                    goBullet.transform.position = SwordFirePos.transform.position + pos;
                    goBullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, -45.0f + 5.5f * j) * vs) * 4.68f;
                }
            }
            yield return new WaitForSeconds(0.2f);
        }

        GetComponent<Animator>().SetBool("att5", false);
        info.bHumming = true;
        info.nState = 1;
        procCurrPattern = null;
    }

    /// <summary>
    /// The left wing fires 5 spirals 0.24 s apart, each 5 bullets at 40, 22, 4, −14 and −32 degrees
    /// from vDir (slice = −90 / 5 = −18). The right wing then mirrors this from −40 in +18° steps.
    /// </summary>
    IEnumerator WingAtt(float _during)
    {
        info.nState = 2;
        GetComponent<Animator>().SetBool("att3", true);
        yield return new WaitForSeconds(0.5f);
        // bCross is set only after the 0.5 s wind-up and cleared after the 2 s tail, so
        // NormalAttack can overlap only that window.
        bCross = true;
        info.bHumming = false;
        WBullets.AllFree();
        SoundManager.Instance.Play("sfx_boss_09_wing_01");
        yield return new WaitForSeconds(0.32f);
        for(int i=0; i<5; i++)
        {
            // vDir is normalized and passed as the value at this call, so a spiral keeps the aim
            // it started with.
            StartCoroutine(Spiral(5, 40, -90, info.vDir.normalized, LWingFirePos));
            yield return new WaitForSeconds(0.24f);
        }
        for(int i=0; i<5; i++)
        {
            StartCoroutine(Spiral(5, -40, 90, info.vDir.normalized, RWingFirePos));
            yield return new WaitForSeconds(0.24f);
        }
        yield return new WaitForSeconds(2.0f);
        GetComponent<Animator>().SetBool("att3", false);
        bCross = false;
        info.bHumming = true;
        info.nState = 1;
        procCurrPattern = null;
    }

    /// <summary>
    /// Moves the boss from its position to the world origin over 1.5 s while CreateFire8 places 8
    /// centers on a radius-8 circle, also over 1.5 s (8 × 0.1875). The centers then slide to the
    /// origin over 1 s, each turned to face the boss, and the boss finishes with 9 rings of Bounds
    /// bullets.
    /// </summary>
    IEnumerator FireAtt(float _during)
    {
        info.nState = 2;
        info.bHumming = false;

        float timer = 0.0f;
        float mtimer = 1.5f;
        Centers.AllFree();
        Vector3 start = transform.position;
        Vector3 end = Vector3.zero;
        Vector3[] fpos = { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero,
                           Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero};

        for (int i = 0; i < 8; i++)
        {
            float sum = 45;
            float deg = sum * i;
            fpos[i] = new Vector3(8.0f*Mathf.Cos(deg* Mathf.Deg2Rad), 8.0f * Mathf.Sin(deg* Mathf.Deg2Rad) , 0);
        }

        SoundManager.Instance.Play("sfx_boss_09_fireflower_01");

        StartCoroutine(CreateFire8(fpos));
        
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            transform.position = Vector3.Lerp(start, end, timer / mtimer);

            Vector2 dd = (end - transform.position).normalized;
            // Vector2.Angle is unsigned (0–180), so directions below the x axis are mapped to 360
            // − angle; for example (0, −1) gives 360 − 90 = 270.
            float deg = dd.y < 0 ? 360 - Vector2.Angle(Vector2.right, dd) : Vector2.Angle(Vector2.right, dd);
            transform.rotation = Quaternion.Euler(0, 0, deg);
        }

        GetComponent<Animator>().SetBool("att1", true);
        timer = 0.0f;
        mtimer = 1.0f;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            for(int i=0; i<8; i++)
            {
                GameObject go = Centers.Get(i);
                if (go)
                {
                    Vector2 dd = (transform.position - go.transform.position).normalized;
                    float deg2 = dd.y < 0 ? 360 - Vector2.Angle(Vector2.right, dd) : Vector2.Angle(Vector2.right, dd);
                    go.transform.rotation = Quaternion.Euler(0, 0, deg2);
                    // The centers lerp from their ring positions to the world origin, not to the
                    // boss.
                    go.transform.position = Vector3.Lerp(fpos[i], Vector3.zero, timer / mtimer);
                }
            }
            
        }

        Fires.AllFree();
        Bounds.AllFree();

        // Each ring holds 8 bullets 45° apart at speed 6.48 and is turned 5° further than the last
        // (0° to 40°), with 0.15 s between rings.
        float f_slice = 45.0f;
        float f_sdeg = 0.0f;
        for (int i=0; i<9; i++)
        {
            for (int j=0; j<8; j++)
            {
                float deg = f_sdeg + f_slice * j;
                Vector2 dd = Quaternion.Euler(0, 0, deg) * Vector2.right;

                GameObject goBullet = Bounds.Alloc();
                if (goBullet)
                {
                    goBullet.GetComponent<BalrogHBulletCtrl>().Pool = Bounds;
                    goBullet.GetComponent<BalrogHBulletCtrl>().Owner = gameObject;
                    goBullet.transform.position = transform.position;
                    goBullet.transform.rotation = Quaternion.Euler(0, 0, deg);
                    goBullet.GetComponent<LinearMovable>().velocity = dd * 6.48f;
                    goBullet.GetComponent<BalrogHBulletCtrl>().Init();
                }
            }
            f_sdeg += 5.0f;
            yield return new WaitForSeconds(0.15f);
        }

        Centers.AllFree();

        GetComponent<Animator>().SetBool("att1", false);
        // Unlike the other patterns, this one leaves bHumming false, so drifting stays off after
        // it ends.
        info.bHumming = false;
        info.nState = 1;
        procCurrPattern = null;
    }
    /// <summary>
    /// Places 6 orbs 60° apart on a radius-3.5 circle around the world origin; CreateFire6 takes 6
    /// × 0.25 = 1.5 s, matching the wait. Each orb is then launched outward at 60·i degrees and
    /// speed 5.04, and its Init starts its own burst of Bullet3s children.
    /// </summary>
    IEnumerator BubbleAtt(float _during)
    {
        info.nState = 2;
        info.bHumming = false;
        Fires.AllFree();
        Vector3[] fpos = { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero,
                           Vector3.zero, Vector3.zero};
        for (int i = 0; i < 6; i++)
        {
            float sum = 60;
            float deg = sum * i;
            fpos[i] = new Vector3(3.5f * Mathf.Cos(deg * Mathf.Deg2Rad), 3.5f * Mathf.Sin(deg * Mathf.Deg2Rad), 0);
        }
        GetComponent<Animator>().SetBool("att1", true);

        SoundManager.Instance.Play("sfx_boss_09_beads_01");

        StartCoroutine(CreateFire6(fpos));

        yield return new WaitForSeconds(1.5f);
        for (int i=0; i<6; i++)
        {
            GameObject goBullet = Fires.Get(i);
            if (goBullet)
            {
                goBullet.GetComponent<BalrogFBulletCtrl>().Pool = Fires;
                // cpool is the pool each orb draws its child bullets from.
                goBullet.GetComponent<BalrogFBulletCtrl>().cpool = Bullet3s;
                goBullet.GetComponent<BalrogFBulletCtrl>().Owner = gameObject;
                goBullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, 60f * i) * Vector3.right) * 5.04f;
                goBullet.GetComponent<BalrogFBulletCtrl>().Init();
            }
        }
        GetComponent<Animator>().SetBool("att1", false);
        info.bHumming = true;
        info.nState = 1;
        procCurrPattern = null;
    }

    /// <summary>
    /// GroundOn runs alongside: a speech line after 1 s, a sound cue 0.5 s later, then a 0.12 s
    /// att4 pulse. The sword then sweeps around the boss three times.
    /// </summary>
    IEnumerator FireSwordRotAtt(float _during)
    {
        StartCoroutine(GroundOn());
        yield return new WaitForSeconds(1.0f);
        GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Balrog_Ment3"), 1.5f);

        info.nState = 2;
        info.bHumming = false;
        SoundManager.Instance.Play("sfx_boss_09_swordspin_startsign_01");
        yield return new WaitForSeconds(0.5f);

        GetComponent<Animator>().SetBool("att4", true);
        yield return new WaitForSeconds(0.12f);
        GetComponent<Animator>().SetBool("att4", false);

        Swords.AllFree();
        GameObject sw = Swords.Alloc();
        sw.transform.position = SwordSommonPos.transform.position;

        StartCoroutine(GroundOff(0.5f));

        for (int i = 0; i < 3; i++)
        {
            float timer = 0.0f;
            float mtimer = 0.8f;
            float degSum = 360;
            // Each sweep starts again at vDir's angle, using the same 0–360 mapping as FireAtt.
            float curdeg = info.vDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, info.vDir)
                                                   : Vector2.Angle(Vector2.right, info.vDir);

            SoundManager.Instance.Play("sfx_boss_09_swordspin_spin_01");
            SoundManager.Instance.Play("sfx_boss_02_ax_throw_01");
            while (timer < mtimer)
            {
                yield return null;
                timer += Time.deltaTime;
                // 360° over 0.8 s is 450° per second; the sword stays 10 units from the boss's
                // current position, so it follows the boss as it moves.
                curdeg += Time.deltaTime * (degSum / mtimer);

                sw.transform.position = transform.position
                    + (Quaternion.Euler(0, 0, curdeg) * Vector2.right).normalized * 10.0f;
                sw.transform.rotation = Quaternion.Euler(0, 0, curdeg);
            }
        }

        sw.transform.parent = null;
        Swords.Free(sw);
        
        info.bHumming = true;
        info.nState = 1;
        procCurrPattern = null;
    }
    /// <summary>
    /// After a 2 s wind-up, starts 4 clockwise spirals at 0/90/180/270° and 4 mirrored ones. Each
    /// spiral lasts 50 × 0.1 = 5 s, and 8 × 50 = 400 is the whole Bullets pool, hence the AllFree
    /// first.
    /// </summary>
    IEnumerator BulletAtt(float _during)
    {
        info.nState = 2;
        info.bHumming = false;

        GetComponent<Animator>().SetBool("att1", true);
        yield return new WaitForSeconds(2.0f);
        GetComponent<Animator>().SetBool("att1", false);
        Bullets.AllFree();
        for (int i=0; i<4; i++)
        {
            StartCoroutine(Spiral(90 * i));
        }
        for (int i=0; i<4; i++)
        {
            StartCoroutine(Spiral_Back(90 *i));
        }

        // The pattern ends after the sequence's delay, _during, whether or not the spirals have
        // finished.
        yield return new WaitForSeconds(_during);
        info.bHumming = true;
        info.nState = 1;
        procCurrPattern = null;
    }
    /// <summary>
    /// A failed Alloc is skipped but the 0.25 s wait still runs, so placement always takes 1.5 s.
    /// </summary>
    IEnumerator CreateFire6(Vector3[] _fpos)
    {
        float tslice = 0.25f;
        for (int i = 0; i < 6; i++)
        {
            GameObject goBullet = Fires.Alloc();
            if (goBullet)
            {
                goBullet.transform.position = _fpos[i];
            }
            yield return new WaitForSeconds(tslice);
        }
    }
    /// <summary>
    /// Each center is turned to 45·i degrees, the same angle as its position in _fpos.
    /// </summary>
    IEnumerator CreateFire8(Vector3[] _fpos)
    {
        float tslice = 0.1875f;
        float slice = 45;
        for(int i=0; i<8; i++)
        {
            GameObject goBullet = Centers.Alloc();
            if (goBullet)
            {
                goBullet.transform.rotation = Quaternion.Euler(0, 0, slice * i);
                goBullet.transform.position = _fpos[i];
            } 
            yield return new WaitForSeconds(tslice);
        }
    }
    /// <summary>
    /// Fires _count bullets from _startdeg in steps of _maxdeg / _count, 0.15 s apart. The center
    /// position is read once, so bullets keep coming from where the wing was at the start.
    /// </summary>
    IEnumerator Spiral(int _count,float _startdeg , float _maxdeg, Vector2 _dir, GameObject _center)
    {
        float slice = _maxdeg / _count;
        Vector3 center = _center.transform.position;

        for (int i = 0; i < _count; i++)
        {
            float deg = _startdeg + slice * i;
            Vector2 bdir = Quaternion.Euler(0, 0, deg) * _dir;
            GameObject goBullet = WBullets.Alloc();
            if (goBullet)
            {
                goBullet.GetComponent<BulletCtrl>().Owner = gameObject;
                goBullet.GetComponent<BulletCtrl>().Pool = WBullets;
                goBullet.transform.position = center;
                goBullet.GetComponent<LinearMovable>().velocity = bdir * 4.2f;
            }
            yield return new WaitForSeconds(0.15f);
        }
    }
    /// <summary>
    /// The angle is computed before the increments. With _create_deg 0, bullets go 0°, 21°, 27°, …:
    /// 6° per step (4.5 + 1.5), with 15° jumps added after i = 0, 10, 20, 30 and 40.
    /// </summary>
    IEnumerator Spiral(float _create_deg)
    {
        float start_deg = 0.0f;
        float create_deg = _create_deg;
        for (int i = 0; i < 50; i++)
        {
            float deg = create_deg + start_deg + 4.5f * i;
            Vector2 dir = Quaternion.Euler(0, 0, deg) * Vector2.right;
            GameObject goBullet = Bullets.Alloc();
            if (goBullet)
            {
                goBullet.GetComponent<BulletCtrl>().Pool = Bullets;
                goBullet.GetComponent<BulletCtrl>().Owner = gameObject;
                goBullet.transform.position = transform.position;
                goBullet.GetComponent<LinearMovable>().velocity = dir * 5.04f;
            }
            start_deg += 1.5f;
            if (i % 10 == 0)
            {
                create_deg += 15.0f;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Mirror of Spiral(float): the same 6° steps and 15° jumps, but turning the other way.
    /// </summary>
    IEnumerator Spiral_Back(float _create_deg)
    {
        float start_deg = 0.0f;
        float create_deg = _create_deg;
        for (int i = 0; i < 50; i++)
        {
            float deg = create_deg + start_deg - 4.5f * i;
            Vector2 dir = Quaternion.Euler(0, 0, deg) * Vector2.right;
            GameObject goBullet = Bullets.Alloc();
            if (goBullet)
            {
                goBullet.GetComponent<BulletCtrl>().Pool = Bullets;
                goBullet.GetComponent<BulletCtrl>().Owner = gameObject;
                goBullet.transform.position = transform.position;
                goBullet.GetComponent<LinearMovable>().velocity = dir * 5.04f;
            }
            start_deg -= 1.5f;
            if (i % 10 == 0)
            {
                create_deg -= 15.0f;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

}
