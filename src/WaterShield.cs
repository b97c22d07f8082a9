/*
 * A shield that sits on the player and soaks up monster bullets. Fire places it, resets its sprite
 * and color, sets fHP to half the player's fMaxHP, and starts a timer of fDamageRatio seconds that
 * ends in dispose. Update keeps it on the player and turned to the player's facing. Each
 * EnemyBullet that has an owner is disposed and takes the owner's fAtt off fHP. At zero or below,
 * BreakAnim flashes the break sprite and disposes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaterShield : SkillBaseCtrl
{
    public Sprite[] sprState;
    public float fHP;
    public override void Fire()
    {
        PlayerCtrl pscp = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = pscp.info.vMoveDir;
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        transform.Find("spr").gameObject.GetComponent<SpriteRenderer>().sprite = sprState[0];
        transform.Find("spr").gameObject.GetComponent<SpriteRenderer>().color = Color.white;
        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        // A player with fMaxHP 200, for example, gets a 100-point shield, which absorbs two
        // bullets from a monster with fAtt 50.
        fHP = Player.GetComponent<PlayerCtrl>().info.fMaxHP * 0.5f;
        SoundManager.Instance.Play("sfx_skill_water_shield_werden_01");
        StartCoroutine(CheckDisposePoint());
    }
    void Update()
    {
        PlayerCtrl pscp = Player.GetComponent<PlayerCtrl>();
        // Reads vDir, the player's facing, rather than the vMoveDir used in Fire, so the shield
        // turns with the player.
        vSkillFireDir = pscp.info.vDir;
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
    }
    IEnumerator BreakAnim()
    {
        float timer = 0;
        float mtimer = 0.1f;
        SpriteRenderer spr = transform.Find("spr").gameObject.GetComponent<SpriteRenderer>();
        Color start = new Color(1, 1, 1, 0);
        Color end = new Color(1, 1, 1, 1);

        spr.sprite = sprState[1];
        // Fades the break sprite in over 0.1 s and out over 0.1 s, then plays the sound and
        // disposes.
        while (timer < mtimer)
        {
            spr.color = Color.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0;
        while (timer < mtimer)
        {
            spr.color = Color.Lerp(end, start, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        spr.color = start;
        SoundManager.Instance.Play("sfx_skill_water_shield_break_01");
        SkillDispose();
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("EnemyBullet"))
        {
            if (collision.gameObject.GetComponent<MonsterBulletBaseCtrl>() != null)
            {
                if (collision.gameObject.GetComponent<MonsterBulletBaseCtrl>().Owner)
                {
                    collision.gameObject.GetComponent<MonsterBulletBaseCtrl>().ActionBeforeDispose();
                }
                if (collision.gameObject.GetComponent<MonsterBulletBaseCtrl>().Owner != null)
                {
                    fHP -= (float)collision.gameObject.GetComponent<MonsterBulletBaseCtrl>().Owner.GetComponent<MonsterBase>().info.fAtt;
                }
                // A bullet without an owner is not disposed and costs no HP, but this check still
                // runs.
                if (fHP <= 0)
                {
                    StartCoroutine(BreakAnim());
                }
            }
        }
        else if (gameObject.CompareTag("Enemy") && collision.CompareTag("Skill"))
        {
            SoundManager.Instance.Play("sfx_skill_water_shield_break_01");
            SkillDispose();
        }
    }
    public override IEnumerator CheckDisposePoint()
    {
        // Here fDamageRatio serves as the shield's lifetime in seconds.
        yield return new WaitForSeconds(fDamageRatio);
        SkillDispose();
    }
}
