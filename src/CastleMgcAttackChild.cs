/*
 * Handles each Castle projectile's trigger contacts. A HitPoint takes player skill damage,
 * multiplied by 1.5 on a critical (100 becomes 150), and gets ActionBeforeDispose as its callback.
 * A Wall ends the projectile. A Stone ends it only when CheckBulletDispose agrees, and the stone's
 * CheckStateAndAction runs either way.
 */
using UnityEngine;

public class CastleMgcAttackChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool bCrit = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            if (bCrit) dm *= 1.5f;
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose, bCrit);
        }

        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }

        else if (collision.CompareTag("Stone"))
        {
            var ss = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (ss.CheckBulletDispose())
            {
                ActionBeforeDispose();
            }
            ss.CheckStateAndAction();
        }
    }
}
