/*
 * Runs a boss that stays in one place. Awake fills one object pool per projectile type. Init pins
 * the body in place and passes StateMachine, CheckDragonState and NormalAttack to ComeAnim.
 * ApplyData maps pattern names from loaded data to attack coroutines, and MakeMonstersSequence
 * turns them into timed steps in info.liSeq. Each attack coroutine sets info.nState and animator
 * flags, fires from the pools, then clears procCurrPattern; NormalAttack polls that field, so
 * normal fire pauses while an attack runs. vMouseDir is refreshed every frame and steers the lava
 * line and the middle arrow lane.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonCtrl : MonsterBase
{
    [Header("")]
    public GameObject Head;
    public GameObject FirePos;
    public GameObject [] Jual;
    public GameObject sprPrint;
    /// <summary>
    /// Set to true only during the 1.5 s swing window of TailAtt; nothing in this class reads it.
    /// </summary>
    public bool bTail = false;
    /// <summary>
    /// Unit direction from Head to FirePos, rewritten every frame by CheckDragonState; this default
    /// only holds until that coroutine first runs.
    /// </summary>
    public Vector2 vMouseDir = Vector2.down;

    /// <summary>
    /// Each pool is filled in Awake from a fixed MyOriBullets slot and freed in ActionBeforeDie;
    /// several attacks call AllFree on their pool before reusing it.
    /// </summary>
    public ObjectPool cocos = new ObjectPool();
    public ObjectPool Meteos = new ObjectPool();
    public ObjectPool Bullet3s = new ObjectPool();
    public ObjectPool Lavas = new ObjectPool();
    public ObjectPool CoAfter = new ObjectPool();
    public ObjectPool Arrows = new ObjectPool();
    public ObjectPool SBullets = new ObjectPool();
    public ObjectPool Chains = new ObjectPool();

    /// <summary>
    /// Starts one asynchronous fill per pool, so MyOriBullets needs at least nine prefabs in the
    /// order listed; the Bullets pool is inherited.
    /// </summary>
    private void Awake()
    {
        StartCoroutine(Bullets.InitAsync(6, 6, MyOriBullets[0]));           // normal
        StartCoroutine(cocos.InitAsync(20, 20, MyOriBullets[1]));           // att1 : coco
        StartCoroutine(Meteos.InitAsync(30, 30, MyOriBullets[2]));          // att1 : meteo
        StartCoroutine(Bullet3s.InitAsync(40, 40, MyOriBullets[3]));        // normal
        StartCoroutine(Lavas.InitAsync(100, 50, MyOriBullets[4]));          // att1 : lava
        StartCoroutine(CoAfter.InitAsync(160, 20, MyOriBullets[5]));        // att1 : coco after
        StartCoroutine(Arrows.InitAsync(171, 17, MyOriBullets[6]));         // att2 : fire arrow
        StartCoroutine(SBullets.InitAsync(30, 30, MyOriBullets[7]));        // att2 : smallball
        StartCoroutine(Chains.InitAsync(9, 9, MyOriBullets[8]));            // att3 : chain
    }

    private void Start()
    {
        // Zeroes rotation and clears bHumming on the first frame, the same reset that Init and
        // FreezeTransform apply.
        info.bHumming = false;
        transform.rotation = Quaternion.Euler(0, 0, 0);
    }

    public override void Init()
    {
        // Boss stats are written before base.Init() runs; HP starts full at 100.
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 100;
        info.fDetectRange = 4;
        info.bHumming = false;
        transform.rotation = Quaternion.Euler(0, 0, 0);
        base.Init();

        // FreezeTransform is started directly rather than through liUsedCoroutines, so
        // CancelAllState does not stop it.
        info.vDir = Vector2.right;
        StartCoroutine(FreezeTransform());
        ComeAnim(
            () => StateMachine(),
            () => CheckDragonState(),
            () => NormalAttack()
            );

        // The opening sound depends only on the main mode; any other mode plays nothing here.
        if(AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
            SoundManager.Instance.Play("sfx_boss_10_voice_01");
        else if(AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial)
            SoundManager.Instance.Play("sfx_boss_10_firearrow");
    }

    public override void CancelAllState()
    {
        // Stops the base state, then every coroutine recorded in liUsedCoroutines. Clearing the
        // list keeps a later cancel from stopping handles that are already finished.
        base.CancelCurrentState();

        foreach (var each in liUsedCoroutines)
            StopCoroutine(each);
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        // Calls AllFree on all nine pools, so every pooled projectile is returned before the
        // dragon dies.
        Bullets.AllFree();
        cocos.AllFree();
        Meteos.AllFree();
        Bullet3s.AllFree();
        Lavas.AllFree();
        CoAfter.AllFree();
        Arrows.AllFree();
        SBullets.AllFree();
        Chains.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        // Each liSeq entry becomes one sequence of comma-separated items in the form (name:value).
        // For example "(A:2.5),(B:1)" gives two steps: pattern A with 2.5 and pattern B with 1.
        for (int nSeq = 0; nSeq < LoadData.liSeq.Count; ++nSeq)
        {
            // 패턴 : 특정시간
            var liSeqList = new List<string>(LoadData.liSeq[nSeq].Split(','));

            var liMySeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
            for (int ptn = 0; ptn < liSeqList.Count; ++ptn)
            {
                // Empty items are skipped, such as the one after a trailing comma.
                if (liSeqList[ptn].Length > 0)
                {
                    var motionData = liSeqList[ptn].Split(':');
                    // Drops the leading character of the name. An item with no ':' makes
                    // motionData[1] throw. An item with no ')' makes IndexOf return -1, and
                    // Substring then throws.
                    string pattern = motionData[0].Substring(1, motionData[0].Length - 1);
                    // The invariant culture keeps '.' as the decimal separator whatever the device
                    // locale.
                    float during = System.Convert.ToSingle(motionData[1].Substring(0, motionData[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);

                    // A name not registered in ApplyData still takes up a step; it runs
                    // NonePattern with the parsed duration.
                    if (dicKorPatterns.ContainsKey(pattern))
                        liMySeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[pattern], during));
                    else
                        liMySeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>((_) => NonePattern(_), during));
                }
            }

            info.liSeq.Add(liMySeq);
        }
    }

    protected override void ApplyData()
    {
        if (LoadData.liPattern_Kor.Count >= 0)
        {
            // Registers the six pattern names that sequence data may use. Dictionary.Add throws on
            // a duplicate key, so running ApplyData twice on the same dictionary fails.
            // MakeMonstersSequence must run after this, because it looks the names up here.
            dicKorPatterns.Add("브레스", (during) => BreathAtt(during));
            dicKorPatterns.Add("꼬리공격", (during) => TailAtt(during));
            dicKorPatterns.Add("코코볼", (during) => CocoAtt(during));
            dicKorPatterns.Add("메테오", (during) => MeteoAtt(during));
            dicKorPatterns.Add("불화살", (during) => ArrowAtt(during));
            dicKorPatterns.Add("사슬", (during) => ChainAtt(during));

            MakeMonstersSequence();
        }
    }

    IEnumerator CheckDragonState()
    {
        while (true)
        {
            // Recomputed every frame so that CreateLava and ArrowAtt always read the current aim
            // from head to fire point.
            vMouseDir = (FirePos.transform.position - Head.transform.position).normalized;
            yield return null;
        }
    }

    IEnumerator FreezeTransform()
    {
        while (true)
        {
            // Each frame, position is reset to vInitPos and rotation to zero, so any other
            // movement lasts at most one frame.
            info.bHumming = false;
            transform.position = vInitPos;
            transform.rotation = Quaternion.Euler(0, 0, 0);
            yield return null;
        }
    }

    void IdleMode()
    {
        // Clears the bools att1 to attN, where N counts every Animator parameter, not just the
        // bool ones. Target is looked up again by the Player tag on each call.
        int nPara = GetComponent<Animator>().parameterCount;
        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = 0;
        info.fRunSpeed = info.fDefaultModeSpeed;
        info.bHumming = false;

        for (int i = 0; i < nPara; ++i)
            GetComponent<Animator>().SetBool(string.Format("att{0}", (i + 1)), false);

    }

    IEnumerator NormalAttack()
    {
        while (true)
        {
            // procCurrPattern is not null while an attack coroutine runs. Each attack sets it back
            // to null when it ends, and normal fire resumes here.
            if (procCurrPattern != null)
            {
                yield return null;
                continue;
            }

            // The integer Random.Range excludes its maximum, so rnd is 0, 1 or 2: a homing burst
            // only, a spread only, or both.
            int rnd = UnityEngine.Random.Range(0, 3);
            if( rnd == 0 )
            {
                // A homing burst needs 3 bullets; if fewer than 3 are unused, AllFree is called on
                // the whole pool first.
                if (Bullets.GetNoneUsingCount() < 3)
                    Bullets.AllFree();
                Jual[0].SetActive(false);
                Jual[1].SetActive(true);
                // Three shots at -30, 0 and +30 degrees from the line to the target, 0.1 s apart.
                for (int i = 0; i < 3; ++i)
                {
                    // 추적 = 3발
                    NormalAttack_Homming(-30 + 30 * i, Jual[1].transform.position);
                    yield return new WaitForSeconds(0.1f);
                }
            }
            else if(rnd == 1)
            {
                if (Bullet3s.GetNoneUsingCount() < 20)
                    Bullet3s.AllFree();
                Jual[0].SetActive(true);
                Jual[1].SetActive(false);
                // Four calls at rot 0, 10.5, 21 and 31.5 degrees, each firing five bullets, so one
                // spread uses 20, the threshold checked above.
                for (int i = 0; i < 4; ++i)
                {
                    // 확산 = 4발
                    NormalAttack_Bullet(10.5f * i, Jual[0].transform.position);
                    yield return new WaitForSeconds(0.1f);
                }
            }
            else
            {
                if (Bullets.GetNoneUsingCount() < 3)
                    Bullets.AllFree();
                if (Bullet3s.GetNoneUsingCount() < 20)
                    Bullet3s.AllFree();
                Jual[0].SetActive(true);
                Jual[1].SetActive(true);
                for (int i = 0; i < 3; ++i)
                {
                    // 추적 = 3발
                    NormalAttack_Homming(-30 + 30 * i, Jual[1].transform.position);
                    yield return new WaitForSeconds(0.1f);
                }
                for (int i = 0; i < 4; ++i)
                {
                    // 확산 = 4발
                    NormalAttack_Bullet(10.5f * i, Jual[0].transform.position);
                    yield return new WaitForSeconds(0.1f);
                }
            }
            // Wait between bursts. An attack that starts during this wait holds the loop at the
            // check above on the next pass.
            yield return new WaitForSeconds(5.5f);

        }
    }

    IEnumerator BreathAtt(float _during)
    {
		if (!AppData.bTutorial) {
			gameObject.GetComponentInChildren<BossTolk> ().Tolk (LocalizedDiscription.GetDiscript("disc_RedDragon_Ment6"), 1.5f);
		}
        var area = transform.Find("breathArea").gameObject;
        // The warning area blinks three times (0.07 s off, then 0.07 s on) and then stays lit
        // until the breath ends.
        for (int i = 0; i < 3; ++i)
        {
            yield return new WaitForSeconds(0.07f);
            area.SetActive(true);
            yield return new WaitForSeconds(0.07f);
            area.SetActive(false);
        }
        area.SetActive(true);
        info.nState = 2;
        GetComponent<Animator>().SetBool("att1", true);
        yield return new WaitForSeconds(0.55f);

        // Lava left from an earlier breath is freed before new tiles are laid.
        Lavas.AllFree();
        var fire = transform.Find("Head").Find("RedDragon_Flame").gameObject;
        var mouse = transform.Find("Head").Find("mouse").gameObject;
        fire.SetActive(true);
        fire.GetComponentInChildren<ParticleSystem>().Play();
        // CreateLava runs for 3.5 s, the same as the wait below, so lava stops being laid about
        // when the flame goes out.
        StartCoroutine(CreateLava(mouse));
        yield return new WaitForSeconds(3.5f);

        fire.GetComponentInChildren<ParticleSystem>().Stop();
        fire.SetActive(false);
        GetComponent<Animator>().SetBool("att1", false);
        area.SetActive(false);
        info.nState = 1;
        // Clearing procCurrPattern lets NormalAttack resume.
        procCurrPattern = null;
    }

    IEnumerator TailAtt(float _during)
    {
        SoundManager.Instance.Play("sfx_boss_10_tail_startsign_01");
        GetComponent<Animator>().SetBool("att2", true);
        var area = transform.Find("breathArea").gameObject;
        // A 1.3 s wind-up after the warning sound, then the same three-blink warning that
        // BreathAtt uses.
        yield return new WaitForSeconds(1.3f);

        for (int i = 0; i < 3; ++i)
        {
            yield return new WaitForSeconds(0.07f);
            area.SetActive(true);
            yield return new WaitForSeconds(0.07f);
            area.SetActive(false);
        }
        area.SetActive(true);
        SoundManager.Instance.Play("sfx_boss_10_tail_swing_01");
        yield return new WaitForSeconds(0.6f);
        // For 1.5 s nState is 2 and bTail is true. Both drop back before the ring of small bullets
        // is placed.
        info.nState = 2;
        bTail = true;
        yield return new WaitForSeconds(1.5f);
        info.nState = 1;
        bTail = false;

        SBullets.AllFree();
        // Each ring places 10 bullets on an ellipse with radii 7 and 3.5 around (0, 3), at 350,
        // 332, down to 188 degrees (18-degree steps). The three rings reuse the same points, 0.05
        // s apart: 30 placements over 1.5 s.
        Vector3 center = new Vector3(0, 3, 0);
        float xr = 7;
        float yr = 3.5f;
        float slice = 18.0f;
        float sdeg = 350;

        for (int n = 0; n < 3; ++n)
        {
            for (int i = 0; i < 10; ++i)
            {
                float deg = sdeg - slice * i;
                var bullet = SBullets.Alloc();
                Vector3 pos = new Vector3(xr * Mathf.Cos(deg * Mathf.Deg2Rad), yr * Mathf.Sin(deg * Mathf.Deg2Rad), 0);
                Vector2 dir = (center + pos - center).normalized;
                // Vector2.Angle only returns 0 to 180, so directions below the x axis are mirrored
                // to get 0 to 360. At 350 degrees pos is about (6.89, -0.61), which gives about
                // 355.
                float bdeg = dir.y < 0 ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.GetComponent<BulletCtrl>().Pool = SBullets;
                    bullet.transform.position = center + pos;
                    bullet.transform.rotation = Quaternion.Euler(0, 0, bdeg);
                }

                yield return new WaitForSeconds(0.05f);
            }
        }
        // Launches bullets in pool-slot order through SBullets.Get(idx), and idx advances only
        // when a bullet is found. Each wave of 10 flies along its own facing at speed 16, with
        // 0.15 s between waves.
        int idx = 0;
        for (int n = 0; n < 3; ++n)
        {
            for (int i = 0; i < 10; ++i)
            {
                var bullet = SBullets.Get(idx);
                if(bullet)
                {
                    bullet.GetComponent<LinearMovable>().velocity = (Vector2)bullet.transform.right * 16;
                    idx++;
                }
            }
            yield return new WaitForSeconds(0.15f);
        }

        area.SetActive(false);
        GetComponent<Animator>().SetBool("att2", false);

        info.nState = 1;
        procCurrPattern = null;

        yield break;
    }

    IEnumerator CocoAtt(float _during)
    {
        // Unlike most attacks, this one ends at nState 0, and it also waits the sequence's _during
        // value after the animation.
        info.nState = 2;
        GetComponent<Animator>().SetBool("att3", true);
        yield return new WaitForSeconds(0.3f);
       
        // FireCocoball runs on its own. With n balls it spends between 0.1n and 0.7n seconds,
        // which can outlast the 3.7 s wait below.
        StartCoroutine(FireCocoball());

        yield return new WaitForSeconds(3.7f);

        GetComponent<Animator>().SetBool("att3", false);

        yield return new WaitForSeconds(_during);

        info.nState = 0;
        procCurrPattern = null;

        yield break;
    }

    IEnumerator MeteoAtt(float _during)
    {
        info.nState = 2;
        GetComponent<Animator>().SetBool("att3", true);
        yield return new WaitForSeconds(0.3f);
        SoundManager.Instance.Play("sfx_boss_10_meteo_01");
        // MeteoAtt never clears procCurrPattern itself. FireMeteo does that after its last meteor,
        // so the attack lasts as long as the meteor drop.
        StartCoroutine(FireMeteo());
        yield return new WaitForSeconds(3.7f);

        GetComponent<Animator>().SetBool("att3", false);

        yield break;
    }

    IEnumerator ArrowAtt(float _during)
    {
        // Six points of an arrowhead pointing along +x, with the tip at 6 and widening back to x =
        // 5.
        Vector3[] arrow_shape = {
        new Vector3(6, 0, 0),
            new Vector3(5.5f, 0.25f, 0), new Vector3(5.5f, -0.25f, 0),
            new Vector3(5, 0.45f, 0), new Vector3(5, 0, 0), new Vector3(5, -0.45f, 0)
            ,
        };

        // 13 points on a half ellipse from -90 to +90 degrees in 15-degree steps, with x radius 4
        // and y radius 8. They run from (0, -8) through (4, 0) to (0, 8), behind the arrowhead.
        Vector3[] bow_shape = new Vector3[13];

        float slice = 15.0f;
        float sdeg = -90;
        for (int i = 0; i < 13; ++i)
        {
            float deg = sdeg + slice * i;
            float _x = Mathf.Cos(deg * Mathf.Deg2Rad);
            float _y = Mathf.Sin(deg * Mathf.Deg2Rad);
            bow_shape[i] = new Vector3(4 * _x, 8 * _y, 0);
        }

        info.nState = 2;
        GetComponent<Animator>().SetBool("att3", true);
        yield return new WaitForSeconds(0.3f);

        // Three lanes: down turned 45 degrees counterclockwise (about (0.71, -0.71)), the current
        // head aim, and down turned 45 degrees clockwise (about (-0.71, -0.71)). They pair by
        // index with the three fire positions.
        Vector2[] ori_dir = {
        (Quaternion.Euler(0, 0, 45)*Vector2.down),
            vMouseDir.normalized,
            (Quaternion.Euler(0, 0, -45)*Vector2.down)
        };
        Vector3[] fire_pos = { Jual[1].transform.position, transform.Find("Head").Find("mouse").position, Jual[0].transform.position };

        SoundManager.Instance.Play("sfx_boss_10_firearrow_01");

        // Each volley gives every lane 6 arrowhead and 13 bow points, 57 arrows in all; three
        // volleys 1.5 s apart make 171. All arrows in a lane share one velocity, so the shape
        // holds together in flight.
        for (int n = 0; n < 3; ++n)
        {
            for (int j = 0; j < 3; ++j)
            {
                for (int i = 0; i < 6; ++i)
                {
                    Vector2 dir = ori_dir[j];
                    float deg = dir.y < 0 ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
                    float ccos = Mathf.Cos(deg * Mathf.Deg2Rad);
                    float ssin = Mathf.Sin(deg * Mathf.Deg2Rad);
                    Vector3 center = fire_pos[j];
                    // A 2D rotation of the template point by deg, then an offset to the lane's
                    // fire point. For lane 0 deg is 315, so the tip (6, 0) lands at about (4.24,
                    // -4.24) from its fire point.
                    Vector3 rot_shape = new Vector3(ccos * arrow_shape[i].x - ssin * arrow_shape[i].y, ssin * arrow_shape[i].x + ccos * arrow_shape[i].y, 0);
                    var arrow = Arrows.Alloc();
                    if (arrow)
                    {
                        arrow.GetComponent<BulletCtrl>().Owner = gameObject;
                        arrow.GetComponent<BulletCtrl>().Pool = Arrows;
                        arrow.transform.position = center + rot_shape;
                        arrow.transform.rotation = Quaternion.Euler(0, 0, deg);
                        arrow.GetComponent<LinearMovable>().velocity = dir * 6.05f;
                    }
                }
                // The bow points use the same rotation, speed and facing, so the arc trails behind
                // the arrowhead.
                for (int i = 0; i < 13; ++i)
                {
                    Vector2 dir = ori_dir[j];
                    float deg = dir.y < 0 ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
                    float ccos = Mathf.Cos(deg * Mathf.Deg2Rad);
                    float ssin = Mathf.Sin(deg * Mathf.Deg2Rad);
                    Vector3 center = fire_pos[j];
                    Vector3 rot_shape = new Vector3(ccos * bow_shape[i].x - ssin * bow_shape[i].y, ssin * bow_shape[i].x + ccos * bow_shape[i].y, 0);
                    var arrow = Arrows.Alloc();
                    if (arrow)
                    {
                        arrow.GetComponent<BulletCtrl>().Owner = gameObject;
                        arrow.GetComponent<BulletCtrl>().Pool = Arrows;
                        arrow.transform.position = center + rot_shape;
                        arrow.transform.rotation = Quaternion.Euler(0, 0, deg);
                        arrow.GetComponent<LinearMovable>().velocity = dir * 6.05f;
                    }
                }
            }
            yield return new WaitForSeconds(0.5f + 1f);
        }

        GetComponent<Animator>().SetBool("att3", false);
        info.nState = 1;
        procCurrPattern = null;
        yield break;
    }

    IEnumerator ChainAtt(float _during)
    {
        SoundManager.Instance.Play("sfx_boss_10_chain_startsign_01");
        info.nState = 2;
        GetComponent<Animator>().SetBool("att3", true);
        yield return new WaitForSeconds(0.3f);

        Chains.AllFree();
        // Lays Chains.Count chains 4 units apart, starting at x = -16 at height 7.32; with nine
        // chains they span -16 to 16.
        for (int i = 0; i < Chains.Count; ++i)
        {
            Vector2 pos = new Vector2(-16 + i * 4, 7.32f);
            var obj = Chains.Alloc();
            if (obj)
            {
                obj.transform.position = pos;
                obj.GetComponent<RedDragonChainCtrl>().Owner = this.gameObject;
                obj.GetComponent<RedDragonChainCtrl>().Init();
            }
        }
        yield return new WaitForSeconds(3.7f);

        GetComponent<Animator>().SetBool("att3", false);

        // Like CocoAtt, this attack waits _during after the animation ends before it releases the
        // pattern.
        yield return new WaitForSeconds(_during);

        info.nState = 1;
        procCurrPattern = null;

        yield break;
    }

    IEnumerator CreateLava(GameObject _mouse)
    {
        float timer = 0;
        float mtimer = 3.5f;
        // About 30 ticks over 3.5 s, each about 0.117 s long.
        var tslice = mtimer / 30.0f;
        var area = transform.Find("breathArea").gameObject;
        while (timer < mtimer)
        {
            // Up to seven candidate tiles per tick, along vMouseDir at 1.5, 3, up to 10.5 units
            // from the mouth. Each candidate is kept with about a 60% chance.
            for (int i = 0; i < 7; ++i)
            {
                if (UnityEngine.Random.value > 0.4f)
                {
                    Vector2 pos = _mouse.transform.position + (Vector3)(vMouseDir.normalized * 1.5f * (i + 1));
                    // Snaps to a 1.12-unit grid by truncating toward zero: x = 2.5 gives 2, so
                    // 2.24; x = -2.5 gives -2, so -2.24.
                    int xpos = (int)(pos.x / 1.12f);
                    int ypos = (int)(pos.y / 1.12f);
                    pos.x = xpos * 1.12f;
                    pos.y = ypos * 1.12f;
                    // Only tiles inside the polygon of the breath warning area are placed.
                    if (area.GetComponent<PolygonCollider2D>().OverlapPoint(pos))
                    {
                        var lava = Lavas.Alloc();
                        if (lava)
                        {
                            lava.GetComponent<RedDragonLavaCtrl>().Owner = gameObject;
                            lava.GetComponent<RedDragonLavaCtrl>().Pool = Lavas;
                            lava.transform.position = pos;
                            // The Init argument grows with the number of lava tiles in use: with
                            // 10 in use and i = 2, it is 3 + 0.15 * 8 = 4.2.
                            lava.GetComponent<RedDragonLavaCtrl>().Init(3 + 0.15f * (Lavas.GetUsingCount() - i));
                        }
                    }
                }
            }
            yield return new WaitForSeconds(tslice);
            timer += tslice;
        }
        yield break;
    }

    IEnumerator FireCocoball()
    {
        int nBalls = cocos.Count;

        float fHummingTime = 1f;

        // World bounds are -16 to 16 by -8 to 8; goal points outside them are clamped onto this
        // box.
        var rcWorld = new Rect(new Vector2(-16, -8), new Vector2(32, 16));
        cocos.AllFree();
        CoAfter.AllFree();

        for (int i = 0; i < nBalls; ++i)
        {
            yield return new WaitForSeconds(Random.Range(0.1f, 0.7f));

            var obj = cocos.Alloc();
            if (obj)
            {
                var rc = new Rect((Vector2)(transform.position - (Vector3)(Vector2.one * -2.0f)), Vector2.one * 4);
                // start is a random point inside the 4-by-4 rect rc. goal is a random point within
                // ±5.5 by ±3 of the target. fTimer is set to 1 before Init.
                Vector3 tpos = new Vector3(Random.Range(rc.xMin, rc.xMax), Random.Range(rc.yMin, rc.yMax), 0);

                obj.GetComponent<RedDragonsCoco>().owner = gameObject;
                obj.transform.position = transform.position;
                obj.GetComponent<RedDragonsCoco>().start = tpos;

                Vector3 dtPos = Target.transform.position + new Vector3(Random.Range(-5.5f, 5.5f), Random.Range(-3.0f, 3.0f), 0);
                if (!rcWorld.Contains(dtPos))
                {
                    dtPos.x = Mathf.Clamp(dtPos.x, -16, 16);
                    dtPos.y = Mathf.Clamp(dtPos.y, -8, 8);
                }

                obj.GetComponent<RedDragonsCoco>().fTimer = fHummingTime;
                obj.GetComponent<RedDragonsCoco>().goal = dtPos;
                obj.GetComponent<RedDragonsCoco>().Init();
            }
        }
    }
    public void AfterCoco(Vector3 _pos)
    {
        // Eight bullets (360 / 45) leave _pos at 0, 45, up to 315 degrees, each moving outward at
        // speed 4.68.
        float cslice = 45;
        for (int i = 0; i < 360 / cslice; ++i)
        {
            float deg = cslice * i;
            Vector2 rdir = Quaternion.Euler(0, 0, deg) * Vector2.right;
            var cb = CoAfter.Alloc();
            if (cb)
            {
                cb.GetComponent<BulletCtrl>().Owner = gameObject;
                cb.GetComponent<BulletCtrl>().Pool = CoAfter;
                cb.transform.position = _pos;
                cb.GetComponent<LinearMovable>().velocity = rdir * 4.68f;
            }
        }
    }

    IEnumerator FireMeteo()
    {
        Meteos.AllFree();
        int[] idx = new int[Meteos.Count];
        Vector2[] poss = new Vector2[Meteos.Count];
        // Spreads Count drop points over 30 units, from x = -15 at height 6.75. With 30 meteors
        // they are 1 unit apart, from -15 to 14.
        float xslice = 30.0f / Meteos.Count;

        for (int i = 0; i < Meteos.Count; ++i)
        {
            poss[i] = new Vector2(-15 + xslice * i, 6.75f);
            idx[i] = i;
        }
        // Shuffled slot indices make the meteors fall in random order; each Alloc(did) gets the
        // index that matches its column in poss.
        var cIdx = new List<int>(idx);
        AppData.RandomShuffle.ShuffleList(ref cIdx);

        for (int i = 0; i < cIdx.Count; ++i)
        {
            int did = cIdx[i];
            var cb = Meteos.Alloc(did);
            if (cb)
            {
                cb.GetComponent<RedDragonMeteoCtrl>().Owner = gameObject;
                cb.GetComponent<RedDragonMeteoCtrl>().Pool = Meteos;
                cb.transform.position = poss[did];
                cb.GetComponent<RedDragonMeteoCtrl>().Init();
            }
            // 0.2 s between drops, so 30 meteors take 6 s.
            yield return new WaitForSeconds(0.2f);
        }

        // 패턴 취소
        info.nState = 0;
        procCurrPattern = null;
        yield break;
    }

    private void NormalAttack_Homming(float _rot, Vector3 _pos)
    {
        var tbullet = Bullets.Alloc();
        // The base direction points from the fire point to the target, and _rot turns it. The
        // bullet also receives Target and its start direction before Init, and it moves at speed
        // 1.7.
        Vector2 basedir = (Target.transform.position - _pos).normalized;
        if (tbullet)
        {
            float rot = _rot;
            Vector2 dir = Quaternion.Euler(0, 0, rot) * basedir;
            tbullet.GetComponent<RedDragonHBulletCtrl>().Owner = gameObject;
            tbullet.GetComponent<RedDragonHBulletCtrl>().Pool = Bullets;
            tbullet.GetComponent<RedDragonHBulletCtrl>().Target = Target;
            tbullet.GetComponent<RedDragonHBulletCtrl>().vStartDir = dir;
            tbullet.transform.position = _pos;
            tbullet.GetComponent<LinearMovable>().velocity = dir * 1.7f;
            tbullet.GetComponent<RedDragonHBulletCtrl>().Init();
        }
    }

    private void NormalAttack_Bullet(float rot, Vector3 _pos)
    {
        float thickness = -30;
        Vector2 basedir = Quaternion.Euler(0, 0, rot) * (Target.transform.position - _pos).normalized;
        for (int i = 0; i < 5; ++i)
        {
            float rdeg = thickness + 15 * i;
            // Each turn applies to the previous direction, so the turns add up. The five bullets
            // leave at -30, -45, -45, -30 and 0 degrees from the rot-adjusted target line, at
            // speed 7.2.
            basedir = Quaternion.Euler(0, 0, rdeg) * basedir;
            var tbullet = Bullet3s.Alloc();
            if (tbullet)
            {
                tbullet.GetComponent<BulletCtrl>().Owner = gameObject;
                tbullet.GetComponent<BulletCtrl>().Pool = Bullet3s;
                tbullet.transform.position = _pos;
                tbullet.GetComponent<LinearMovable>().velocity = basedir * 7.2f;
            }
        }
    }

}
