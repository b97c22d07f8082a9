/*
 * Fires one projectile from just in front of the player at 16 times the skill direction. When
 * there is no direction, Fire clears bUseSkill and disposes at once. Otherwise CheckDisposePoint
 * ends the shot after it travels the player's maximum attack distance. OnTriggerEnter2D ends it on
 * HitPoint, RobyStone, Wall, or a Stone that allows it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasicAttack : SkillBaseCtrl
{
    Vector2 vStart;

    public override void Fire()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();

        vSkillFireDir = pc.info.vMoveDir;
        vSkillFireDir = pc.GetSkillDir_2(vSkillFireDir);

        if (vSkillFireDir == Vector2.zero)
        {
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }
        pc.info.vDir = vSkillFireDir;
        pc.CalcRotationFromVector(pc.info.vDir);
        // The shot starts 0.01 units ahead along the direction, and travel is measured from this
        // point.
        vStart = Player.transform.position + (Vector3)(vSkillFireDir.normalized*0.01f);

        transform.position = vStart;
        transform.rotation = GetSkillRotation();
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 16.0f;

        PlayerCtrl.PlayerInfo info_temp = Player.GetComponent<PlayerCtrl>().info;
        info_temp.nMP -= nCost;//MP 줄임

        StartCoroutine(CheckDisposePoint());
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {

            float dm = AppData.GetPlayerSkillDm(Player, this);
            
            //일정확률로 정주가가 추가됨
            bool bIscri = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            if(bIscri)
            {
                dm *= 1.5f;
            }

            // The teardown is handed to ProcessHit as a callback instead of running here.
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm,
                delegate()
                {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                }, bIscri);

        }
        else if (collision.CompareTag("RobyStone"))
        {
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
        }
        else if (collision.CompareTag("Wall"))
        {
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            // bUseSkill is cleared on any stone, but the projectile is disposed only when
            // CheckBulletDispose returns true.
            StoneBaseCtrl stone_scr = collision.gameObject.GetComponent<StoneBaseCtrl>();

            if(stone_scr.CheckBulletDispose())
            {
                SkillDispose();
            }

            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            stone_scr.CheckStateAndAction();
        }
            
    }
    public override IEnumerator CheckDisposePoint()
    {
        // Computed once at launch. A range of 6 ends the shot once it is 6 units from vStart.
        float rng = Player.GetComponent<PlayerCtrl>().GetMaxAttackDistance(vSkillFireDir);
        while (true)
        {
            if (Vector2.Distance(vStart, transform.position) >= rng)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
 
                SkillDispose();
                break;
            }

            // A range of 0.5 or less ends the shot on its first check, almost before it moves.
            if (rng <= 0.5f)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;

                SkillDispose();
                break;
            }

            yield return null;
        }
    }
}
