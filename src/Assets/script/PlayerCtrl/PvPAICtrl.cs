/*
 * Drives a computer-controlled PvP opponent through the PlayerCtrl on the same GameObject. Init
 * builds stats, equipment and skills from the inspector fields, then starts three endless
 * coroutines. CheckAIState runs every frame to pick a target, aim, dodge and detect death.
 * MPCharge refills mana on a timer, and CheckAIMachine calls CheckStrategic every fAICheckRatio
 * seconds to choose movement and attack coroutines. Movement runs under procCurrPattern and
 * attacks under procCurrAttack; each coroutine clears its handle when it finishes, so a null
 * handle means that slot is free.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class PvPAICtrl : MonoBehaviour
{
    #region AI-Setting

    /// <summary>
    /// Each of the three step values is divided by 10 into a ratio from 0.1 to 1.0 that the check
    /// methods use.
    /// </summary>
    [Range(1, 10)]
    public int nDeliberationStep = 1; /* 숙고형 파라메터(1~10) */
    [Range(1, 10)]
    public int nPositivenessStep = 1; /* 적극형 파라메터(1~10) */
    [Range(1, 10)]
    public int nStrategicStep = 1; /* 전술형 파라메터(1~10) */
    /// <summary>
    /// Sets the period of CheckAIMachine and also scales the movement durations that CheckStrategic
    /// starts.
    /// </summary>
    [Range(1f, 10f)]
    public float fAICheckRatio = 5f; /* AI 행동 결정주기 (1~10 초) */

    /// <summary>
    /// Init overwrites this through ApplyUpgradeContent, which derives it from nMPRetetionStep;
    /// fBlinkCoolTime below is overwritten the same way.
    /// </summary>
    public float fMPRatio = 2.5f; /* MP 회복주기 (주기당 1MP씩 회복) */
    public float fBlinkCoolTime = 3f; /* 블링크 쿨타임 */

    /* 봇 장비 */
    public int nCloth = (int)ItemData.nClothID;
    /// <summary>
    /// Looked up through AppData.GetItemData in Init; if no item comes back, the bot shows the
    /// "basicWeapon" sprite and keeps the default base attack.
    /// </summary>
    public int nWeapon = (int)ItemData.nWeaponID;
    public int nPet = -1; /* 없음 */

    /* 스킬 */
    public string strSkill1 = string.Empty;
    /// <summary>
    /// Init appends "Ctrl" to each non-empty name and resolves it with Type.GetType. Names 1–3 fill
    /// Skills and names 4–6 fill Skills_slot2, and a name that does not resolve leaves its slot
    /// null.
    /// </summary>
    public string strSkill2 = string.Empty;
    public string strSkill3 = string.Empty;
    public string strSkill4 = string.Empty;
    public string strSkill5 = string.Empty;
    public string strSkill6 = string.Empty;
    /// <summary>
    /// This is the fallback base attack, and Init replaces it when the equipped weapon's
    /// BasicAttackFromWeapon supplies one.
    /// </summary>
    private SkillCtrl baseAttack = new BaseAttackCtrl();

    #endregion // AI-Setting


    /// <summary>
    /// MPCharge never raises nMP above this cap.
    /// </summary>
    public int nMaxMP = 10;


    #region AI-Value
    /// <summary>
    /// Each check rerolls this value and passes it as the duration of the attack coroutine it
    /// starts.
    /// </summary>
    [SerializeField] private float fAttackRatio = 2f; /* 일반 or 스킬 공격 딜레이 */
    [SerializeField] private float fMinAttackRatio = 2f; /* 일반 or 스킬 공격 딜레이 (기본) */
    /// <summary>
    /// Both check methods derive fMaxTrackingDistance from this base.
    /// </summary>
    [SerializeField] private float fMinTrackingDistance = 3f; /* 최소 적 추격 시작 거리 */
    /// <summary>
    /// Both check methods add to this base to get fMaxMPCharge, and skills are enabled only when
    /// nMP is strictly above that value.
    /// </summary>
    [SerializeField] private float fMinMPCharge = 6f; /* 최소 MP 허들 */
    [SerializeField] private float fMaxTrackingDistance = 3f; /* 최대 적 추격 거리 */
    [SerializeField] private float fMaxMPCharge = 6f; /* 최대 MP 허들 */
    #endregion // AI-Value
    #region AI-Param
    /// <summary>
    /// This is the chance, per SkillUsing pass, of firing skills in lowest-level-first order.
    /// </summary>
    [SerializeField] private float fLowLevelSkillUsingRatio = 0.3f; /* 강스킬/약스킬 비율 */
    [SerializeField] private float fHiwLevelSkillUsingRatio = 0.7f; /* 강스킬/약스킬 비율 */
    /// <summary>
    /// This is the number of skills chained in one SkillUsing pass; it is 0 when skill names 1–3
    /// are all empty.
    /// </summary>
    [SerializeField] private int nTakeSkillCount = 1; /* 전술형 */

    /// <summary>
    /// Gates baseAttack.Fire in NormalAttack, and it is cleared whenever a check starts a run-away
    /// or chase move.
    /// </summary>
    [SerializeField] private bool bNormalAttack = false;
    /// <summary>
    /// Gates every skill fire, including the dodge in SkillFire.
    /// </summary>
    [SerializeField] private bool bSkillUsing = false;

    /// <summary>
    /// This is the bot's own MP counter, and it is copied into playerctrl.info.nMP around every
    /// skill fire so the skill can spend it.
    /// </summary>
    public int nMP = 0; /* 현재 MP */
    #endregion // AI-Param

    private WaitForSeconds AttackWait = null;
    /// <summary>
    /// Holds the movement coroutine; WariGari and CheckStrategic start a new one only while this is
    /// null.
    /// </summary>
    private Coroutine procCurrPattern;
    private Coroutine procCurrAttack;

    /* 스탯 분배 */
    public int nAttackPointStep = 0; /* 공격력 (각 0.1 씩) */
    /// <summary>
    /// The stat steps here are read by ApplyStatus and ApplyUpgradeContent during Init.
    /// </summary>
    public int nCriticalStep = 0; /* 크리율 (각 0.5% 씩) */
    public int nHPStep = 0; /* 체력 (각 1씩) */

    public int nMPRetetionStep = 0; /* MP 회복주기 단축 (각 15% 씩) */
    public int nRunSpeedStep = 0; /* 달리는 속도 5% 씩 */
    public int nBlinkCoolStep = 0; /* 블링크 쿨타임 4%씩 감소 */
    public int nRangeStep = 0; /* 탐지 범위 (각 0.1 씩) */
    public int nReloadStep = 0; /* 스킬 쿨타임 */

    public int nRankPoint = 0; /* 랭킹 포인트 */
    private Rigidbody2D body;


    /// <summary>
    /// Init fetches this, and every other method reads it.
    /// </summary>
    public PlayerCtrl playerctrl;
    /// <summary>
    /// While this is null, CheckAIState takes the object tagged "Player" as soon as this bot is
    /// inside the main camera's collider.
    /// </summary>
    public GameObject Target;

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Order matters here: HP and detect range defaults are set before the upgrade and status steps
    /// add onto them, and the speed values are derived only after ApplyUpgradeContent has set
    /// fDefaultModeSpeed.
    /// </summary>
    public void Init()
    {
        playerctrl = GetComponent<PlayerCtrl>();

        /* Default */
        playerctrl.info.fHP = playerctrl.info.fMaxHP = 25f;
        // Gives the bot a random starting heading.
        playerctrl.info.vDir = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f)) * Vector2.right;
        playerctrl.info.fDetectRange = 20f;

        /* Default Stat */
        {
            ApplyUpgradeContent();
            ApplyStatus();
            // For example, with nRunSpeedStep 2 the default speed is 2 + 0.2 = 2.2, so slow mode
            // is 1.1 and run speed is 2.2.
            playerctrl.info.fSlowModeSpeed = playerctrl.info.fDefaultModeSpeed / 2;
            playerctrl.info.fRunSpeed = playerctrl.info.fDefaultModeSpeed;
        }

        // Critical is still a percentage at this point; it is combined with the weapon's value and
        // divided by 100 after the clothing step.
        float fCritical;
        /* 무기 */
        {
            playerctrl.weapon = AppData.GetItemData(nWeapon);
            // This requires child objects named "Hand" and "Weapon" under this transform.
            GameObject point = transform.Find("Hand").Find("Weapon").gameObject;
            fCritical = (float)playerctrl.info.fCritical;
            if (playerctrl.weapon != null) {
                GameObject weapon = ItemStates.Instance.GetWeaponFromDictionary(playerctrl.weapon.strName);
                point.GetComponent<SpriteRenderer>().sprite = weapon.GetComponent<SpriteRenderer>().sprite;

                SkillCtrl ctrl = weapon.GetComponent<BasicAttackFromWeapon>().GetBasicAttackSkill();
                if (ctrl != null) {
                    baseAttack = ctrl;
                    baseAttack.strUsed = weapon.GetComponent<BasicAttackFromWeapon>().strUsing;
                }

                fCritical = (float)playerctrl.info.fCritical + (float)playerctrl.weapon.fCritical;
            } else {
                GameObject weapon = ItemStates.Instance.GetWeaponFromDictionary("basicWeapon");
                point.GetComponent<SpriteRenderer>().sprite = weapon.GetComponent<SpriteRenderer>().sprite;
            }
        } // 무기

        /* 의상 */
        {
            ItemData item = AppData.GetItemData(nCloth);
            // Clothing adds to max HP, and current HP is then reset to the new maximum.
            float fMaxHP = (float)playerctrl.info.fMaxHP;
            if (item != null) {
                fMaxHP = (float)playerctrl.info.fMaxHP + (float)item.fMaxHP;
            }
            playerctrl.info.fMaxHP = playerctrl.info.fHP = fMaxHP;
            // Converts the percentage to a fraction, so a base of 5 plus a weapon value of 10
            // gives 0.15.
            playerctrl.info.fCritical = fCritical / 100;
        }

        playerctrl.bUseSkill = false;
        body = GetComponent<Rigidbody2D>();
        // There are six slots, in the same order as strSkill1 to strSkill6.
        Type[] types = {null, null, null, null, null, null};
        if (!strSkill1.Equals(string.Empty)) {
            types[0] = Type.GetType(strSkill1 + "Ctrl");
        }
        if (!strSkill2.Equals(string.Empty)) {
            types[1] = Type.GetType(strSkill2 + "Ctrl");
        }
        if (!strSkill3.Equals(string.Empty)) {
            types[2] = Type.GetType(strSkill3 + "Ctrl");
        }
        if (!strSkill4.Equals(string.Empty)) {
            types[3] = Type.GetType(strSkill4 + "Ctrl");
        }
        if (!strSkill5.Equals(string.Empty)) {
            types[4] = Type.GetType(strSkill5 + "Ctrl");
        }
        if (!strSkill6.Equals(string.Empty)) {
            types[5] = Type.GetType(strSkill6 + "Ctrl");
        }

        playerctrl.info.bMove = false;
        // Slot i fills Skills[i] and slot i+3 fills Skills_slot2[i], so only the first three
        // entries of each array are created here.
        for (int i = 0; i < 3; i++) {
            if (types[i] != null) {
                playerctrl.Skills[i] = (SkillCtrl)System.Activator.CreateInstance(types[i]);
            }
            if (types[i + 3] != null) {
                playerctrl.Skills_slot2[i] = (SkillCtrl)System.Activator.CreateInstance(types[i + 3]);
            }
        }

        // Each created skill gets this GameObject as its owner before its own Init runs.
        for (int i = 0; i < playerctrl.Skills.Length; i++) {
            if (playerctrl.Skills[i] != null) {
                playerctrl.Skills[i].Player = this.gameObject;
                playerctrl.Skills[i].Init();
            }
        }
        for (int i = 0; i < playerctrl.Skills_slot2.Length; i++) {
            if (playerctrl.Skills_slot2[i] != null) {
                playerctrl.Skills_slot2[i].Player = this.gameObject;
                playerctrl.Skills_slot2[i].Init();
            }
        }

        baseAttack.Player = gameObject;
        baseAttack.Init();
        playerctrl.MakeMagicCircles();

        // Enables the camera collider that CheckAIState tests with OverlapPoint when it acquires a
        // target.
        Camera.main.GetComponent<BoxCollider2D>().enabled = true;

        StartCoroutine(CheckAIState());
        StartCoroutine(MPCharge());
        StartCoroutine(CheckAIMachine());
    }

    /// <summary>
    /// This loop runs every frame to aim at the target or wander, turn the sprite, dodge the
    /// target's skills and handle death.
    /// </summary>
    private IEnumerator CheckAIState()
    {
        while (true) {

            if (Target) {
                Vector2 dir = (Target.transform.position - transform.position).normalized;
                // The aim at the target gets a random angle offset that shrinks as nStrategicStep
                // rises. At step 5 the ratio is 0.5, so the offset is (5 to 15) × 0.5 = 2.5 to 7.5
                // degrees; at step 10 it is 0, so the bot aims straight at the target.
                float fValueRatio = (float)nStrategicStep / 10;
                float rnd = UnityEngine.Random.Range(1.5f + (7.0f * fValueRatio), 15.0f) * (1.0f - fValueRatio);
                // Half of the time the offset is mirrored, and that branch also waits 0.5 s before
                // the new heading is applied.
                if (UnityEngine.Random.value > 0.5f) {
                    rnd = -rnd;

                    yield return new WaitForSeconds(0.5f);
                }
                playerctrl.info.vDir = Quaternion.Euler(0, 0, rnd) * dir;
                playerctrl.info.vMoveDir = playerctrl.info.vDir;
            } else if (Target == null) {
                Vector2 pos = transform.position;
                if (Camera.main.GetComponent<BoxCollider2D>().OverlapPoint(pos)) {
                    GameObject p = GameObject.FindGameObjectWithTag("Player");
                    Target = p;
                }
                else {
                    // Outside the camera's view, the bot wanders for one second when no move is
                    // running.
                    if (procCurrPattern == null) {
                        procCurrPattern = StartCoroutine(WariGari(1f));
                    }
                }
            }

            // Vector2.Angle is unsigned (0–180), so a negative y is mirrored into 180–360; for
            // example, a direction of (0,-1) gives 360 - 90 = 270 degrees.
            float deg = (playerctrl.info.vDir.y < 0) ? 360 - Vector2.Angle(Vector2.right, playerctrl.info.vDir) : Vector2.Angle(Vector2.right, playerctrl.info.vDir);
            transform.rotation = Quaternion.Euler(0, 0, deg);

            // Skill slot 3 acts as the dodge. When it is idle and the target has any active skill
            // or has bUseSkill set, the bot may sidestep and fire it.
            if (!playerctrl.Skills[3].IsUsing() && Target != null && Target.GetComponent<PlayerCtrl>()) {
                SkillCtrl skill = Target.GetComponent<PlayerCtrl>().Skills.ToList().Find(s =>
                {
                    return s != null && s.IsUsing();
                });
                bool usingSkill = Target.GetComponent<PlayerCtrl>().bUseSkill; /* 궁극기 검사 */
                if (skill != null || usingSkill) {
                    /* 전술형 영향을 받음 */
                    float fValueRatio = (float)nStrategicStep / 10;
                    float rnd = UnityEngine.Random.value;
                    // The dodge succeeds when rnd ≥ 0.05 + 0.5 × (1 - ratio): at step 10 the
                    // threshold is 0.05, so about 95% of attempts dodge, and at step 1 it is 0.5,
                    // so about 50% do.
                    bool able = (0.05f + (0.50f * (1.0f - fValueRatio)) <= rnd && rnd <= 1.0f);

                    // When only bUseSkill triggered the dodge, the level is 0, which counts as
                    // weak. Levels below 5 get a 30° sidestep and stronger ones get 110°, to a
                    // random side.
                    int level = (skill != null) ? skill.level : 0;
                    if (able) {
                        int i = UnityEngine.Random.Range(0, 2);

                        /* 약(0~4) / 강(5~) */
                        if (0 <= level && level < 5) {
                            /* 30도 이내로 회피 */
                            Vector2 nDir = Quaternion.Euler(0, 0, (i == 0) ? 30 : -30) * playerctrl.info.vMoveDir.normalized;
                            playerctrl.info.vMoveDir = nDir;
                        }
                        else {
                            Vector2 nDir = Quaternion.Euler(0, 0, (i == 0) ? 110 : -110) * playerctrl.info.vMoveDir.normalized;
                            playerctrl.info.vMoveDir = nDir;
                        }

                        SkillFire(3);
                    }
                }
            }

            // Deactivating the GameObject also stops every coroutine on this component.
            if ((float)playerctrl.info.fHP <= 0f) {
                /* 사망 UI 의 경우에는 AIState 에서 확인하므로 비활성화만 한다. */
                playerctrl.info.nState = (ObscuredInt)3;
                gameObject.SetActive(false);
            }
			
            yield return null;
        }
    }

    /// <summary>
    /// The first strategic check runs immediately, and later checks follow every fAICheckRatio
    /// seconds.
    /// </summary>
    private IEnumerator CheckAIMachine()
    {
        while (true) {
            CheckStrategic();
            yield return new WaitForSeconds(fAICheckRatio);
        }
    }

    /// <summary>
    /// Runs the bot in a random straight line for _during seconds, or less if a Wall or Stone is in
    /// the way.
    /// </summary>
    private IEnumerator WariGari(float _during)
    {
        float timer = 0f;
        float mtimer = _during;
        float dist = (float)playerctrl.info.fRunSpeed * _during;
        Vector3 start = transform.position;

        playerctrl.info.vDir = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f)) * Vector2.right;
        playerctrl.info.vMoveDir = playerctrl.info.vDir;

        float deg = (playerctrl.info.vDir.y < 0) ? 360 - Vector2.Angle(Vector2.right, playerctrl.info.vDir) : Vector2.Angle(Vector2.right, playerctrl.info.vDir);
        List<RaycastHit2D> hits = GetHits(playerctrl.info.vDir.normalized, dist, new List<string>() { "Wall", "Stone" });
        if (hits != null && hits.Count > 0) {
            // Movement stops at 60% of the distance to the nearest wall. For example, a wall 5
            // units away gives dist 3, and at run speed 2 that gives mtimer 1.5 s.
            dist = hits[0].distance * .6f;
            mtimer = dist / (float)playerctrl.info.fRunSpeed;
        }

        while (timer < mtimer) {
            transform.position += (Vector3)(playerctrl.info.vDir.normalized * (float)playerctrl.info.fRunSpeed * Time.deltaTime);
            transform.rotation = Quaternion.Euler(0, 0, deg);
            yield return null;
            timer += Time.deltaTime;

            // Once a target appears, the wander ends and a strategic check runs at once instead of
            // waiting for the next CheckAIMachine tick.
            if (Target != null) {
                CheckStrategic();
                break;
            }
        }

        procCurrPattern = null;
    }

    /* 일반공격 */
    private IEnumerator NormalAttack(float _during)
    {
        // Time advances in steps of fAttRatio, so a duration of 2 with fAttRatio 0.5 gives four
        // attack attempts.
        float timer = 0f;
        while (timer < _during) {
            if (bNormalAttack) {
                baseAttack.Fire();
            }
            yield return new WaitForSeconds((float)playerctrl.info.fAttRatio);
            timer += (float)playerctrl.info.fAttRatio;
        }

        procCurrAttack = null;
    }

    /* 스킬공격 */
    private IEnumerator SkillUsing(float _during)
    {
        // Each pass may chain up to nTakeSkillCount skills, waiting the whole _during between
        // them, so a chain lasts nTakeSkillCount × _during before the fAttRatio wait.
        float timer = 0f;
        while (timer < _during) {
            if (bSkillUsing) {
                float rnd = UnityEngine.Random.value;
                float slice = _during;

                /* 작은 수의 스킬부터 쓰기 */
                if (0.0f <= rnd && rnd <= fLowLevelSkillUsingRatio) {
                    // With probability fLowLevelSkillUsingRatio, the bot picks the lowest-level
                    // non-null skills, excluding BlinkCtrl, and fires the first nTakeSkillCount of
                    // them.
                    List<SkillCtrl> liSkill = playerctrl.Skills.ToList();
                    List<SkillCtrl> ret = liSkill.Where(skill =>
                    {
                        return (skill != null && !skill.GetType().Equals(Type.GetType("BlinkCtrl")));
                    }).OrderBy(skill => skill.level).ToList();

                    for (int i = 0; i < nTakeSkillCount && i < ret.Count; ++i) {
                        SkillCtrl skill = ret[i];
                        if (skill != null) {
                            if (bSkillUsing) {
                                // MP is pushed into info before Fire and read back after it, so
                                // whatever the skill spends is reflected in nMP.
                                playerctrl.info.nMP = (ObscuredInt)nMP;
                                skill.Fire();
                                nMP = (int)playerctrl.info.nMP;
                            }
                        }
                        yield return new WaitForSeconds(slice);
                    }
                }


                else if (fLowLevelSkillUsingRatio < rnd && rnd <= 1.0f) {
                    /* 큰 수의 스킬부터 쓰기 */
                    List<SkillCtrl> liSkill = playerctrl.Skills.ToList();
                    // Otherwise, the same filter is applied with the highest-level skills first.
                    List<SkillCtrl> ret = liSkill.Where(skill =>
                    {
                        return (skill != null && !skill.GetType().Equals(Type.GetType("BlinkCtrl")));
                    }).OrderByDescending(skill => skill.level).ToList();

                    for (int i = 0; i < nTakeSkillCount && i < ret.Count; ++i) {
                        SkillCtrl skill = ret[i];
                        if (skill != null) {
							if (bSkillUsing) {
                                playerctrl.info.nMP = (ObscuredInt)nMP;
                                skill.Fire();
                                nMP = (int)playerctrl.info.nMP;
                            }
                        }
                        yield return new WaitForSeconds(slice);
                    }
                }
            }

            yield return new WaitForSeconds((float)playerctrl.info.fAttRatio);
            timer += (float)playerctrl.info.fAttRatio;
        }

        procCurrAttack = null;
    }

    /* MP 1 회복 */
    private IEnumerator MPCharge()
    {
        // With nMPRetetionStep 2, fMPRatio is 3 - 0.9 = 2.1, so the bot gains 1 MP every 2.1 s up
        // to nMaxMP.
        while (true) {
            yield return new WaitForSeconds(fMPRatio);       
            nMP = Mathf.Min(nMaxMP, nMP + 1);
            playerctrl.info.nMP = (ObscuredInt)nMP;
        }
    }


    /* 숙고형(0.1 ~ 1.0) */
    /* 값이 1.0에 가까울수록 공격 딜레이 범위가 길어지고,
     * 가까운 적에게서 도주하는 거리가 늘어난다. */
    private void CheckDeliberate()
    {
        // Higher steps mean longer attack delays, a wider flee radius and a higher MP hurdle. At
        // step 4 (ratio 0.4) the delay falls in [2, 4), the tracking distance is 3 + 3 = 6 and the
        // hurdle is 6.8, so skills need at least 7 MP.
        float fValueRatio = (float)nDeliberationStep / 10;

        fAttackRatio = UnityEngine.Random.Range(fMinAttackRatio, (fMinAttackRatio + (5.0f * fValueRatio)));
        AttackWait = new WaitForSeconds(fAttackRatio);
        fMaxTrackingDistance = fMinTrackingDistance + (7.5f * fValueRatio);
        fMaxMPCharge = fMinMPCharge + (2 * fValueRatio);
        bSkillUsing = (nMP > fMaxMPCharge);
        if (Target) {
            // The bot flees along a curve only when it is standing and the target is within the
            // tracking distance. If bMove is already true, the else branch clears it and switches
            // back to normal attacks.
            if (playerctrl.info.bMove == false && Vector2.Distance(Target.transform.position, transform.position) <= fMaxTrackingDistance) {
                /* 타겟을 인식했을때 타겟이 추격 최대 거리보다 가까울 경우 도주 */
                playerctrl.info.bMove = true;
                bNormalAttack = false;
                if (procCurrPattern != null) {
                    StopCoroutine(procCurrPattern);
                }
                procCurrPattern = StartCoroutine(RndSpiralRunAway(UnityEngine.Random.Range(3f, 7f)));
            }
            else {
                playerctrl.info.bMove = false;
                bNormalAttack = true;
            }

            // NormalAttack is chosen with probability 0.1 + step/10, so at step 10 (1.1) the bot
            // always normal-attacks; any running attack coroutine is stopped first, so only one
            // attack coroutine runs at a time.
            float fValue = 0.1f + (float)nStrategicStep / 10;
            float rnd = UnityEngine.Random.value;
            if (procCurrAttack != null) {
                StopCoroutine(procCurrAttack);
            }
            if (0.0f <= rnd && rnd < fValue) {
                procCurrAttack = StartCoroutine(NormalAttack(fAttackRatio));
            }
            else {
                procCurrAttack = StartCoroutine(SkillUsing(fAttackRatio));
            }
        }
    }

    /* 적극형(0.1 ~ 1.0) */
    private void CheckPositiveness()
    {
        // Higher steps shorten the attack delay and the tracking distance. At step 4 the delay
        // falls in [0.6, 2), the tracking distance is 3 - 3 = 0 and the MP hurdle is 6.4.
        float fValueRatio = (float)nPositivenessStep / 10;
        fAttackRatio = UnityEngine.Random.Range(fMinAttackRatio - (3.5f * fValueRatio), fMinAttackRatio);
        AttackWait = new WaitForSeconds(fAttackRatio);
        fMaxTrackingDistance = fMinTrackingDistance - (7.5f * fValueRatio);
        fMaxMPCharge = fMinMPCharge + (1 * fValueRatio);
        bSkillUsing = (nMP > fMaxMPCharge);
        if (Target) {
            // When the bot is standing and the target is farther than the tracking distance, it
            // chases in a straight line.
            if (playerctrl.info.bMove == false && Vector2.Distance(Target.transform.position, transform.position) > fMaxTrackingDistance) {
                /* 타겟을 인식했을때 타겟이 추격 최소 거리보다 멀리 있을 경우 추격 */
                playerctrl.info.bMove = true;
                bNormalAttack = false;
                if (procCurrPattern != null) {
                    StopCoroutine(procCurrPattern);
                }
                procCurrPattern = StartCoroutine(LinerMove(UnityEngine.Random.Range(3f, 7f)));
            }
            else {
                playerctrl.info.bMove = false;
                bNormalAttack = true;
            }

            // This uses the same probability as CheckDeliberate but the choice is reversed: here
            // it selects SkillUsing.
            float fValue = 0.1f + (float)nStrategicStep / 10;
            float rnd = UnityEngine.Random.value;
            if (procCurrAttack != null) {
                StopCoroutine(procCurrAttack);
            }
            if (0.0f <= rnd && rnd < fValue) {
                procCurrAttack = StartCoroutine(SkillUsing(fAttackRatio));
            }
            else {
                procCurrAttack = StartCoroutine(NormalAttack(fAttackRatio));
            }
        }
    }

    /* 전술형(0.1 ~ 1.0) */
    /* 값이 1.0에 가까울수록 스킬을 연계하여 발동한다. */
    private void CheckStrategic()
    {
        // Chained skills come to max(1, floor(ratio × 3)), which gives 1 at step 5, 2 at step 7
        // and 3 at step 10.
        float fValueRatio = (float)nStrategicStep / 10;

        /* DB는 [1][2][3] [4][5][6] 이지만, AI는 [1][2][3]만 */
        if (strSkill1 != string.Empty || strSkill2 != string.Empty || strSkill3 != string.Empty) {
            nTakeSkillCount = Mathf.Max(1, (int)(fValueRatio * 3));
        }
        else {
            nTakeSkillCount = 0;
        }

        // The lowest-level-first chance is max(0.3, ratio × 0.7), which gives 0.3 up to step 4 and
        // 0.7 at step 10.
        fLowLevelSkillUsingRatio = Mathf.Max(0.3f, (fValueRatio * 0.7f));
        fHiwLevelSkillUsingRatio = 1.0f - fLowLevelSkillUsingRatio;

        // Both check methods write the same fields and replace procCurrAttack, so whichever runs
        // second decides the final attack delay, tracking distance, bSkillUsing and attack
        // coroutine. Steps 1–5 run CheckDeliberate last, after a straight move.
        if (1 <= nStrategicStep && nStrategicStep <= 5) {
            if (Target != null) {
                float fPositiveness = Mathf.Max(0.1f, (float)nPositivenessStep / 10);
                if (procCurrPattern == null) {
                    procCurrPattern = StartCoroutine(LinerMove(fAICheckRatio * fPositiveness));
                }
            }
            CheckPositiveness();
            CheckDeliberate();
        }
        else if (6 <= nStrategicStep && nStrategicStep <= 10) {
            if (Target != null) {
                /* 추격 종류 - 숙고형 파라메터값의 딜레이로 원운동 추격 패턴 */
                float fPositiveness = Mathf.Max(0.1f, (float)nDeliberationStep / 10);
                if (procCurrPattern == null) {
                    procCurrPattern = StartCoroutine(RndSpiralMove(fAICheckRatio * fPositiveness));
                }
            }
            CheckDeliberate();
            CheckPositiveness();
        }
    }

    /// <summary>
    /// Moves along the current heading for _during seconds, stopping at 60% of the distance to a
    /// Wall or Stone if one is closer.
    /// </summary>
    private IEnumerator LinerMove(float _during)
    {
        float timer = 0f;
        float mtimer = _during;

        float dist = (float)playerctrl.info.fRunSpeed * _during;
        Vector3 start = transform.position;
        List<RaycastHit2D> hits = GetHits(playerctrl.info.vDir.normalized, dist, new List<string>() { "Wall", "Stone" });
        if (hits != null && hits.Count > 0) {
            dist = hits[0].distance * .6f;
            mtimer = dist / (float)playerctrl.info.fRunSpeed;
        }

        while (timer < mtimer) {
            transform.position += (Vector3)(playerctrl.info.vDir.normalized * (float)playerctrl.info.fRunSpeed * Time.deltaTime);
            yield return null;
            timer += Time.deltaTime;
        }

        procCurrPattern = null;
    }

    /// <summary>
    /// Builds a curve from start through a control point turned up to ±30° off the heading, to an
    /// end at 60% of the target distance or of a closer wall hit found within 1.5× that distance.
    /// </summary>
    private IEnumerator RndSpiralMove(float _during)
    {
        float timer = 0f;
        float dist = Vector2.Distance(transform.position, Target.transform.position);
        Vector3 start = transform.position;
        Vector3 end = transform.position;

        List<RaycastHit2D> hits = GetHits(playerctrl.info.vDir.normalized, dist * 1.5f, new List<string>() { "Wall", "Stone" });

        if (hits != null && hits.Count > 0) {
            end += (Vector3)(playerctrl.info.vDir.normalized * hits[0].distance * .6f);
        }
        else {
            end += (Vector3)(playerctrl.info.vDir.normalized * dist * .6f);
        }

        float rot = UnityEngine.Random.Range(-30f, 30f);
        Vector2 rotdir = Quaternion.Euler(0, 0, rot) * playerctrl.info.vDir.normalized;

        hits = GetHits(rotdir, dist, new List<string>() { "Wall", "Stone" });
        Vector3 mid = transform.position;

        if (hits != null && hits.Count > 0) {
            mid += (Vector3)(rotdir * hits[0].distance * .6f);
        }
        else {
            mid += (Vector3)(rotdir * dist * .6f);
        }

        // The curve's length is estimated with the start→mid→end polyline; for example, legs of 3
        // and 4 at run speed 2 take 3.5 s.
        dist = Vector2.Distance(start, mid) + Vector2.Distance(mid, end);
        float mtimer = dist / (float)playerctrl.info.fRunSpeed;

        while (timer < mtimer) {
            // The position is sampled from AppData.Bazier_3, with t rising from 0 toward 1 as
            // timer/mtimer.
            transform.position = AppData.Bazier_3(timer / mtimer, start, mid, end);
            yield return null;
            timer += Time.deltaTime;
        }

        procCurrPattern = null;
    }

    /* 회피 */
    private IEnumerator RndSpiralRunAway(float _during)
    {
        // This mirrors RndSpiralMove, but it works on the reversed heading, which CheckAIState
        // keeps pointed roughly at the target, so the curve leads away from it.
        float timer = 0f;
        float dist = Vector2.Distance(transform.position, Target.transform.position);
        Vector3 start = transform.position;
        Vector3 end = transform.position;

        List<RaycastHit2D> hits = GetHits(-playerctrl.info.vDir.normalized, dist * 1.5f, new List<string>() { "Wall", "Stone" });

        if (hits != null && hits.Count > 0) {
            end += (Vector3)(-playerctrl.info.vDir.normalized * hits[0].distance * .6f);
        }
        else {
            end += (Vector3)(-playerctrl.info.vDir.normalized * dist * .6f);
        }

        float rot = UnityEngine.Random.Range(-30f, 30f);
        Vector2 rotdir = Quaternion.Euler(0, 0, rot) * (-playerctrl.info.vDir.normalized);

        hits = GetHits(rotdir, dist, new List<string>() { "Wall", "Stone" });
        Vector3 mid = transform.position;

        if (hits != null && hits.Count > 0) {
            mid += (Vector3)(rotdir * hits[0].distance * .6f);
        }
        else {
            mid += (Vector3)(rotdir * dist * .6f);
        }

        dist = Vector2.Distance(start, mid) + Vector2.Distance(mid, end);
        float mtimer = dist / (float)playerctrl.info.fRunSpeed;

        while (timer < mtimer) {
            transform.position = AppData.Bazier_3(timer / mtimer, start, mid, end);
            yield return null;
            timer += Time.deltaTime;
        }

        procCurrPattern = null;
    }

    /* 스킬 발동 */
    public void SkillFire(int _idx)
    {
        // Fires the skill only when its slot is filled and the MP hurdle was passed at the last
        // check.
        if (playerctrl.Skills[_idx] != null && bSkillUsing) {
            playerctrl.Skills[_idx].Fire();
        }
    }

    public void ApplyUpgradeContent()
    {
        float m = 3f;
        float n = 2f;
        float b = 0.2f;
        float v = 3f;
        float e = (float)playerctrl.info.fDetectRange;
        float r = 3f;

        // The bot gains 15% faster MP regeneration per step, with a floor of 0.1 s: step 2 gives 3
        // - 0.9 = 2.1, and from step 7 on the result is clamped to 0.1.
        fMPRatio = Mathf.Max((m - (nMPRetetionStep * 0.15f * m)), .1f);
        playerctrl.info.fDefaultModeSpeed = (n + (nRunSpeedStep * 0.05f * n));
        fBlinkCoolTime = Mathf.Max((v - (nBlinkCoolStep * 0.04f * v)), .1f);
        // Detect range adds 0.1 per step on top of its current value, so each call adds again.
        playerctrl.info.fDetectRange = (e + (nRangeStep * 0.1f));
    }

    /// <summary>
    /// Each step adds onto the current values, so repeated calls accumulate; critical is still a
    /// percentage at this point.
    /// </summary>
    public void ApplyStatus()
    {
        float p = (float)playerctrl.info.fAtt;
        float k = (float)playerctrl.info.fCritical;
        float i = (float)playerctrl.info.fMaxHP;

        playerctrl.info.fAtt = p + (nAttackPointStep * 0.1f);
        playerctrl.info.fCritical = k + (nCriticalStep * 0.5f);
        playerctrl.info.fMaxHP = i + (nHPStep * 1);
    }

    private List<RaycastHit2D> GetHits(Vector2 _dir, float _dist, List<string> _tags)
    {
        // Physics2D.RaycastAll orders hits by distance and FindAll keeps that order, so hits[0] in
        // the callers is the nearest collider whose tag is in _tags.
        RaycastHit2D[] tmp = Physics2D.RaycastAll(transform.position, _dir, _dist);
        return (new List<RaycastHit2D>(tmp)).FindAll(c => {
            return _tags.FindAll(s => {
                return s.Equals(c.collider.transform.tag);
            }).Count > 0;
        });
    }
}
