/*
 * Runs a pet that circles the player, aims at the nearest monster, shoots pooled bullets at it and
 * now and then heals the player. Init starts three loops that share fields: CheckState sets
 * Target, vDir and the pet's position each frame, Fire reads Target and vDir to shoot, and
 * ReduceFire restores HP and plays the circle effect. Rotation flips bRotation, which decides
 * whether the orbit angle moves.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

public class FairyLv1PetCtrl : PetBase
{
    public GameObject HealCircle;

    public override void Init()
    {
        strNextPet = "FairyLv2Pet";
        LoadInfoFromDB();
        Player = AppData.FindPlayer();

        // Bullets is set up before Fire starts, since every shot is taken from it.
        Bullets.Init(10, oriBullet);
        HealCircle.SetActive(false);
        // CheckState must start before Fire: StartCoroutine runs a coroutine up to its first yield
        // at once, so Target and vDir already hold values when Fire first checks them.
        StartCoroutine(CheckState());
        StartCoroutine(ReduceFire());
        StartCoroutine(Fire());
    }

    public override IEnumerator Rotation()
    {
        while (true)
        {
            // Five seconds of orbiting, then five seconds holding still, repeated; CheckState
            // reads bRotation to know which phase it is in.
            bRotation = true;
            yield return new WaitForSeconds(5);
            bRotation = false;
            yield return new WaitForSeconds(5);
        }
    }

    public override IEnumerator CheckState()
    {
        float wRot = 0.0f;

        StartCoroutine(Rotation());
        while (true)
        {
            if (Player == null)
            {
                Player = AppData.FindPlayer();
            }

            Target = FindMonster_ByDistance();

            if (Target)
            {
                vDir = (Target.transform.position - transform.position).normalized;
            }
            else
            {
                vDir = Player.GetComponent<PlayerCtrl>().info.vDir;
            }

            // Vector2.Angle is unsigned (0 to 180), so headings with y <= 0 are mirrored into
            // 180..360; e.g. vDir (0,-1) gives 360 - 90 = 270, and (1,0) gives 360, which equals
            // 0.
            float deg = 0f;
            if (vDir.y > 0)
            {
                deg = Vector2.Angle(Vector2.right, vDir);
            }
            else
            {
                deg = 360 - Vector2.Angle(Vector2.right, vDir);
            }

            transform.rotation = Quaternion.Euler(0, 0, deg);
            // The orbit radius is 1 unit at angle wRot; at 90 degrees per second, one 5 s rotating
            // phase turns the pet 450 degrees, a turn and a quarter.
            transform.position = Player.transform.position + Quaternion.Euler(0, 0, wRot) * Vector2.right * 1f;
            HealCircle.transform.position = Player.transform.position;

            yield return null;

            if (bRotation)
            {
                wRot += 90.0f * Time.deltaTime;
            }
        }
    }

    private IEnumerator ReduceFire()
    {
        WaitForSeconds wait = new WaitForSeconds(AppData.GetPetSkillCooltime(strName, true));

        while (true)
        {
            yield return wait;

            if ((int)AppData.eMainMode >= 0)
            {
                if (Player.GetComponent<PlayerCtrl>().info.fHP < Player.GetComponent<PlayerCtrl>().info.fMaxHP)
                {
                    Speak(LocalizedDiscription.GetDiscript(strSkill[Random.Range(0, strSkill.Length)]));
                    SoundManager.Instance.Play("sfx_pet_fairy_heal_01");

                    ObscuredFloat fNowHP = Player.GetComponent<PlayerCtrl>().info.fHP;
                    // The heal is max HP times the skill ratio, cut to a whole number, and the sum
                    // is capped at max HP; e.g. max 1000, ratio 0.05, HP 980 gives 50 and a result
                    // of 1000, not 1030.
                    ObscuredInt fPetHP = (int)((float)Player.GetComponent<PlayerCtrl>().info.fMaxHP * AppData.GetPetSkillRatio(strName));
                    Player.GetComponent<PlayerCtrl>().info.fHP = Mathf.Min(Player.GetComponent<PlayerCtrl>().info.fMaxHP, fNowHP + fPetHP);

                    StartCoroutine(Circle());
                }
            }
        }
    }

    private IEnumerator Circle()
    {
        SpriteRenderer circle = HealCircle.transform.Find("spr").gameObject.GetComponent<SpriteRenderer>();
        SpriteRenderer glow = HealCircle.transform.Find("glow").gameObject.GetComponent<SpriteRenderer>();

        float timer = 0.0f;
        float mtimer = 0.25f;
        Color start = new Color(1, 1, 1, 0f);
        Color end = new Color(1, 1, 1, 1f);
        HealCircle.SetActive(true);
        circle.color = start;
        glow.color = start;

        while (timer < mtimer)
        {
            circle.color = Color.Lerp(start, end, (timer / mtimer));
            glow.color = Color.Lerp(start, end, (timer / mtimer));
            yield return null;

            timer += Time.deltaTime;
        }

        HealCircle.SetActive(false);
    }

    private IEnumerator Fire()
    {
        // The interval is read once when Fire starts; e.g. an add ratio of 0.5 gives a shot every
        // 2 s.
        WaitForSeconds wait = new WaitForSeconds(2.5f - AppData.GetPetAddNormalAttackRatio(strName));

        while (true)
        {
            if (Target && AppData.eMainMode != AppData.MAIN_MODE.Main_Tutorial)
            {
                GameObject go = Bullets.Alloc();

                if (go)
                {
                    SoundManager.Instance.Play("sfx_pet_basic_attack_01");

                    go.GetComponent<PetBulletCtrl>().Player = Player;
                    go.GetComponent<PetBulletCtrl>().owner = Bullets;
                    go.transform.position = transform.position;
                    go.transform.rotation = transform.rotation;
                    go.GetComponent<PetBulletCtrl>().fRatio = AppData.GetPetInfo(strName).fNormalRatio;
                    go.GetComponent<PetBulletCtrl>().fAddRatio = AppData.GetPetAddAttackRatio(strName);
                    go.GetComponent<LinearMovable>().velocity = vDir * 20.0f;
                }
            }
            yield return wait;
        }
    }
}
