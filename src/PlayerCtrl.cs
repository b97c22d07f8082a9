/*
 * Drives the player character in a 2D Unity scene. Init builds stats from defaults, the equipped
 * weapon and cloth, upgrade steps and status steps, creates skill controllers by type name, and
 * starts the per-frame state loop and MP regeneration coroutines. CheckPlayerState runs every
 * frame: it turns and moves the player, keeps it inside the arena, tracks whether a skill is in
 * use, and starts one of two reload coroutines based on the shared
 * AppData.nCurrentBasicAttackCount. BaseAttack and SkillFire fire only when their gates allow. The
 * auto-mode coroutines choose the nearest living monster from MainSceneCtrl to walk to, shoot at
 * and cast on. Init must run first, because it sets body, main, navi and the skill arrays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Navigation4Tilemap;
using System.Linq;
using System.IO;
using System.Xml;
using ToolDatas;
using System.Xml.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayerCtrl : MonoBehaviour
{
    /// <summary>
    /// Player-only flags and tuning values on top of ObjectInfo. They are held in the anti-cheat
    /// library's Obscured types, so arithmetic code casts them to int or float when reading them.
    /// </summary>
    public class PlayerInfo : ObjectInfo
    {
        public ObscuredBool bRev = false;
        public ObscuredBool bSlow = false;
        public ObscuredBool bSkillLock = false;
        public ObscuredBool bMove = true;
        public ObscuredBool bAtt = true;
        /// <summary>
        /// Starts at 0. ReMP adds 1 every fMPRatio seconds, capped at nMaxMP. IsFirable requires
        /// that nMP minus a skill's cost stays at least 0.
        /// </summary>
        public ObscuredInt nMP = 0;
        public ObscuredInt nMaxMP = 10;
        public ObscuredInt nCurrentKillCount = 0;
        /// <summary>
        /// Overwritten after each basic attack with the nElem of the base attack's first pooled
        /// object.
        /// </summary>
        public ObscuredInt nCurrentElement = 0;
        /// <summary>
        /// Stored as a fraction: Init divides the percent value by 100, so 5 becomes 0.05.
        /// </summary>
        public ObscuredFloat fCritical = 0f;
        /// <summary>
        /// Minimum number of seconds between basic shots in BaseAttack. It is also the polling
        /// interval of AutoAttack.
        /// </summary>
        public ObscuredFloat fAttRatio = 0.2f;
        public ObscuredFloat fCastSpeed = 1f;
        /// <summary>
        /// Seconds needed to regain one MP point in ReMP.
        /// </summary>
        public ObscuredFloat fMPRatio = 3f;
        public ObscuredFloat fBlinkCooltime = 3f;
        public ObscuredFloat fGoldRatio = 0f;
        /// <summary>
        /// Total seconds to refill the whole magazine. Each bullet takes fReloadTimer /
        /// AppData.nMaxBasicAttackCount seconds.
        /// </summary>
        public ObscuredFloat fReloadTimer = 3f;
        /// <summary>
        /// Input direction. While it is Vector2.zero, both IsFirable and SkillFire refuse to fire.
        /// </summary>
        public Vector2 vMoveDir = Vector2.zero;
    }

    /// <summary>
    /// Names of extra child objects that OnOffPlayerSprite toggles together with Body, Head and
    /// Hand. Each name must resolve through transform.Find, or the SetActive call fails on null.
    /// </summary>
    public string[] onoff;
    public PlayerInfo info = new PlayerInfo();

    public bool bAuto;

    private Rigidbody2D body;

    private GameObject main;
    private GameObject Pet;
    /// <summary>
    /// Entries 0 to 2 are filled by Init from skill slots 1 to 3. Entry 3 is always a BlinkCtrl.
    /// IsFirable and SkillFire read index 3 from this array whatever slot is passed.
    /// </summary>
    public SkillCtrl[] Skills = new SkillCtrl[] { null, null, null, new BlinkCtrl() };
    /// <summary>
    /// Filled by Init from skill slots 4 to 6. It has only three entries, so index 3 never reaches
    /// it.
    /// </summary>
    public SkillCtrl[] Skills_slot2 = new SkillCtrl[] { null, null, null };
    /// <summary>
    /// The default basic attack. Init releases it and replaces it when the equipped weapon's prefab
    /// supplies its own skill.
    /// </summary>
    public SkillCtrl baseAttack = new BaseAttackCtrl();
    public ItemData weapon;

    /// <summary>
    /// Recomputed every frame by CheckPlayerState. While true, BaseAttack does nothing and the
    /// facing stays on vDir instead of following movement.
    /// </summary>
    public bool bUseSkill = false;
    public bool bUseAllReload = false;

    public List<GameObject> MagicCircles = new List<GameObject>();

    /// <summary>
    /// Set through Freeze. While true, CheckPlayerState skips rotation and position changes, but
    /// the arena clamp still runs.
    /// </summary>
    private bool bFreeze = false;
    public int nFallRiverCount;

    void Start () {
    }

    /// <summary>
    /// Rebuilds the player from saved data. The order of steps matters: base HP, attack and crit
    /// are assigned first, then ApplyStatus adds status-step bonuses on top of them, and the final
    /// HP reset uses the raised maximum.
    /// </summary>
    public void Init()
    {
        info.nCurrentKillCount = 0;
        // Provisional value only. It is replaced below after equipment and status bonuses are
        // known.
        info.fMaxHP = info.fHP = AppData.fDefaultPlayerHP;
        info.vDir = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector2.right;
        info.fDetectRange = 9;

        // Of the values the XML can set, only fAttRatio survives the rest of Init. HP, attack,
        // move speed, detect range and MP rate are all reassigned below.
        ApplyDataFromEditor();

        // Null when no item matches AppData.nWeapon. In that case the else branch shows the
        // "basicWeapon" sprite and the stats keep their defaults.
        weapon = AppData.GetItemData(AppData.nWeapon);
        GameObject hand = transform.Find("Hand").Find("Weapon").gameObject;
        float att = AppData.fDefaultPlayerAtt;
        float crit = AppData.fDefaultPlayerCritical;
        string str = string.Empty;
        if (weapon != null)
        {
            GameObject go = ItemStates.Instance.GetWeaponFromDictionary(weapon.strName);
            hand.GetComponent<SpriteRenderer>().sprite = go.GetComponent<SpriteRenderer>().sprite;

            // A weapon prefab can carry its own basic-attack skill. Its strUsing text is kept in
            // str and later handed to baseAttack.strUsed.
            SkillCtrl skill = go.GetComponent<BasicAttackFromWeapon>().GetBasicAttackSkill();
            if (skill != null)
            {
                if (baseAttack != null)
                {
                    baseAttack.Release();
                }
                baseAttack = skill;
                str = go.GetComponent<BasicAttackFromWeapon>().strUsing;
            }

            // The glow child is copied onto the hand only once. Later Init calls reuse it and only
            // swap the sprite, so glows do not stack.
            if(go.transform.Find("Weapon_Glow"))
            {
                GameObject glow = null;
                if (hand.transform.Find("Weapon_Glow") == null)
                {
                    glow = GameObject.Instantiate(go.transform.Find("Weapon_Glow").gameObject, hand.transform);
                    glow.name = "Weapon_Glow";
                }
                else
                {
                    glow = hand.transform.Find("Weapon_Glow").gameObject;
                    glow.GetComponent<SpriteRenderer>().sprite = go.transform.Find("Weapon_Glow").gameObject.GetComponent<SpriteRenderer>().sprite;
                }
                glow.transform.localPosition = go.transform.Find("Weapon_Glow").localPosition;
                glow.GetComponent<SpriteRenderer>().sortingOrder = 0;
            }

            // The index into ItemStates.liInven. A value of -1 means there is no inventory entry,
            // so no critical or upgrade attack is added.
            if(AppData.nWeapon_Idx > -1)
            {
                crit += ItemStates.liInven[AppData.nWeapon_Idx].Critical;
                att += AppData.GetWeaponAttack(weapon.nLevel, ItemStates.liInven[AppData.nWeapon_Idx].Upgrade);
            }
        }
        else
        {
            GameObject go = ItemStates.Instance.GetWeaponFromDictionary("basicWeapon");
            hand.GetComponent<SpriteRenderer>().sprite = go.GetComponent<SpriteRenderer>().sprite;
        }

        // Created only when missing, so calling Init again does not add a second upgrade effect.
        if(hand.transform.Find("Weapon_UpgradeEffect") == null)
        {
            GameObject upgrade = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Weapon_UpgradeEffect"), hand.transform);
            upgrade.name = "Weapon_UpgradeEffect";
        }
        // The hand sprite draws at order -1 and the glow at 0, so the glow renders above the
        // weapon.
        hand.GetComponent<SpriteRenderer>().sortingOrder = -1;

        ItemData cloth = AppData.GetItemData(AppData.nCloth);
        float hp = AppData.fDefaultPlayerHP;
        if(cloth != null)
        {
            if (AppData.nCloth_Idx > -1)
            {
                // The cloth bonus is added to the default HP only when the cloth exists and has an
                // inventory index.
                hp += AppData.GetClothHealthPoint(cloth.nLevel, ItemStates.liInven[AppData.nCloth_Idx].Upgrade);
            }
        }

        // The bonuses are now folded in. ApplyStatus below adds to these values, so it has to run
        // after these three assignments. Example: crit 5 gives 0.05, and status step 2 then raises
        // it to 0.05 + 2 * 0.5 / 100 = 0.06.
        info.fMaxHP = info.fHP = hp;
        info.fCritical = crit / 100f;
        info.fAtt = att;

        ApplyUpgradeContent();

        ApplyStatus();

        // Refills HP to the maximum raised by ApplyStatus.
        info.fHP = info.fMaxHP;
        // Slow mode runs at half speed. For example, a default speed of 5 gives 2.5.
        info.fSlowModeSpeed = info.fDefaultModeSpeed / 2;
        info.fRunSpeed = info.fDefaultModeSpeed;
        bUseSkill = false;

        body = GetComponent<Rigidbody2D>();
        // Each saved slot name has "Ctrl" appended and is resolved with Type.GetType. An empty
        // slot gives null. An unresolvable name also gives null, and that slot keeps its previous
        // controller.
        System.Type[] types = new System.Type[] {
            AppData.strSkillSlot1.Equals("") ? null : System.Type.GetType(AppData.strSkillSlot1+"Ctrl"),
            AppData.strSkillSlot2.Equals("") ? null : System.Type.GetType(AppData.strSkillSlot2+"Ctrl"),
            AppData.strSkillSlot3.Equals("") ? null : System.Type.GetType(AppData.strSkillSlot3+"Ctrl"),
            AppData.strSkillSlot4.Equals("") ? null : System.Type.GetType(AppData.strSkillSlot4+"Ctrl"),
            AppData.strSkillSlot5.Equals("") ? null : System.Type.GetType(AppData.strSkillSlot5+"Ctrl"),
            AppData.strSkillSlot6.Equals("") ? null : System.Type.GetType(AppData.strSkillSlot6+"Ctrl")
        };

        // With an AutoPlayerInRoby component present, no slot skills are built. Otherwise movement
        // and attack start disabled and must be enabled elsewhere.
        if (gameObject.GetComponent<AutoPlayerInRoby>() == null)
        {
            info.bMove = false;
            info.bAtt = false;

            // Type indices 0 to 2 go into Skills and indices 3 to 5 go into Skills_slot2.
            // Skills[3], the blink, is not replaced but is still initialised by the next loop.
            for (int i = 0; i < 3; ++i)
            {
                if(types[i] != null)
                Skills[i] = System.Activator.CreateInstance(types[i]) as SkillCtrl;
                if(types[i+3] != null)
                Skills_slot2[i] = System.Activator.CreateInstance(types[i+3]) as SkillCtrl;
            }

            for (int i = 0; i < Skills.Length; ++i)
            {
                if (Skills[i] != null)
                {
                    Skills[i].Player = gameObject;
                    Skills[i].Init();
                }
            }

            for (int i = 0; i < Skills_slot2.Length; ++i)
            {
                if (Skills_slot2[i] != null)
                {
                    Skills_slot2[i].Player = gameObject;
                    Skills_slot2[i].Init();
                }
            }
        }

        // 「基本攻撃」実装
        AppData.nCurrentBasicAttackCount = 0;
        // The shot counter is reset before the basic attack is bound to this player and
        // initialised, so a new run starts with a full magazine.
        baseAttack.Player = gameObject;
        baseAttack.strUsed = str;
        baseAttack.Init();

        // main is looked up only once per component. Only stage mode also sets navi, so
        // StartAutoStage and StopAutoStage depend on stage mode.
        if (main == null)
        {
            if (AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
            {
                main = GameObject.Find("MainScene");
                navi = main.GetComponent<MainSceneCtrl>().builder.gameObject.GetComponent<Navigation4Tilemap.Navigation4Tilemap>();
            }
            else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
            {
                main = GameObject.Find("DayDungeonScene");
            }
            else if (AppData.eMainMode == AppData.MAIN_MODE.Main_PVP)
            {
                main = GameObject.Find("MultizoneScene");
            }
            else if(AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial)
            {
                main = GameObject.Find("TutorialScene");
            }
        }

        // Starts the per-frame state loop and MP regeneration. Both run until the component is
        // destroyed or disabled.
        StartCoroutine(CheckPlayerState());
        StartCoroutine(ReMP());
        PetBase.CreatePet();

        // Each call adds four more circles to MagicCircles.
        MakeMagicCircles();
        // When the equipped cloth differs from ItemData.nClothID, bDontCloth on the stage
        // controller is cleared.
        if (AppData.nCloth != ItemData.nClothID)
        {
            if (main != null && main.GetComponent<MainSceneCtrl>() != null)
            {
                main.GetComponent<MainSceneCtrl>().bDontCloth = false;
            }
        }

        // Cleared last so that the state loop stops releasing skills.
        AppData.bClearProc = false;
    }

    /// <summary>
    /// Instantiates the fire, water, lightning and wind circles as children, in that index order.
    /// Each is placed 3 units ahead along the local x axis and starts hidden.
    /// </summary>
    public void MakeMagicCircles()
    {
        MagicCircles.Add(GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Skills/Fire/Fire_MagicCircle"), this.transform));
        MagicCircles.Add(GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Skills/Water/Water_MagicCircle"), this.transform));
        MagicCircles.Add(GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Skills/Lighting/Light_MagicCircle"), this.transform));
        MagicCircles.Add(GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Skills/Wind/Wind_MagicCircle"), this.transform));

        for (int i = 0; i < MagicCircles.Count; ++i)
        {
            MagicCircles[i].transform.localPosition = new Vector3(3, 0, 0);
            MagicCircles[i].SetActive(false);
        }
    }

    /// <summary>
    /// Shows or hides the body parts plus every child named in onoff.
    /// </summary>
    public void OnOffPlayerSprite(bool _onoff)
    {
        transform.Find("Body").gameObject.SetActive(_onoff);
        transform.Find("Head").gameObject.SetActive(_onoff);
        transform.Find("Hand").gameObject.SetActive(_onoff);

        for (int i = 0; i < onoff.Length; ++i)
        {
            transform.Find(onoff[i]).gameObject.SetActive(_onoff);
        }
    }

    /// <summary>
    /// Each auto coroutine is started only if its handle is null, so repeated calls do not run
    /// duplicates.
    /// </summary>
    public void StartAutoStage()
    {
        if (procAutoStageMode == null)
        {
            procAutoStageMode = StartCoroutine(ProcAutoStageMode());
        }
        if (procAutoAttack == null)
        {
            procAutoAttack = StartCoroutine(AutoAttack());
        }
        if(procAutoSkill == null)
        {
            procAutoSkill = StartCoroutine(AutoSkill());
        }
    }

    /// <summary>
    /// Stops the three auto coroutines, clears their handles so StartAutoStage can restart them,
    /// and halts pathfinding and walking. navi must already be set.
    /// </summary>
    public void StopAutoStage()
    {
        if (procAutoStageMode != null)
        {
            StopCoroutine(procAutoStageMode);
            procAutoStageMode = null;
        }
        if (procAutoAttack != null)
        {
            StopCoroutine(procAutoAttack);
            procAutoAttack = null;
        }
        if(procAutoSkill != null)
        {
            StopCoroutine(procAutoSkill);
            procAutoSkill = null;
        }
        navi.StopFinding();
        navi.StopWalk();
    }

    /// <summary>
    /// Every 0.5 s, while not paused and while at least one active monster has HP, it picks a
    /// random slot. An empty slot waits 0.5 s. Otherwise it calls SkillFire and waits that skill's
    /// fCoolTime, even if SkillFire declined to fire.
    /// </summary>
    IEnumerator AutoSkill()
    {
        while (true)
        {
            float cool = 0.5f;
            if (!bAutoSkillPause)
            {
                var result = from m in main.GetComponent<MainSceneCtrl>().Monsters
                             where m.activeSelf && (float)m.GetComponent<MonsterBase>().info.fHP > 0
                             orderby m.GetComponent<MonsterBase>().fDistance
                             select m;

                if (result != null && result.ToList().Count > 0)
                {
                    // The integer Random.Range excludes its upper bound, so only 0, 1 or 2 is
                    // chosen and the blink at index 3 is never used here.
                    int idx = Random.Range(0, 3);
                    SkillCtrl skill = Skills[idx];
                    if (skill != null)
                    {
                        SkillFire(idx, 0);
                        cool = skill.fCoolTime;
                    }
                }
            }
            yield return new WaitForSeconds(cool);
        }
    }

    private bool bAutoAttackPause;
    private bool bAutoSkillPause;
    /// <summary>
    /// The wait is built once from fAttRatio, so later changes to fAttRatio do not change this
    /// loop's interval. It sets bAtt and calls BaseAttack only when an active, living monster is
    /// within fDetectRange. BaseAttack still applies its own gates.
    /// </summary>
    IEnumerator AutoAttack()
    {
        var wait = new WaitForSeconds(info.fAttRatio);
        while (true)
        {
            if (!bAutoAttackPause)
            {
                var result = from m in main.GetComponent<MainSceneCtrl>().Monsters
                             where m.activeSelf && (float)m.GetComponent<MonsterBase>().info.fHP > 0 && 
                             Vector2.Distance(transform.position, m.transform.position) <= (float)info.fDetectRange
                             orderby m.GetComponent<MonsterBase>().fDistance
                             select m;

                if (result != null && result.ToList().Count > 0)
                {
                    info.bAtt = true;
                    BaseAttack();
                }
            }
            yield return wait;
        }
    }

    Coroutine procReload_bit;
    Coroutine procReload_all;
    Coroutine procAutoStageMode;
    Coroutine procAutoAttack;
    Coroutine procAutoSkill;
    Navigation4Tilemap.Navigation4Tilemap navi = null;
    /// <summary>
    /// Repeatedly targets the monster with the smallest fDistance, waits for a path, then walks
    /// until arrival or until that target is inactive or has no HP left. With no target it polls
    /// every 0.1 s.
    /// </summary>
    IEnumerator ProcAutoStageMode()
    {
        WaitForSeconds wait_sec = new WaitForSeconds(0.1f);
        Vector2 dest = Vector2.zero;
        // The walk speed is copied once when the coroutine starts.
        navi.smoothMoveSpeed = info.fDefaultModeSpeed;
        while (true)
        {
            navi.StopWalk();
            var result = from m in main.GetComponent<MainSceneCtrl>().Monsters
                         where m.activeSelf && (float)m.GetComponent<MonsterBase>().info.fHP > 0
                         orderby m.GetComponent<MonsterBase>().fDistance
                         select m;

            if (result != null)
            {
                var list = result.ToList();

                if (list.Count > 0)
                {
                    var line = list[0];
                    dest = line.transform.position;
                    navi.SetDest(dest);
                    yield return new WaitUntil(() => navi.IsFindFinished());
                    navi.Walking();
                    yield return new WaitUntil(() => (navi.isDone || !line.activeSelf || (float)line.GetComponent<MonsterBase>().info.fHP <= 0));
                    navi.StopWalk();
                }
                else
                {
                    yield return wait_sec;
                }
            }
            else
            {
                yield return wait_sec;
            }
        }
    }

    /// <summary>
    /// The per-frame player loop. It handles facing, movement, the arena clamp, the skill-in-use
    /// flag and the reload scheduling.
    /// </summary>
    IEnumerator CheckPlayerState()
    {
        AutoPlayerInRoby autoctrl = gameObject.GetComponent<AutoPlayerInRoby>();
        NetworkView ntview = this.GetComponent<NetworkView>();

        var timer = 0.0f;
        // Half-extents of the playable area, shrunk by the collider radius. A radius of 0.5 gives
        // x in [-18, 18] and y in [-10, 10].
        var vClamp = new Vector2(18.5f, 10.5f) - Vector2.one * GetComponent<CircleCollider2D>().radius;
        while (true)
        {
            // During clear processing, the first three skills and the base attack are released on
            // every frame, and the rest of the loop is skipped.
            if(AppData.bClearProc)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Skills[i] != null)
                    {
                        Skills[i].Release();
                    }
                }
                baseAttack.Release();
                yield return null;
                continue;
            }

            if (body) {
                body.velocity = Vector2.zero;  //ぶっ飛ばしを無くすため
            }

            // In manual mode, facing follows movement only while the player is neither attacking
            // nor using a skill. Otherwise it keeps the aim in vDir. In auto mode, the move
            // direction is copied from vDir.
            var rotdir = info.vMoveDir;
            if (!bAuto)
            {
                if (info.bAtt == false && !bUseSkill)
                {
                    info.vDir = info.vMoveDir;
                    rotdir = info.vDir;
                }
                else
                {
                    rotdir = info.vDir;
                }
            }
            else
            {
                info.vMoveDir = info.vDir;
                rotdir = info.vMoveDir;
            }

            if (!bFreeze)
            {
                CalcRotationFromVector(rotdir);
            }

            // Moves by fRunSpeed per second. At speed 4 and 60 fps, that is about 0.067 units per
            // frame.
            if (info.bMove && !bAuto)
            {
                Vector2 dir = Vector2.zero;

                dir = info.vMoveDir;
                if (!bFreeze)
                {
                    transform.position += (Vector3)(dir * ((float)info.fRunSpeed) * Time.deltaTime);
                }

                // The clamp applies only when no AutoPlayerInRoby component is present.
                if (autoctrl == null)
                {
                    var vNow = (Vector2)transform.position;

                    vNow.x = Mathf.Clamp(vNow.x, -vClamp.x, vClamp.x);
                    vNow.y = Mathf.Clamp(vNow.y, -vClamp.y, vClamp.y);
                    transform.position = vNow;
                }
            }

            // bUseSkill ends true if any non-null skill in slots 0 to 2 is in use. It stays
            // unchanged only when all three are null.
            for (int i = 0; i < 3; ++i)
            {
                if(Skills[i] != null)
                {
                    bUseSkill = Skills[i].IsUsing();
                    if (bUseSkill) break;
                }
                
            }
            // 全弾撃ち切った場合
            if ((int)AppData.nCurrentBasicAttackCount >= AppData.nMaxBasicAttackCount)
            {
                // The empty-magazine sound is played only if it is not already playing, so it does
                // not restart every frame.
                if(!SoundManager.Instance.IsPlaying("sfx_basic_attack_tan_Oring_01"))
                {
                    SoundManager.Instance.Play("sfx_basic_attack_tan_Oring_01");
                }
                // 　バラバラリロードコルーチンがあーるのならば
                if (procReload_bit != null)
                {
                    // そのコルーチンストップ
                    StopCoroutine(procReload_bit);
                    procReload_bit = null;
                }

                // 一気にリロードコルーチンが起動されてない状態なら
                if ((procReload_all == null))
                {
                    // 一気にリロードコルーチン起動
                    SoundManager.Instance.Play("sfx_basic_attack_reloading_touch_01");
                    procReload_all = StartCoroutine(ReloadBullet_all());
                }
            }
            // もしも、次がバラバラリロードだったら  「基本攻撃の発動コルーチンが起動していない && バラバラリロードコルーチンが実行されていない && 一気リロードコルーチンが実行されていない && 発射した弾が0以上 && 最大数以下」
            if (!baseAttack.IsUsing() && procReload_bit == null && procReload_all == null && (int)AppData.nCurrentBasicAttackCount > 0 && (int)AppData.nCurrentBasicAttackCount < AppData.nMaxBasicAttackCount)
            {
                // リロードコルーチン起動
                procReload_bit = StartCoroutine(ReloadBullet_bit());
            }
            // Yields one frame per iteration.
            yield return null;
            timer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Pauses auto attack and auto skill. ProcAutoStageMode keeps walking.
    /// </summary>
    public void PauseAutoMode()
    {
        bAutoAttackPause = true;
        bAutoSkillPause = true;
    }

    public void ResumeAutoMode()
    {
        bAutoAttackPause = false;
        bAutoSkillPause = false;
    }

    /// <summary>
    /// Vector2.Angle returns 0 to 180, so directions with y at or below 0 are mapped to 360 minus
    /// that angle. For example, (0, -1) gives 270 and (-1, 0) gives 180.
    /// </summary>
    public void CalcRotationFromVector(Vector2 _dir)
    {
        float angle = 0;
        if (_dir.y > 0)
        {
            angle = Vector2.Angle(Vector2.right, _dir);
        }
        else
        {
            angle = 360 - Vector2.Angle(Vector2.right, _dir);
        }

        transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    private System.DateTime dtPrevFire = System.DateTime.MinValue;
    /// <summary>
    /// Fires one basic shot when allowed. It exits during clear processing or a boss lock, when
    /// attack is off, when a skill is active, when an AutoPlayerInRoby is attached, while a full
    /// reload runs, or when the magazine is spent.
    /// </summary>
    public void BaseAttack()
    {
        var wait = new WaitForSeconds(info.fAttRatio);
        AutoPlayerInRoby autoctrl = gameObject.GetComponent<AutoPlayerInRoby>();

        // クリア演出中もしくはボスの行動操作に制限があり、かつボス戦開始前の行動を取らける状態でなければ抜ける
        if (AppData.bClearProc || (AppData.bBossStopAction && !AppData.bBossActionBeforeBattle)) return;
        if (info.bAtt == true && !bUseSkill && autoctrl == null)
        {
            // 全段階リロード中コルーチンが動いてない && 現在マックス以下
            if (procReload_all == null && AppData.nCurrentBasicAttackCount < AppData.nMaxBasicAttackCount)
            {
                System.DateTime now = System.DateTime.Now;
                // The rate limit uses wall-clock time. dtPrevFire starts at MinValue, so the first
                // shot always passes. With fAttRatio 0.2, at most five shots fire per second.
                if ((now - dtPrevFire).TotalSeconds >= info.fAttRatio)
                {
                    if (AppData.eMainMode != AppData.MAIN_MODE.Main_Lobby)
                        // 基本攻撃攻撃のSE
                        SoundManager.Instance.Play("sfx_character_basic_attack_01");
                    baseAttack.Fire();
                    info.nCurrentElement = baseAttack.pool[0].GetComponent<SkillBaseCtrl>().nElem;
                    // 現在の基本攻撃を使用した数をインクリメント
                    AppData.nCurrentBasicAttackCount++;
                    dtPrevFire = now;
                    //基本攻撃発射又は基本攻撃の発動コルーチンが起動しているときはバラバラリロードコルーチンがあるならそれを止める
                    if(procReload_bit != null)
                    {
                        // Firing cancels any partial reload. CheckPlayerState restarts it once the
                        // base attack is no longer in use.
                        StopCoroutine(procReload_bit);
                        procReload_bit = null;
                    }
                }
            }
            else
            {
                // リロード中は
                if (procReload_all != null)
                {
                    // Pressing attack during a full reload only plays the touch sound.
                    SoundManager.Instance.Play("sfx_basic_attack_reloading_touch_01");
                }
            }
            
        }
    }

    /// <summary>
    /// Returns bullets one at a time after a 1 s delay, pausing while the base attack is in use.
    /// For example, with fReloadTimer 3 and a maximum of 10 bullets, each takes 0.3 s, so 4 spent
    /// shots come back after about 1 + 1.2 = 2.2 s.
    /// </summary>
    IEnumerator ReloadBullet_bit()
    {
        // 現在の基本攻撃発射数
        int nCurr = AppData.nCurrentBasicAttackCount;

        // 待ち時間は最大弾数分あてがう
        var wait = new WaitForSeconds((float)info.fReloadTimer / AppData.nMaxBasicAttackCount);
        yield return new WaitForSeconds(1f);

        // 現在の発射数が 1以上
        while (nCurr > 0)
        {
            if (!baseAttack.IsUsing())
            {
                // The counter is decremented only after the full wait completes.
                yield return wait;
                nCurr--;
                AppData.nCurrentBasicAttackCount--;
            }
            yield return null;
        }
        procReload_bit = null;
    }

    /// <summary>
    /// Refills the whole magazine. It decrements once per bullet slot at fReloadTimer / max
    /// intervals, so the total time is fReloadTimer. It then forces the counter to 0. While its
    /// handle is set, BaseAttack does not fire.
    /// </summary>
    IEnumerator ReloadBullet_all()
    {
        var wait = new WaitForSeconds((float)info.fReloadTimer / AppData.nMaxBasicAttackCount);
        bUseAllReload = true;
        for (int i = 0; i < AppData.nMaxBasicAttackCount; i++)
        {
            yield return wait;
            AppData.nCurrentBasicAttackCount--;
            SoundManager.Instance.Play("sfx_basic_attack_reload_01");
        }
        SoundManager.Instance.Play("sfx_basic_attack_reload_complete_01");
        //全弾リロード
        AppData.nCurrentBasicAttackCount = 0;
        // Clearing the handle lets BaseAttack fire again and lets CheckPlayerState schedule
        // reloads again.
        procReload_all = null;
    }

    public bool IsReload_AllBullet()
    {
        return procReload_all != null;
    }

    /// <summary>
    /// Adds one MP per fMPRatio seconds, capped at nMaxMP. fMPRatio is read again before each wait,
    /// so upgrades take effect on the next tick.
    /// </summary>
    IEnumerator ReMP()
    {
        while (true)
        {
            yield return new WaitForSeconds((float)info.fMPRatio);
            int mp = info.nMP;

            mp = Mathf.Min(info.nMaxMP, mp + 1);

            info.nMP = mp;
        }
    }

    /// <summary>
    /// Applies the same gates as SkillFire except the boss lock, and also requires enough MP for
    /// the skill's cost. SkillFire itself does not compare MP with cost.
    /// </summary>
    public bool IsFirable(int _idx, int _slot = 0)
    {
        if (AppData.bClearProc) return false;
        if(info.vMoveDir == Vector2.zero)
        {
            return false;
        }
        SkillCtrl skill = null;
        // Index 3 always reads the blink from Skills, because Skills_slot2 has only three entries.
        if (_idx != 3)
        {
            if (_slot == 0)
                skill = Skills[_idx];
            else
                skill = Skills_slot2[_idx];
        }
        else
        {
            skill = Skills[_idx];
        }
        if (skill != null && !info.bSkillLock)
        {
            if (!skill.IsUsing() && (int)info.nMP - skill.cost >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public void SkillFire(int _idx, int _slot = 0)
    {
        if (AppData.bClearProc) return;
        if (info.vMoveDir == Vector2.zero)
        {
            return;
        }
        
        // Skills are blocked while a boss lock is active, unless pre-battle actions are allowed.
        if (AppData.bBossStopAction && !AppData.bBossActionBeforeBattle) return;

        SkillCtrl skill = null;
        if (_idx != 3)
        {
            if (_slot == 0)
                skill = Skills[_idx];
            else
                skill = Skills_slot2[_idx];
        }
        else
        {
            skill = Skills[_idx];
        }
        if (skill != null && !info.bSkillLock)
        {
            // A skill that is already running is not restarted. Firing clears the scene's
            // bDontSkill flag.
            if (!skill.IsUsing())
            {
                skill.Fire();
                if (main != null && main.GetComponent<MainSceneCtrl>() != null)
                {
                    main.GetComponent<MainSceneCtrl>().bDontSkill = false;
                }
                else if (main != null && main.GetComponent<DayDungeonSceneCtrl>() != null)
                {
                    main.GetComponent<DayDungeonSceneCtrl>().bDontSkill = false;
                }

                // The generic skill sound plays unless the skill's first pooled object has element
                // 4.
                if(skill.pool[0].GetComponent<SkillBaseCtrl>().nElem != 4)
                    SoundManager.Instance.Play("sfx_character_skill_01");
            }
        }
    }

    /// <summary>
    /// Recomputes upgrade-driven values from fixed bases and the AppData step counts. It overwrites
    /// previous values rather than adding to them.
    /// </summary>
    public void ApplyUpgradeContent()
    {
        float mpRatio = 3f;
        float runSpeed = 4f;
        float blinkCool = 0.2f;
        float goldRatio = 3f;
        float reload = 1f;
        float magicRange = 6f;
        float reloadDecre = 3f;

        // Each step removes 15% of the 3 s base, with a floor of 0.1 s. Step 4 gives 1.2 s. From
        // step 7 on, the floor of 0.1 s applies.
        info.fMPRatio = Mathf.Max(mpRatio - (mpRatio * ((int)AppData.nUpgradeMpRetentionStep * 0.15f)), 0.1f);
        // Each step adds 5% to the base speed of 4. Step 10 gives 6.
        info.fDefaultModeSpeed = runSpeed + (runSpeed * ((int)AppData.nUpgradeRunSpeedStep * 0.05f));
        // Blink cooldown on a 3 s base, minus 4% per step, floored at 0.1. Step 5 gives 2.4 s, and
        // step 25 or more gives 0.1.
        info.fBlinkCooltime = Mathf.Max(goldRatio - (goldRatio * ((int)AppData.nUpgradeBlinkCoolStep * 0.04f)), 0.1f);
        // Gold multiplier is 1 plus 0.05 per step. Step 4 gives 1.2.
        info.fGoldRatio = reload + ((int)AppData.nUpgradeGoldStep * 0.05f);
        // Detect range is 6 plus 0.1 per step. Step 5 gives 6.5.
        info.fDetectRange = magicRange + ((int)AppData.nUpgradeRangeStep * 0.1f);
        // Reload time is 3 s minus 0.15 per step, floored at 1.5 s. That floor is reached at step
        // 10.
        info.fReloadTimer = Mathf.Max(reloadDecre - (int)AppData.nUpgradeReloadStep * 0.15f, 1.5f);
    }

    /// <summary>
    /// Adds status bonuses to the current attack, critical and max HP: 0.1 attack, 0.005 critical
    /// and 2 HP per step. Because the bonuses are additive, calling it twice without resetting the
    /// base values doubles them.
    /// </summary>
    public void ApplyStatus()
    {
        float attack = (float)info.fAtt;
        float critical = (float)info.fCritical;
        float mHp = (float)info.fMaxHP;

        info.fAtt = attack + ((int)AppData.nStatusAttackPointStep * 0.1f);
        info.fCritical = critical + ((int)AppData.nStatusCriticalStep * 0.5f / 100f);
        info.fMaxHP = mHp + ((int)AppData.nStatusHPStep * 2);
    }

    /// <summary>
    /// Reads optional tuning values from an XML file at a project-relative path. When the file is
    /// absent, nothing changes.
    /// </summary>
    public void ApplyDataFromEditor()
    {
        if (!File.Exists("Assets/TGS_Devil/Resources/Prefabs/Tool/ToolPlayerData.xml"))
        {
            return;
        }

        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ToolPlayerData));
        FileStream stream = new FileStream("Assets/TGS_Devil/Resources/Prefabs/Tool/ToolPlayerData.xml", FileMode.Open);
        StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
        XmlReaderSettings settings = new XmlReaderSettings();
        // Setting XmlResolver to null stops the reader from resolving external resources
        // referenced by the XML.
        settings.XmlResolver = null;
        XmlReader xmlReader = XmlReader.Create(reader, settings);
        ToolPlayerData p_info = serializer.Deserialize(xmlReader) as ToolPlayerData;
        stream.Close();

        info.fMaxHP = info.fHP = p_info.PlayerInfo.fMaxHP;
        info.fAttRatio  = p_info.PlayerInfo.fAttRatio;
        info.fDefaultModeSpeed = p_info.PlayerInfo.fMoveSpeed;
        info.fDetectRange = p_info.PlayerInfo.fDetectRng;
        info.fMPRatio = p_info.PlayerInfo.fMPRatio;
        info.fAtt = p_info.PlayerInfo.fAttack;
    }

    /// <summary>
    /// Only the object tagged Player triggers the hit UI animation, through the controller of the
    /// current mode's scene.
    /// </summary>
    public void HitAnim()
    {
        if (this.gameObject.CompareTag("Player") && main != null)
        {
            if (AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
            {
                main.GetComponent<MainSceneCtrl>().OnHitUIAnim();
            }
            else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
            {
                main.GetComponent<DayDungeonSceneCtrl>().OnHitUIAnim();
            }
            else if(AppData.eMainMode == AppData.MAIN_MODE.Main_WorldBoss)
            {
                main.GetComponent<WorldBossSceneCtrl>().OnHitUIAnim();
            }
        }
    }

    /// <summary>
    /// Collects the owners of HitPoint-tagged objects that have a MonsterBase, are not freezing and
    /// are within fDetectRange, and returns the one with the smallest fDistance, or null. HP is not
    /// checked here. An owner with several HitPoints appears more than once in the list, but only
    /// the first entry is returned.
    /// </summary>
    public GameObject FindMonster_ByDistance()
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("HitPoint");

        if (objs == null || objs.Length <= 0)
        {
            return null;
        }

        var result = from m in objs
                     where m.GetComponent<HitPoint>().Owner != null && 
                     m.GetComponent<HitPoint>().Owner.GetComponent<MonsterBase>() != null &&
                     !m.GetComponent<HitPoint>().Owner.GetComponent<MonsterBase>().IsStatusAilments(StatusAilments.StatusAilmentsType.StatusAilments_Freezing) &&
                     Vector2.Distance(m.GetComponent<HitPoint>().Owner.transform.position, transform.position) <= (float)info.fDetectRange
                     orderby m.GetComponent<HitPoint>().Owner.GetComponent<MonsterBase>().fDistance
                     select m.GetComponent<HitPoint>().Owner;

        if (result == null)
        {
            return null;
        }

        var list = result.ToList();
        if (list.Count <= 0)
        {
            return null;
        }

        return list[0];
    }

    /// <summary>
    /// Returns the normalised direction to the nearest target, or _ori when there is none.
    /// </summary>
    public Vector2 GetSkillDir(Vector2 _ori)
    {
        var line = FindMonster_ByDistance();
        if (line == null)
        {
            return _ori;
        }

        return (line.transform.position - this.gameObject.transform.position).normalized;
    }

    public MainSceneCtrl GetMainScene()
    {
        if(AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
        {
            return main.GetComponent<MainSceneCtrl>();
        }
        return null;
    }

    /// <summary>
    /// Same search as FindMonster_ByDistance, but it also skips monsters whose HP is 0 or less.
    /// </summary>
    public GameObject FindMonster_ByDistance_2()
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("HitPoint");

        if (objs == null || objs.Length <= 0)
        {
            return null;
        }

        var result = from m in objs
                     where m.GetComponent<HitPoint>().Owner != null &&
                     m.GetComponent<HitPoint>().Owner.GetComponent<MonsterBase>() != null &&
                     !m.GetComponent<HitPoint>().Owner.GetComponent<MonsterBase>().IsStatusAilments(StatusAilments.StatusAilmentsType.StatusAilments_Freezing) &&
                     (float)m.GetComponent<HitPoint>().Owner.GetComponent<MonsterBase>().info.fHP > 0 &&
                     Vector2.Distance(m.GetComponent<HitPoint>().Owner.transform.position, transform.position) <= (float)info.fDetectRange
                     orderby m.GetComponent<HitPoint>().Owner.GetComponent<MonsterBase>().fDistance
                     select m.GetComponent<HitPoint>().Owner;

        if (result == null)
        {
            return null;
        }

        var list = result.ToList();
        GameObject line = null;
        if (list.Count > 0)
        {
            line = list[0];
        }
        return line;
    }

    /// <summary>
    /// Priority order: a living target if one is found, otherwise vDir in auto mode, otherwise
    /// _ori.
    /// </summary>
    public Vector2 GetSkillDir_2(Vector2 _ori)
    {
        var line = FindMonster_ByDistance_2();
        Vector2 ret = _ori;
        if(bAuto)
        {
            ret = info.vDir;
        }
        if (line == null)
        {
            return ret;
        }
        ret = (line.transform.position - this.gameObject.transform.position).normalized;
        return ret;
    }

    /// <summary>
    /// Returns 85% of the detect range, whatever _dir is. A range of 6.5 gives 5.525.
    /// </summary>
    public float GetMaxAttackDistance(Vector2 _dir)
    {
        float magicRange = (float)info.fDetectRange;
        float ret = magicRange * 0.85f;
        return ret;
    }

    public void Freeze(bool _freeze)
    {
        bFreeze = _freeze;
    }

    /// <summary>
    /// Because this is a do-while, at least 1 HP is lost even if bInLava is already false. After
    /// that, 1 HP is lost per second while the flag stays set.
    /// </summary>
    IEnumerator InLava()
    {
        WaitForSeconds wait = new WaitForSeconds(1);
        do
        {
            info.fHP -= 1;
            yield return wait;
        }
        while (info.bInLava);
    }

    /// <summary>
    /// Releases the basic attack's resources when the player object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if(baseAttack != null)
        {
            baseAttack.Release();
        }
    }
}
