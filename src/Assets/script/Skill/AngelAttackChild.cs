/*
 * Handles hits for one AngelAttack projectile. A HitPoint takes the skill damage, raised on a
 * critical, and receives ActionBeforeDispose as its callback. Wall and RobyStone end the
 * projectile outright. A Stone ends it only when CheckBulletDispose allows, but always gets its
 * own state update.
 */
using UnityEngine;

public class AngelAttackChild : SkillChildBase
{

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);

            //일정확률로 정주가가 추가됨
            bool bIscri = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            if (bIscri)
            {
                // A critical deals 1.5 times the damage, so 40 becomes 60.
                dm *= 1.5f;
            }

            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose, bIscri);
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("RobyStone"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stone_scr = collision.gameObject.GetComponent<StoneBaseCtrl>();

            if (stone_scr.CheckBulletDispose())
            {
                ActionBeforeDispose();
            }

            stone_scr.CheckStateAndAction();
        }
    }
}
