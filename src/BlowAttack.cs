/*
 * A short gust that stays on the player. Fire aims it from the move direction, clears bAtt, plays
 * its sound and starts CheckDisposePoint. CheckDisposePoint re-aims and re-centers on the player
 * every frame for 0.9 s, then disposes. Any HitPoint it touches in that time takes skill damage
 * and status ailments, and stones get CheckStateAndAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlowAttack : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl pscp = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = pscp.info.vMoveDir;
        vSkillFireDir = pscp.GetSkillDir(vSkillFireDir);
        pscp.info.vDir = vSkillFireDir;
        pscp.CalcRotationFromVector(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        SoundManager.Instance.Play("sfx_skill_wind_blowattack_01");
        StartCoroutine(CheckDisposePoint());
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Player, this);
            bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            // A critical multiplies damage by 1.5, so 40 becomes 60.
            if (bCritical)
            {
                dm *= 1.5f;
            }
            // No dispose callback is passed, so a hit does not end the gust; only the timer in
            // CheckDisposePoint does.
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, null, bCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl scp = collision.gameObject.GetComponent<StoneBaseCtrl>();
            scp.CheckStateAndAction();
        }
    }
    public override IEnumerator CheckDisposePoint()
    {
        float timer = 0;
        float mtimer = 0.9f;

        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();
        // Time is added after the yield, so the last pass can run up to one frame's delta past 0.9
        // s before disposing.
        while(timer < mtimer)
        {
            vSkillFireDir = ctrl.info.vMoveDir;
            vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
            ctrl.info.vDir = vSkillFireDir;
            ctrl.CalcRotationFromVector(vSkillFireDir);
            transform.position = Player.transform.position;
            transform.rotation = GetSkillRotation();
            yield return null;
            timer += Time.deltaTime;
        }
        SkillDispose();
    }
}
