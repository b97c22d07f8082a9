/*
 * Resolves a projectile's trigger contacts. Enemy hit points take the owning skill's damage,
 * raised 1.5x on a critical (40 becomes 60), plus the skill's status ailment, with
 * ActionBeforeDispose passed as the hit callback. A wall ends the projectile at once. A stone ends
 * it only when CheckBulletDispose agrees, though the stone runs CheckStateAndAction every time.
 */
using UnityEngine;

public class BlizardChild : SkillChildBase
{   
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float    dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool     cri = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            if(cri)
            {
                dm *= 1.5F;
            }
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose, cri);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
        else if(collision.CompareTag("Stone"))
        {
            StoneBaseCtrl ctrl = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if ( ctrl.CheckBulletDispose())
            {
                ActionBeforeDispose();
            }
            ctrl.CheckStateAndAction();
        }
    }
}
