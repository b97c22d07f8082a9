/*
 * Runs an orc boss whose behaviour is split between a per-frame state loop and timed attack
 * coroutines. Init hands StateMachine and CheckOrcRoadState to ComeAnim. CheckOrcRoadState keeps
 * the boss walking and starts the default attack whenever procCurrPattern is empty. ApplyData maps
 * three pattern keys to the ThrowAxe, Fire and WaveFire coroutines and parses the loaded sequence
 * text into info.liSeq. Every attack sets info.nState to 2 while it runs and clears
 * procCurrPattern when it ends, which is what lets the next pattern start. Bullets, axes and
 * circle are pools shared by all patterns, and ActionBeforeDie empties them.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class OrcRoadCtrl : MonsterBase
{
    /// <summary>
    /// Index 0 of each array is the normal sprite and index 1 the attack sprite, as swapped by Red.
    /// </summary>
    public Sprite[] Head, Body, Weapon;
    public ObjectPool axes = new ObjectPool();
    public ObjectPool circle = new ObjectPool();

    /// <summary>
    /// Fills the three pools from the MyOriBullets prefabs in order (bullet, axe, circle), so that
    /// array needs at least three entries.
    /// </summary>
    void Awake()
    {
        StartCoroutine(Bullets.InitAsync(200, 20, MyOriBullets[0]));
        axes.Init(2, MyOriBullets[1]);
        circle.Init(4, MyOriBullets[2]);
    }

    /// <summary>
    /// The boss fields are set before base.Init so the base setup sees them.
    /// </summary>
    override public void Init()
    {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 100.0f;
        info.fDetectRange = 4.0f;

        base.Init();
        ComeAnim(new System.Func<IEnumerator>[] { StateMachine, CheckOrcRoadState });
        SoundManager.Instance.Play("sfx_boss_02_voice_01");
    }
    /// <summary>
    /// Clears the list after stopping the coroutines so a later call does not stop them a second
    /// time.
    /// </summary>
    override public void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine iter in liUsedCoroutines)
            StopCoroutine(iter);
        liUsedCoroutines.Clear();
    }

    override public void ActionBeforeDie()
    {
        Bullets.AllFree();
        axes.AllFree();
        circle.AllFree();
    }

    /// <summary>
    /// Each line of LoadData.liSeq becomes one step list in info.liSeq, with entries such as
    /// "(X:2.5)". Splitting on ':' gives "(X" and "2.5)", which are cut to the key "X" and the time
    /// 2.5. Empty pieces, such as the one after a trailing comma, are skipped. An unknown key still
    /// keeps its time but maps to NonePattern.
    /// </summary>
    protected override void MakeMonstersSequence()
    {
        for (int i = 0; i < LoadData.liSeq.Count; i++)
        {
            List<string> li = new List<string>(LoadData.liSeq[i].Split(','));
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> liTemp = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

            for (int j = 0; j < li.Count; j++)
            {
                if (li[j].Length > 0)
                {
                    string[] str = li[j].Split(':');
                    string keyStr = str[0].Substring(1, str[0].Length - 1);    //  ( 제거
                    float time = float.Parse(str[1].Substring(0, str[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);   //  ) 포함 제거

                    if (dicKorPatterns.ContainsKey(keyStr))
                        liTemp.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[keyStr], time));
                    else   // 잘못 입력 되었을 경우 상태값
                        liTemp.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), time));
                }
            }
            info.liSeq.Add(liTemp);
        }
    }
    /// <summary>
    /// The pattern table is filled only when pattern names were loaded, and it must be filled
    /// before MakeMonstersSequence looks keys up in it.
    /// </summary>
    protected override void ApplyData()
    {
        if (LoadData.liPattern_Kor.Count > 0)
        {
            dicKorPatterns.Add("도끼투척", new MonsterPattern(ThrowAxe));
            dicKorPatterns.Add("회전발사", new MonsterPattern(Fire));
            dicKorPatterns.Add("부채꼴발사", new MonsterPattern(WaveFire));

            MakeMonstersSequence();
        }
    }

    /// <summary>
    /// Runs every frame for the boss's lifetime. While the player is detected and no attack is
    /// running (nState is not 2), it resets to idle. It starts Attack1 only when no pattern
    /// coroutine is active.
    /// </summary>
    IEnumerator CheckOrcRoadState()
    {
        while (true)
        {
            if (info.bDetected && info.nState != 2)
            {
                IdleMode();
                if (procCurrPattern == null)
                {
                    procCurrPattern = StartCoroutine(Attack1(2.5f));
                }
            }

            // info.bHumming doubles as the move switch; Fire turns it off so the boss stands still
            // while spinning.
            if (Target && info.bHumming)
                transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            yield return null;
        }
    }
    /// <summary>
    /// Finds the player again on every call and clears the animator bools att1 through attN, where
    /// N is the animator's parameter count.
    /// </summary>
    void IdleMode()
    {
        int nPCount = this.GetComponent<Animator>().parameterCount;
        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = 0;
        info.fRunSpeed = info.fDefaultModeSpeed;
        
        for (int i = 0; i < nPCount; i++)
            this.GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
    }
    void Red(bool _red)
    {
        GameObject head = this.transform.Find("Head").gameObject;
        GameObject body = this.transform.Find("Body").gameObject;
        GameObject weapon = this.transform.Find("Weapon").gameObject;
        GameObject weapon2 = this.transform.Find("Weapon (1)").gameObject;
        if (_red)
        {
            head.GetComponent<SpriteRenderer>().sprite = Head[1];
            body.GetComponent<SpriteRenderer>().sprite = Body[1];
            weapon.GetComponent<SpriteRenderer>().sprite = Weapon[1];
            weapon2.GetComponent<SpriteRenderer>().sprite = Weapon[1];
        }
        else
        {
            head.GetComponent<SpriteRenderer>().sprite = Head[0];
            body.GetComponent<SpriteRenderer>().sprite = Body[0];
            weapon.GetComponent<SpriteRenderer>().sprite = Weapon[0];
            weapon2.GetComponent<SpriteRenderer>().sprite = Weapon[0];
        }
    }
    /// <summary>
    /// Holds the attack state and the att1 animation for 2.3 seconds, then frees procCurrPattern so
    /// the state loop can start another attack.
    /// </summary>
    IEnumerator Attack1(float _during)
    {
        info.nState = 2;
        GetComponent<Animator>().SetBool("att1", true);
        yield return new WaitForSeconds(2.3f);
        info.nState = 0;
        GetComponent<Animator>().SetBool("att1", false);
        procCurrPattern = null;
    }
    /// <summary>
    /// Stops the boss for a 1-second wind-up, then throws one axe from each weapon 0.48 seconds
    /// apart, each moving along info.vDir at 7.31. Each axe also sprays bullets through
    /// Fire_FromAxe. The saved speed is restored at the end.
    /// </summary>
    IEnumerator ThrowAxe(float _during)
    {
        info.nState = 2;
        float oriSpeed = info.fRunSpeed;
        Bullets.AllFree();
        Red(true);
        GetComponent<Animator>().SetBool("att2", true);
        info.fRunSpeed = 0f;
        yield return new WaitForSeconds(1f);

        // The axe pool holds two objects, so any axes still out are freed first to make sure both
        // throws can allocate.
        axes.AllFree();
        GameObject aAxe = axes.Alloc();
        if (aAxe)
        {
            aAxe.GetComponent<OrcRoadsAxe>().Pool = axes;
            aAxe.GetComponent<OrcRoadsAxe>().Owner = this.gameObject;
            aAxe.transform.position = transform.Find("Weapon").position;
            aAxe.GetComponent<OrcRoadsAxe>().Init();
            aAxe.GetComponent<LinearMovable>().velocity = info.vDir * 7.31f;
            StartCoroutine(Fire_FromAxe(aAxe));
        }

        yield return new WaitForSeconds(0.48f);
        GameObject aAxe2 = axes.Alloc();
        if (aAxe2)
        {
            aAxe2.GetComponent<OrcRoadsAxe>().Pool = axes;
            aAxe2.GetComponent<OrcRoadsAxe>().Owner = this.gameObject;
            aAxe2.transform.position = transform.Find("Weapon (1)").position;
            aAxe2.GetComponent<OrcRoadsAxe>().Init();
            aAxe2.GetComponent<LinearMovable>().velocity = info.vDir * 7.31f;
            StartCoroutine(Fire_FromAxe(aAxe2));
        }
        yield return new WaitForSeconds(0.02f);
        info.nState = 0;
        GetComponent<Animator>().SetBool("att2", false);
        info.fRunSpeed = oriSpeed;
        Red(false);
        procCurrPattern = null;
    }
    /// <summary>
    /// Fires 16 rings of 10 bullets, 36 degrees apart, at 0.15-second intervals, which takes 2.4
    /// seconds. The start angle moves by 7.5 degrees each ring, so the rings spiral. All rings come
    /// from the position saved before the loop, and Rotate spins the sprite meanwhile.
    /// </summary>
    IEnumerator Fire(float _during)
    {
        Red(true);
        info.nState = 2;
        info.bHumming = false;
        GetComponent<Animator>().SetBool("att5", true);

        int count = 10, row = 16;
        float slice = 360f / count;
        float sdeg = 0;
        Vector3 center = transform.position;
        GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_OrcRoad_Ment2"), 1.5f);
        StartCoroutine(Rotate());
        SoundManager.Instance.Play("sfx_boss_02_turn_shot_01");
        for (int j = 0; j < row; j++)
        {
            for (int i = 0; i < count; i++)
            {
                float deg = sdeg + slice * i;
                Vector2 dir = Quaternion.Euler(0, 0, deg) * Vector3.right;
                GameObject aBullet = Bullets.Alloc();
                if (aBullet)
                {
                    aBullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    aBullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    aBullet.transform.position = center;
                    aBullet.GetComponent<LinearMovable>().velocity = dir * 4.68f;
                }
            }
            sdeg += 7.5f;
            yield return new WaitForSeconds(0.15f);
        }

        GetComponent<Animator>().SetBool("att5", false);
        info.bHumming = true;
        info.nState = 0;
        Red(false);
        procCurrPattern = null;
    }
    /// <summary>
    /// Stops the boss, waits 1.15 seconds, fires an aimed fan from "Weapon", then 1.875 seconds
    /// later fires one from "Weapon (1)". It waits 1 more second before restoring speed and state.
    /// </summary>
    IEnumerator WaveFire(float _during)
    {
        info.nState = 2;
        float oriSpeed = info.fRunSpeed;
        Red(true);
        GetComponent<Animator>().SetBool("att6", true);
        Bullets.AllFree();
        info.fRunSpeed = 0f;
        yield return new WaitForSeconds(1.15f);

        StartCoroutine(
            Fire_FromHand(
        this.transform.Find("Weapon").gameObject));
        yield return new WaitForSeconds(1.875f);

        StartCoroutine
            (           Fire_FromHand(
        this.transform.Find("Weapon (1)").gameObject));
        yield return new WaitForSeconds(1f);

        info.nState = 0;
        GetComponent<Animator>().SetBool("att6", false);
        info.fRunSpeed = oriSpeed;
        Red(false);
        procCurrPattern = null;
    }
    /// <summary>
    /// Acts only when exactly one monster in MainSceneCtrl.Monsters is active. It shows four circle
    /// markers 5 units left, right, above and below the target. After 1 second it spawns an OrcMgc
    /// at each spot, registers it and raises nWantKillCount. Otherwise it only waits one frame.
    /// </summary>
    IEnumerator ForceShout(float _during)
    {
        info.fRunSpeed = 0;

        if (main.GetComponent<MainSceneCtrl>().Monsters.FindAll(x => x.activeInHierarchy == true).Count == 1)
        {
            Red(true);

            GetComponent<CustomSoundSource>().Play(3);
            yield return new WaitForSeconds(1.5f);

            GameObject oriorc = Resources.Load<GameObject>("Prefabs/Monsters/OrcMgc");
            Vector3[] whe = new Vector3[4] { new Vector3(-5, 0, 0), new Vector3(5, 0, 0), new Vector3(0, 5, 0), new Vector3(0, -5, 0) };

            for (int i = 0; i < 4; i++)
            {
                GameObject circl = circle.Alloc();
                // The circles and the spawned orcs use the target's position at their own moment,
                // so if the player moves during the 1-second wait, the orcs appear at different
                // spots from the markers.
                Vector3 where = Target.transform.position + whe[i];
                if (circl)
                {
                    circl.transform.position = where;
                }
            }

            yield return new WaitForSeconds(1f);

            for (int i = 0; i < 4; i++)
            {
                GameObject aOrc = Object.Instantiate(oriorc);
                Vector3 where = Target.transform.position + whe[i];
                aOrc.transform.position = where;
                aOrc.GetComponent<OrcMgcCtrl>().Init();

                main.GetComponent<MainSceneCtrl>().Monsters.Add(aOrc);
                main.GetComponent<MainSceneCtrl>().nWantKillCount++;
            }

            circle.AllFree();
        }
        else
            yield return null;

        info.fRunSpeed = info.fDefaultModeSpeed;
        Red(false);
        procCurrPattern = null;
    }

    /// <summary>
    /// Vector2.Angle returns only 0 to 180, so a downward vDir is mirrored to 360 minus that angle
    /// to get a full heading. For example, (0,-1) gives 90 and becomes 270. The body then turns
    /// from that heading through 360 degrees over 3 seconds.
    /// </summary>
    IEnumerator Rotate()
    {
        float timer = 0f, mtimer = 3f;
        float cur = info.vDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);
        float deg = 0;
        while (timer < mtimer)
        {
            transform.rotation = Quaternion.Euler(0, 0, cur + deg);
            yield return null;
            timer += Time.deltaTime;
            deg += Time.deltaTime * (360f / mtimer);
        }        
    }
    /// <summary>
    /// Fires 10 rows of 4 bullets, 90 degrees apart. Each row is turned 18 degrees (slice / 5) more
    /// than the last. Bullets are 0.05 seconds apart and rows a further 0.1 seconds, about 3
    /// seconds in all. Each bullet starts at the axe's current position, so the pattern follows the
    /// moving axe.
    /// </summary>
    IEnumerator Fire_FromAxe(GameObject _from)
    {
        WaitForSeconds wait = new WaitForSeconds(0.1f);
        WaitForSeconds ratio = new WaitForSeconds(0.05f);
        int nSCount = 4, nRow = 10;
        float slice = 360f / nSCount;

        for (int j = 0; j < nRow; j++)
        {
            for (int i = 0; i < nSCount; i++)
            {
                float deg = slice * i;
                GameObject aBullet = Bullets.Alloc();
                Quaternion q = Quaternion.Euler(0, 0, deg + j * slice / 5f);
                if (aBullet)
                {
                    aBullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    aBullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    aBullet.transform.position = _from.transform.position;
                    aBullet.transform.rotation = q;
                    aBullet.GetComponent<LinearMovable>().velocity = (q * Vector3.right).normalized * 3.04f;
                }
                yield return ratio;
            }
            yield return wait;
        }
    }
    IEnumerator Fire_FromHand(GameObject _from)
    {
        float slice = 15f;
        float sdeg = -30;

        // The aim is taken once, so all three volleys keep the first direction even if the player
        // moves.
        Vector2 ori_dir = (Target.transform.position - _from.transform.position).normalized;

        // Each volley has 5 bullets at -30, -15, 0, 15 and 30 degrees around the aim, and volleys
        // are 0.2 seconds apart.
        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 5; i++)
            {
                float deg = sdeg + slice * i;
                Vector2 dir = Quaternion.Euler(0, 0, deg) * (Vector3)ori_dir;
                GameObject aBullet = Bullets.Alloc();
                if (aBullet)
                {
                    aBullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    aBullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    aBullet.transform.position = _from.transform.position;
                    aBullet.GetComponent<LinearMovable>().velocity = dir * 4.68f;
                }
            }
            yield return new WaitForSeconds(0.2f);
        }
    }
}
