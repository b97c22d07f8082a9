/*
 * Drives a boss that drifts along its facing direction, spins a chain, throws maces and runs
 * scripted attack patterns. Awake builds eight pools from MyOriBullets indexes 0 to 7, and Init
 * sets the boss stats and hands three endless loops to ComeAnim. ApplyData maps five string keys
 * to pattern coroutines, then MakeMonstersSequence turns each LoadData.liSeq string into a list of
 * pattern and duration pairs. Each pattern sets nState to 2 and usually clears bHumming to hold
 * the boss still. At its end it restores them and sets procCurrPattern to null, which the Attack
 * and WeaponRotate loops check before acting.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class CyclopsCtrl : MonsterBase
{
    ObjectPool Maces = new ObjectPool();
    ObjectPool Rasor = new ObjectPool();
    ObjectPool Gasis = new ObjectPool();
    ObjectPool Eyes = new ObjectPool();
    ObjectPool Beem = new ObjectPool();

    ObjectPool Gasi2s = new ObjectPool();
    ObjectPool Bullet2s = new ObjectPool();

    private void Awake()
    {
        StartCoroutine(Bullets.InitAsync(200, 20, MyOriBullets[0]));
        StartCoroutine(Maces.InitAsync(9, 9, MyOriBullets[1]));
        StartCoroutine(Rasor.InitAsync(10, 10, MyOriBullets[2]));
        // For Gasis and Gasi2s the first argument equals the total shots of Twice_Spin (10 × 8 =
        // 80) and Twice_Circle (5 × 24 = 120).
        StartCoroutine(Gasis.InitAsync(80, 10, MyOriBullets[3]));
        StartCoroutine(Eyes.InitAsync(8, 8, MyOriBullets[4]));
        StartCoroutine(Beem.InitAsync(1, 1, MyOriBullets[5]));

        StartCoroutine(Gasi2s.InitAsync(120, 20, MyOriBullets[6]));
        StartCoroutine(Bullet2s.InitAsync(30, 30, MyOriBullets[7]));
    }

    public override void Init()
    {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 100;
        info.fDetectRange = 4;

        base.Init();

        ComeAnim(StateMachine, CheckCyclopsState, WeaponRotate, Attack);
        SoundManager.Instance.Play("sfx_boss_05_voice_01");
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine proc in liUsedCoroutines)
            StopCoroutine(proc);
        liUsedCoroutines.Clear();
    }
    public override void ActionBeforeDie()
    {
        // Returns the objects of all eight pools, so the boss's projectiles are recalled when it
        // dies.
        Bullets.AllFree();
        Maces.AllFree();
        Rasor.AllFree();
        Gasis.AllFree();
        Eyes.AllFree();
        Beem.AllFree();
        Gasi2s.AllFree();
        Bullet2s.AllFree();
    }


    protected override void MakeMonstersSequence()
    {
        for (int i = 0; i < LoadData.liSeq.Count; i++)
        {
            // Each entry is a comma-separated list of tokens shaped like "(A:1.5)".
            List<string> seq = new List<string>(LoadData.liSeq[i].Split(','));
            List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>> liPattern = new List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>>();

            for (int j = 0; j < seq.Count; j++)
            {
                // Empty tokens, such as one after a trailing comma, are skipped.
                if (seq[j].Length <= 0)
                    continue;

                string[] tokens = seq[j].Split(':');
                // For "(A:1.5)", tokens[0] is "(A" and dropping its first character gives "A";
                // tokens[1] "1.5)" is cut at ')' to give 1.5.
                string pattern = tokens[0].Substring(1, tokens[0].Length - 1);
                // InvariantCulture keeps '.' as the decimal separator on any locale; a token
                // missing ':' or ')' throws here instead of being skipped.
                float during = float.Parse(tokens[1].Substring(0, tokens[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);
                // Unknown names still take a slot as NonePattern, so the list keeps the length and
                // order of the data.
                if (dicKorPatterns.ContainsKey(pattern))
                    liPattern.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(dicKorPatterns[pattern], during));
                else
                    liPattern.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterBase.MonsterPattern(NonePattern), during));
            }
            info.liSeq.Add(liPattern);
        }
    }
    protected override void ApplyData()
    {

        if (LoadData.liPattern_Kor.Count >= 0)
        {
            Dictionary<string, MonsterBase.MonsterPattern> dic = new Dictionary<string, MonsterBase.MonsterPattern>();

            // The keys must be registered before MakeMonstersSequence runs, because that method
            // looks each token name up in dicKorPatterns.
            dicKorPatterns.Add("직선공격", new MonsterBase.MonsterPattern(RasorAtt));
            dicKorPatterns.Add("철퇴뿜뿜", new MonsterBase.MonsterPattern(MaceAtt));
            dicKorPatterns.Add("복합탄막", new MonsterBase.MonsterPattern(TripleWaveAtt));
            dicKorPatterns.Add("눈알공격", new MonsterBase.MonsterPattern(EyesAtt));
            dicKorPatterns.Add("난사", new MonsterBase.MonsterPattern(MadAtt));
            MakeMonstersSequence();
        }
    }



    IEnumerator CheckCyclopsState()
    {
        while (true)
        {
            // Patterns set bHumming to false to pin the boss in place; drifting resumes as soon as
            // they set it back.
            if (Target && info.bHumming)
            {
                transform.position = transform.position + (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            }

            yield return null;
        }
    }

    void IdleMode()
    {
        int cnt = GetComponent<Animator>().parameterCount;
        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = (ObscuredInt)0;
        info.fRunSpeed = info.fDefaultModeSpeed;

        // Clears att1 to attN, one per animator parameter, after re-finding the player and
        // resetting speed and state.
        for (int i = 0; i < cnt; i++)
            GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
    }
    IEnumerator Attack()
    {
        while (true)
        {
            // Wakes every 1.5 s but throws only when no pattern is active.
            if (procCurrPattern == null)
            {
                IdleMode();

                info.nState = (ObscuredInt)2;

                // Maces holds 9 objects; once all are out they are recalled together so this throw
                // can still allocate one.
                if (Maces.IsAllUsed())
                {
                    Maces.AllFree();
                }
                SoundManager.Instance.Play("sfx_boss_05_morningstar_01");

                info.nState = (ObscuredInt)2;
                Vector2 dir = info.vDir.normalized;
                GameObject mace = Maces.Alloc();

                if (mace)
                {
                    mace.GetComponent<BulletCtrl>().Owner = gameObject;
                    mace.GetComponent<BulletCtrl>().Pool = Maces;
                    mace.transform.position = transform.Find("Chains").Find("weapon_pos").Find("Weapon").position;
                    mace.GetComponent<LinearMovable>().velocity = dir * 3.84f;
                }

                // nState goes to 2 and then to 1 in the same frame, so the boss is left in state 1
                // between throws.
                info.nState = (ObscuredInt)1;
            }
            yield return new WaitForSeconds(1.5f);

        }
    }

    IEnumerator WeaponRotate()
    {
        GameObject chains = transform.Find("Chains").gameObject;
        float deg = 0.0f;

        while (true)
        {
            if (procCurrPattern == null)
                chains.transform.rotation = Quaternion.Euler(0, 0, deg);
            yield return null;
            // The angle keeps advancing at 180 degrees per second even while a pattern freezes the
            // chains, so they jump to the current angle afterwards; after 2 s deg is 360.
            deg += Time.deltaTime * 180f;
        }
    }
    IEnumerator RasorAtt(float _during)
    {
        info.nState = (ObscuredInt)2;
        info.bHumming = false;
        GetComponent<Animator>().SetBool("att1", true);

        float timer = 0.0f;
        float mtimer = 1.5f;
        float deg = 0.0f;
        GameObject rasor = Beem.Alloc();

        if (rasor)
        {
            // The head turns -90 degrees before the beam is placed at its rasor child, so the
            // sweep starts a quarter turn back from the head's prior facing.
            transform.Find("Head").rotation *= Quaternion.Euler(0, 0, -90);
            rasor.transform.position = transform.Find("Head").Find("rasor").position; ;
            rasor.transform.rotation = transform.Find("Head").Find("rasor").rotation;
            rasor.GetComponent<Cyclops_RasorCtrl>().Init();
        }

        yield return new WaitForSeconds(1.0f);
        timer = 0.0f;
        mtimer = 2.69f;
        SoundManager.Instance.Loop ("sfx_mon_laser_loop_02", true);
        SoundManager.Instance.Play ("sfx_mon_laser_loop_02");
        // deg is set after each frame to frame time × 180 / 2.69, so over 2.69 s the head and beam
        // turn about 180 degrees; the first frame applies 0.
        while (timer < mtimer)
        {
            Quaternion q = Quaternion.Euler(0, 0, deg);
            if (rasor)
                rasor.transform.rotation *= q;
            transform.Find("Head").transform.rotation *= q;
            if (rasor)
                rasor.transform.position = transform.Find("Head").Find("rasor").position;
            yield return null;
            timer += Time.deltaTime;
            deg = Time.deltaTime * (180 / mtimer);
        }
        SoundManager.Instance.Loop ("sfx_mon_laser_loop_02", false);
        SoundManager.Instance.Stop ("sfx_mon_laser_loop_02");

        // Resets the head so the -90 offset and the sweep do not carry into the next pattern.
        transform.Find("Head").localRotation = Quaternion.Euler(0, 0, 0);
        if (rasor)
            Beem.Free(rasor);

        GetComponent<Animator>().SetBool("att1", false);
        info.bHumming = true;
        info.nState = (ObscuredInt)1;
        procCurrPattern = null;
    }
    IEnumerator MaceAtt(float _during)
    {
        info.nState = (ObscuredInt)2;
        info.bHumming = false;
        GetComponent<Animator>().SetBool("att2", true);

        yield return new WaitForSeconds(0.3f);
        GetComponent<Animator>().SetBool("att2", false);

        Vector3 center = transform.Find("Chains").Find("weapon_pos").Find("Weapon").position;

        // Recalling the maces and their spikes first gives the four new maces and their bursts
        // free slots.
        Maces.AllFree();
        Gasi2s.AllFree();
        SoundManager.Instance.Play("sfx_boss_05_morningstar_01");

        // Vector2.Angle is unsigned (0–180), so below the x axis it is mirrored into 180–360; vDir
        // (0,-1) gives 90, then ori 270.
        float ori = info.vDir.y < 0 ? 360f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);

        // Four maces at 90-degree steps from the facing angle, each with its own FireFromMace
        // burst that outlives this pattern.
        for (int i = 0; i < 4; i++)
        {
            float deg = ori + 90 * i;

            Quaternion rot = Quaternion.Euler(0, 0, deg);
            Vector2 dir = rot * Vector2.right;
            GameObject mace = Maces.Alloc();

            if (mace)
            {
                mace.GetComponent<BulletCtrl>().Owner = gameObject;
                mace.GetComponent<BulletCtrl>().Pool = Maces;
                mace.transform.position = center;
                mace.transform.rotation = rot;
                mace.GetComponent<LinearMovable>().velocity = dir * 5.04f;
                StartCoroutine(FireFromMace(mace));
            }
        }

        info.bHumming = true;
        info.nState = (ObscuredInt)1;
        procCurrPattern = null;
    }
    IEnumerator TripleWaveAtt(float _during)
    {
        info.nState = (ObscuredInt)2;
        info.bHumming = false;
        Gasis.AllFree();
        Gasi2s.AllFree();
        GetComponent<Animator>().SetBool("att1", true);

        float ori = info.vDir.y < 0 ? 360f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);
        Vector3 center = transform.position;

        // Twice_Spin and Twice_Circle each run about 2.5 s from the same center, while this
        // pattern waits only _during / 3, so their shots can continue after it ends.
        StartCoroutine(Twice_Spin(center));
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(Twice_Circle(center));


        GetComponent<Animator>().SetBool("att1", false);
        yield return new WaitForSeconds(_during / 3.0f);
        info.bHumming = true;
        info.nState = (ObscuredInt)1;
        procCurrPattern = null;
    }

    IEnumerator EyesAtt(float _during)
    {
        gameObject.GetComponentInChildren<BossTolk>().Tolk("disc_Cyclops_Ment2", 1.5f);
        info.nState = (ObscuredInt)2;
        // Fixed spawn points: x at ±6.5 and ±13, on rows y 6.5 and y -6.5.
        Vector3[] eyeposs = { new Vector3(-13, 6.5f, 0.0f), new Vector3(-6.5f, 6.5f, 0.0f), new Vector3(6.5f, 6.5f, 0.0f), new Vector3(13, 6.5f, 0.0f)
                , new Vector3(-13, -6.5f, 0.0f), new Vector3(-6.5f, -6.5f, 0.0f), new Vector3(6.5f, -6.5f, 0.0f), new Vector3(13, -6.5f, 0.0f)};
        List<GameObject> eyes = new List<GameObject>();
        Eyes.AllFree();
        Rasor.AllFree();
        for (int i = 0; i < eyeposs.Length; i++)
        {
            GameObject eye = Eyes.Alloc();

            eye.transform.position = eyeposs[i];
            eye.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
            SoundManager.Instance.Play("sfx_boss_01_cocoball_01");
            eyes.Add(eye);
        }

        // Shuffling changes only which eye receives which Rasor and random point; spawn positions
        // are already set.
        AppData.RandomShuffle.ShuffleList(ref eyes);
        for (int i = 0; i < eyes.Count; i++)
        {

            GameObject eye = eyes[i];
            GameObject rasor = Rasor.Alloc();
            eye.GetComponent<Cyclops_EyeCtrl>().pool = Eyes;
            // Each eye gets its own Rasor object, the Rasor pool, and a random point with x in
            // -20..20 and y in -10..10; Rasor holds 10, enough for eight.
            eye.GetComponent<Cyclops_EyeCtrl>().Init(rasor,Rasor, new Vector3(Random.Range(-20f, 20f), Random.Range(-10f, 10f), 0));
        }
        yield return null;
        info.nState = (ObscuredInt)1;

        procCurrPattern = null;
    }

    IEnumerator MadAtt(float _during)
    {
        info.nState = (ObscuredInt)2;
        Bullet2s.AllFree();

        info.bHumming = false;
        // The area child is shown for the whole barrage and hidden at the end.
        transform.Find("area").gameObject.SetActive(true);
        GetComponent<Animator>().SetBool("att1", true);

        Vector2 ori_dir = info.vDir.normalized;
        float ori = info.vDir.y < 0 ? 360f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);

        for (int i = 0; i < Bullet2s.Count; i++)
        {
            // Each shot deviates by a random -20..20 degrees from the facing captured at the
            // start, is rotated to its travel angle, and follows the last shot by 0.1 s.
            float deg = Random.Range(-20f, 20f);
            Vector2 dir = Quaternion.Euler(0.0f, 0.0f, deg) * ori_dir.normalized;
            float bdeg = dir.y < 0 ? 360f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
            GameObject bullet = Bullet2s.Alloc();

            if (bullet)
            {
                SoundManager.Instance.Play("sfx_skill_electric_shower_01");
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = Bullet2s;
                bullet.transform.position = transform.Find("Head").Find("rasor").position;
                bullet.transform.rotation = Quaternion.Euler(0, 0, bdeg);
                bullet.GetComponent<LinearMovable>().velocity = dir * 6.0f;
            }
            yield return new WaitForSeconds(0.1f);
        }
        GetComponent<Animator>().SetBool("att1", false);
        transform.Find("area").gameObject.SetActive(false);
        info.bHumming = true;
        info.nState = (ObscuredInt)1;
        procCurrPattern = null;
    }

    IEnumerator FireFromMace(GameObject _mace)
    {
        float sdeg = 0.0f;
        // Fires from wherever the mace has travelled to after 1 s: two rings of six spikes 60
        // degrees apart, 0.15 s apart, the second turned 15 degrees.
        yield return new WaitForSeconds(1.0f);
        for (int n = 0; n < 2; n++)
        {
            for (int i = 0; i < 6; i++)
            {
                float deg = sdeg + 60 * i;
                Quaternion rot = Quaternion.Euler(0, 0, deg);
                Vector2 dir = rot * Vector2.right;
                GameObject gasi = Gasi2s.Alloc();

                if (gasi)
                {
                    gasi.GetComponent<BulletCtrl>().Owner = gameObject;
                    gasi.GetComponent<BulletCtrl>().Pool = Gasi2s;
                    gasi.transform.position = _mace.transform.position;
                    gasi.transform.rotation = rot;
                    gasi.GetComponent<LinearMovable>().velocity = dir * 6.5f;
                }
            }
            yield return new WaitForSeconds(0.15f);
            sdeg += 15;
        }
    }
    IEnumerator NormalAtt_Mace(GameObject _mace)
    {
        float slice = 90f;
        float sdeg = 0.0f;

        // The pool is recalled only when every bullet is in use; otherwise earlier shots keep
        // flying.
        if (Bullets.IsAllUsed())
        {
            Bullets.AllFree();
        }

        // Three rings of four shots at 90-degree steps, spawned 1.5 units out from the mace and
        // 0.5 s apart, each ring turned 15 degrees more than the last.
        for (int n = 0; n < 3; n++)
        {
            for (int i = 0; i < 4; i++)
            {
                float deg = slice * i;
                Vector3 dir = Quaternion.Euler(0, 0, sdeg + deg) * Vector2.right;
                Vector3 pos = _mace.transform.position + (dir * 1.5f);
                GameObject fire = Bullets.Alloc();

                if (fire)
                {
                    fire.GetComponent<BulletCtrl>().Pool = Bullets;
                    fire.GetComponent<BulletCtrl>().Owner = gameObject;
                    fire.transform.position = pos;
                    fire.transform.rotation = Quaternion.Euler(0, 0, sdeg + deg);
                    fire.GetComponent<LinearMovable>().velocity = dir * 3.5f;
                }
            }
            yield return new WaitForSeconds(0.5f);
            sdeg += 15;
        }
    }

    IEnumerator Twice_Spin(Vector3 center)
    {
        float slice = 45f;
        float sdeg = 0.0f;

        // Ten rings of eight at 45-degree steps, 0.25 s apart, each turned 5 degrees more, for 80
        // shots over 2.5 s.
        for (int n = 0; n < 10; n++)
        {
            for (int i = 0; i < 8; i++)
            {
                float deg = sdeg + slice * i;
                Quaternion rot = Quaternion.Euler(0, 0, deg);
                Vector2 dir = rot * Vector2.right;
                GameObject gasi = Gasis.Alloc();

                if (gasi)
                {
                    gasi.GetComponent<BulletCtrl>().Owner = gameObject;
                    gasi.GetComponent<BulletCtrl>().Pool = Gasis;
                    gasi.transform.position = center;
                    gasi.transform.rotation = rot;
                    gasi.GetComponent<LinearMovable>().velocity = dir * 4.62f;
                }
            }
            sdeg += 5;
            yield return new WaitForSeconds(0.25f);
        }
    }

    IEnumerator Twice_Circle(Vector3 center)
    {
        float slice = 15f;

        // Five identical rings of 24 at 15-degree steps, 0.5 s apart, for 120 shots; unlike
        // Twice_Spin the ring never turns.
        for (int n = 0; n < 5; n++)
        {
            for (int i = 0; i < 24; i++)
            {
                float deg = slice * i;
                Quaternion rot = Quaternion.Euler(0, 0, deg);
                Vector2 dir = rot * Vector2.right;
                GameObject gasi = Gasi2s.Alloc();

                if (gasi)
                {
                    gasi.GetComponent<BulletCtrl>().Pool = Gasi2s;
                    gasi.GetComponent<BulletCtrl>().Owner = gameObject;
                    gasi.transform.position = center;
                    gasi.transform.rotation = rot;
                    gasi.GetComponent<LinearMovable>().velocity = dir * 4.62f;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

}
