/*
 * Handles what a water bomb child touches. A HitPoint takes 1.5 times AppData.GetPlayerDm, which
 * is not the skill damage and gets no critical check, with ActionBeforeDispose as the callback,
 * followed by status ailments. Walls dispose it. Stones dispose it only when CheckBulletDispose
 * returns true, and each stone still gets CheckStateAndAction.
 */
using UnityEngine;

public class WaterBoomChild : SkillChildBase
{
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerDm(Ctrl.Player) * 1.5f;
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl scp = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (scp.CheckBulletDispose())
            {
                ActionBeforeDispose();
            }
            scp.CheckStateAndAction();
        }
    }
}
