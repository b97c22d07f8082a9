/*
 * Runs a stationary boss that fires three pooled bullet patterns: a fan from the two fire points,
 * a downward ring wave, and paired beams from the eyes. ApplyData maps pattern names from loaded
 * data to the Attack coroutines, and MakeMonstersSequence turns the loaded sequence strings into
 * weighted pattern lists in info.liSeq. Each Attack sets info.nState to 2 while it runs, starts a
 * firing coroutine, then restores nState to 1 and clears procCurrPattern. CheckLoonState pins the
 * boss in place every frame and adds each frame's new damage to AppData.fDamageToLoonGolem.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoonGolemCtrl : MonsterBase
{
    private ObjectPool Bullet2s = new ObjectPool();  // 부채꼴
    private ObjectPool Bullet3s = new ObjectPool();  // 쏘는 광선

    /// <summary>
    /// Total damage (max HP minus HP) as of the previous frame. CheckLoonState uses it to add only
    /// each frame's increase to the shared total.
    /// </summary>
    public float fYourDmg;

    public GameObject FirePos_L;
    public GameObject FirePos_R;

    /// <summary>
    /// Pool sizes match one full pattern each: 28 fan bullets (2 fire points × 2 volleys × 7), 30
    /// wave bullets (3 rings × 10) and 20 beams (10 pairs).
    /// </summary>
    private void Awake()
    {
        StartCoroutine(Bullets.InitAsync(28, 28, MyOriBullets[0]));                // 달 파편
        StartCoroutine(Bullet2s.InitAsync(30, 30, MyOriBullets[1]));               // 부채꼴
        StartCoroutine(Bullet3s.InitAsync(20, 20, MyOriBullets[2]));               // 광선
    }


    #region virtual function
    public override void Init()
    {
        info.fDefaultModeSpeed = 0f;
        info.fHP = info.fMaxHP = 9999999.0f;
        info.bBoss = true;

        // Speed and HP are set again after base.Init, so these values hold whatever base.Init
        // assigns.
        base.Init();
        info.fDefaultModeSpeed = 0f;
        info.fHP = info.fMaxHP = 9999999.0f;

        ComeAnim(new System.Func<IEnumerator>[] { StateMachine, CheckLoonState });

        SoundManager.Instance.Play("sfx_daily_lunegolem_voice_01");
    }

    /// <summary>
    /// Stops every coroutine recorded in liUsedCoroutines and empties the list, so a later cancel
    /// does not stop the same handles again.
    /// </summary>
    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine iter in liUsedCoroutines)
        {
            StopCoroutine(iter);
        }
        liUsedCoroutines.Clear();
    }

    /// <summary>
    /// Returns every pooled bullet before death, so no shot stays active after the boss is gone.
    /// </summary>
    public override void ActionBeforeDie()
    {
        if (Bullets != null)
            Bullets.AllFree();

        if (Bullet2s != null)
            Bullet2s.AllFree();

        if (Bullet3s != null)
            Bullet3s.AllFree();
    }

    /// <summary>
    /// Each sequence entry is a comma-separated list of "(name:rate)" segments. For example,
    /// "(X:0.5)" drops the leading "(" to get name "X" and reads the text before ")" as rate 0.5.
    /// </summary>
    protected override void MakeMonstersSequence()
    {
        for (int i = 0; i < LoadData.liSeq.Count; i++)
        {
            List<string> temp_seg = new List<string>(LoadData.liSeq[i].Split(','));

            List<KeyValuePair<MonsterPattern, CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat>> liRealPtrnSet = new List<KeyValuePair<MonsterPattern, CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat>>();
            for (int j = 0; j < temp_seg.Count; j++)
            {
                // Empty segments, such as the one after a trailing comma, are skipped.
                if (temp_seg[j].Length > 0)
                {
                    string[] tempSet = temp_seg[j].Split(':');
                    string szPattern = tempSet[0].Substring(1, tempSet[0].Length - 1);
                    // Parsing with the invariant culture reads "0.5" the same way under any system
                    // locale.
                    float fRate = float.Parse(tempSet[1].Substring(0, tempSet[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);

                    if (dicKorPatterns.ContainsKey(szPattern))
                    {
                        liRealPtrnSet.Add(new KeyValuePair<MonsterPattern, CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat>(dicKorPatterns[szPattern], fRate));
                    }
                    else
                    {
                        liRealPtrnSet.Add(new KeyValuePair<MonsterPattern, CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat>(new MonsterPattern(base.NonePattern), (CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat)fRate));
                    }
                }
            }
            info.liSeq.Add(liRealPtrnSet);
        }
    }

    protected override void ApplyData()
    {
        if (LoadData.liPattern_Kor.Count >= 0)
        {
            // These three keys are the only names that MakeMonstersSequence resolves to real
            // attacks.
            dicKorPatterns.Add("연속공격", new MonsterPattern(this.Attack1));
            dicKorPatterns.Add("충격파", new MonsterPattern(this.Attack2));
            dicKorPatterns.Add("눈에서빔", new MonsterPattern(this.Attack3));

            MakeMonstersSequence();
        }
    }
    #endregion virtual function

    private IEnumerator CheckLoonState()
    {
        float curr = 0f;
        // Each frame the boss is forced to face down (-90°) at (0, 4.4, 0).
        while (true)
        {
            info.vDir = Vector2.down;
            transform.rotation = Quaternion.Euler(0, 0, -90f);
            transform.position = new Vector3(0, 4.4f, 0);

            yield return null;

            // Example: max HP 9999999 and HP 9999899 give curr 100. If fYourDmg was 60, the shared
            // total grows by 40 and fYourDmg becomes 100.
            curr = (float)info.fMaxHP - (float)info.fHP;
            AppData.fDamageToLoonGolem += curr - fYourDmg;
            fYourDmg = curr;
        }
    }

    private IEnumerator Attack1(float _during)
    {
        info.nState = 2;

        // Clears leftover fan bullets only when more than 28 are in use, the size of one full
        // pattern.
        if (Bullets.GetUsingCount() > 28)
            Bullets.AllFree();
        GetComponent<Animator>().SetBool("att1", true);

        // The left fan fires 1.3s into the animation and the right fan 0.3s later. The animation
        // flag is reset 1.3s after that, 2.9s in all.
        yield return new WaitForSeconds(1.3f);
        StartCoroutine(this.HalfCircle(FirePos_L));

        yield return new WaitForSeconds(0.3f);
        StartCoroutine(this.HalfCircle(FirePos_R));

        yield return new WaitForSeconds(1.3f);
        GetComponent<Animator>().SetBool("att1", false);
        info.nState = 1;
        procCurrPattern = null;
    }

    private IEnumerator Attack2(float _during)
    {
        info.nState = 2;
        // Unlike Attack1, every wave bullet is freed unconditionally before a new wave starts.
        Bullet2s.AllFree();

        GetComponent<Animator>().SetBool("att2", true);

        yield return new WaitForSeconds(1.3f);
        StartCoroutine(this.Wave());

        yield return new WaitForSeconds(0.7f);
        GetComponent<Animator>().SetBool("att2", false);
        info.nState = 1;
        procCurrPattern = null;
    }

    private IEnumerator Attack3(float _during)
    {
        info.nState = 2;
        Bullet3s.AllFree();
        GetComponent<Animator>().SetBool("att3", true);

        yield return new WaitForSeconds(0.3f);
        StartCoroutine(this.EyeBullet());

        yield return new WaitForSeconds(1.3f);
        GetComponent<Animator>().SetBool("att3", false);
        info.nState = 1;
        procCurrPattern = null;
    }

    /// <summary>
    /// The base direction points from the fire point toward (0, -1.25). Seven shots rotate it by
    /// -45° to +45° in 15° steps, and the volley repeats once after 0.25s, for 14 bullets per fire
    /// point.
    /// </summary>
    private IEnumerator HalfCircle(GameObject _firepos)
    {
        float sdeg = -45f;
        float slice = 15.0f;
        Vector2 firepos_dir = (new Vector3(0f, -1.25f, 0f) - _firepos.transform.position).normalized;

        for (int n = 0; n < 2; n++)
        {
            SoundManager.Instance.Play("sfx_mon_attack_dia_02");
            for (int a = 0; a < 7; a++)
            {
                float deg = sdeg + slice * a;
                Vector2 dir = Quaternion.Euler(0, 0, deg) * firepos_dir;

                float realdeg;
                // Vector2.Angle is unsigned (0–180), so downward directions map to 360 minus the
                // angle. For example, (0, -1) gives 90 and becomes 270 for the sprite rotation.
                if (dir.y < 0f)
                    realdeg = 360f - Vector2.Angle(Vector2.right, dir);
                else
                    realdeg = Vector2.Angle(Vector2.right, dir);

                GameObject newBullet = Bullets.Alloc();
                if (newBullet)
                {
                    newBullet.transform.position = _firepos.transform.position;
                    newBullet.transform.rotation = Quaternion.Euler(0, 0, realdeg);
                    newBullet.GetComponent<BulletCtrl>().Pool = this.Bullets;
                    newBullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    // Fan bullets travel at 7 units per second along the rotated direction.
                    newBullet.GetComponent<LinearMovable>().velocity = dir * 7f;
                }
            }

            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Ten shots from -180° in 18° steps cover -180° to -18°, the lower half circle, from (0, 2.5,
    /// 0). Three rings fire 0.5s apart.
    /// </summary>
    private IEnumerator Wave()
    {
        float sdeg = -180f;
        float slice = 18f;
        for (int n = 0; n < 3; n++)
        {
            SoundManager.Instance.Play("sfx_mon_attack_one_02");
            for (int a = 0; a < 10; a++)
            {
                float deg = sdeg + slice * a;
                Vector2 dir = Quaternion.Euler(0, 0, deg) * Vector2.right;

                float realdeg;
                if (dir.y < 0f)
                    realdeg = 360f - Vector2.Angle(Vector2.right, dir);
                else
                    realdeg = Vector2.Angle(Vector2.right, dir);

                GameObject newBullet = Bullet2s.Alloc();
                if (newBullet)
                {
                    newBullet.transform.position = new Vector3(0, 2.5f, 0);
                    newBullet.transform.rotation = Quaternion.Euler(0, 0, realdeg);
                    newBullet.GetComponent<BulletCtrl>().Pool = this.Bullet2s;
                    newBullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    newBullet.GetComponent<LinearMovable>().velocity = dir * 5f;
                    // Each wave bullet starts at speed 5. After 0.1s it slows to 1.25 (25%), and
                    // after another 0.1s it speeds up to 5.75 (115%).
                    StartCoroutine(StopAndGo(newBullet, 0.1f, 0.1f, newBullet.GetComponent<LinearMovable>().velocity));
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// Ten times, 0.1s apart, fires one beam from each eye along the head's current right vector,
    /// so the shots follow the head's animated rotation.
    /// </summary>
    private IEnumerator EyeBullet()
    {
        GameObject Head = transform.Find("Head").gameObject;
        GameObject eye_l = Head.transform.Find("eye_l").gameObject;
        GameObject eye_r = Head.transform.Find("eye_r").gameObject;

        for (int i = 0; i < 10; i++)
        {
            Vector2 head_dir = Head.transform.right;

            float head_deg;
            if (head_dir.y < 0f)
                head_deg = 360f - Vector2.Angle(Vector2.right, head_dir);
            else
                head_deg = Vector2.Angle(Vector2.right, head_dir);

            // Rebuilding the direction from the angle turns the head vector into a unit vector in
            // the XY plane, so beam speed stays exactly 10.
            Vector2 dir = Quaternion.Euler(0, 0, head_deg) * Vector2.right;
            GameObject b1 = Bullet3s.Alloc();
            GameObject b2 = Bullet3s.Alloc();

            // A pair is set up, and the sound played, only when both beams were allocated.
            if (b1 && b2)
            {
                SoundManager.Instance.Play("sfx_mon_attack_stick_02");

                b1.transform.position = eye_l.transform.position;
                b2.transform.position = eye_r.transform.position;
                b1.transform.rotation = Quaternion.Euler(0, 0, head_deg);
                b2.transform.rotation = Quaternion.Euler(0, 0, head_deg);

                b1.GetComponent<BulletCtrl>().Pool = this.Bullet3s;
                b2.GetComponent<BulletCtrl>().Pool = this.Bullet3s;

                b1.GetComponent<BulletCtrl>().Owner = this.gameObject;
                b2.GetComponent<BulletCtrl>().Owner = this.gameObject;

                b1.GetComponent<LinearMovable>().velocity = dir * 10.0f;
                b2.GetComponent<LinearMovable>().velocity = dir * 10.0f;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
    /// <summary>
    /// _orivel is the velocity at launch, so both later speeds scale from that value and not from
    /// the slowed one.
    /// </summary>
    private IEnumerator StopAndGo(GameObject _who, float _delay1, float _delay2, Vector2 _orivel)
    {
        yield return new WaitForSeconds(_delay1);
        _who.GetComponent<LinearMovable>().velocity = _orivel * 0.25f;
        yield return new WaitForSeconds(_delay2);
        _who.GetComponent<LinearMovable>().velocity = _orivel * 1.15f;
    }

}
