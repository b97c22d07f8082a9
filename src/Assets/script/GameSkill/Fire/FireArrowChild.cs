/*
 * Handles a hit by one spread arrow. Damage comes from the parent player and skill and is raised
 * by half on a critical, with ActionBeforeDispose as the hit callback and status ailments applied.
 * Walls dispose the arrow. Stones dispose it only when CheckBulletDispose agrees, and
 * CheckStateAndAction runs either way.
 */
using UnityEngine;

public class FireArrowChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool IsCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            if (IsCritical)
                dm *= 1.5f;
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose, IsCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            var stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (stone.CheckBulletDispose())
            {
                ActionBeforeDispose();
            }
            stone.CheckStateAndAction();
        }
    }
}
