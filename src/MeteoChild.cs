/*
 * Handles a meteor's collisions. HitPoints take skill damage and ailments, walls end the meteor,
 * and stones end it only when CheckBulletDispose says so.
 */
using System;
using UnityEngine;

public class MeteoChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float damage = AppData.GetPlayerSkillDm(base.Ctrl.Player, this.Skill);
            bool critical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, base.Ctrl.Player);
            if (critical)
            {
                damage *= 1.5f;
            }
            // ActionBeforeDispose is handed to ProcessHit as a callback rather than called here.
            collision.GetComponent<HitPoint>().ProcessHit(base.Ctrl.Player, damage, new Action(this.ActionBeforeDispose), critical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(base.Ctrl.Player, this.Skill.eStatusAilmentsType, this.Skill.nStep);
            return;
        }
        if (collision.CompareTag("Wall"))
        {
            this.ActionBeforeDispose();
            return;
        }
        if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (stone.CheckBulletDispose())
            {
                this.ActionBeforeDispose();
            }
            // This runs for every stone contact, whether or not the meteor was disposed above.
            stone.CheckStateAndAction();
        }
    }
}
