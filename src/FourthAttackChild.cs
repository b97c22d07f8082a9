/*
 * Handles what one pellet of the four-shot skill does on contact: hit points take skill damage and
 * get ActionBeforeDispose as their callback, walls and RobyStone objects end the pellet at once,
 * and stones first decide whether it ends.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FourthAttackChild : SkillChildBase
{
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, this.Skill);

            bool cri = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            // A critical hit multiplies the damage by 1.5, so 40 becomes 60.
            if (cri)
                dm *= 1.5f;

            // 자신을 변수로 갖고 있음.
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose, cri);
        }
        else if (collision.CompareTag("Wall"))
        {
            // 파괴처리
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("RobyStone"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            // CheckStateAndAction runs on every stone contact, whether or not the pellet was
            // ended.
            StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();

            // 싱글에서만 적용됨.
            if (stone.CheckBulletDispose()) // 파괴
                ActionBeforeDispose();
            // 충돌 이벤트취함.
            stone.CheckStateAndAction();
        }
    }
}
