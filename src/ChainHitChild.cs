/*
 * Deals chain-lightning damage when the Hit end of a link touches a HitPoint. The damage ratio,
 * status ailment and target count come from the ChainLighting component on this object's
 * grandparent.
 */
using UnityEngine;

public class ChainHitChild : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            GameObject skillObject = base.transform.parent.parent.gameObject;
            SkillCtrl ctrl = skillObject.GetComponent<ChainLighting>().Ctrl;
            float ratio = 1f;
            float damage = AppData.GetPlayerDm(ctrl.Player);
            damage *= skillObject.GetComponent<ChainLighting>().fDamageRatio;
            bool critical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, ctrl.Player);
            // This reads the skill's overall nCurrentCount, so every link scales by the same
            // value: 2 gives 0.6, 3 gives 0.5, and any other count keeps 1. Example: base 100 with
            // fDamageRatio 1 and count 2 gives 60, and a critical raises it to 90.
            switch (skillObject.GetComponent<ChainLighting>().nCurrentCount)
            {
                case 1:
                    ratio = 1f;
                    break;
                case 2:
                    ratio = 0.6f;
                    break;
                case 3:
                    ratio = 0.5f;
                    break;
            }
            damage *= ratio;
            if (critical)
            {
                damage *= 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(ctrl.Player, damage, null, critical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(ctrl.Player, skillObject.GetComponent<ChainLighting>().eStatusAilmentsType, skillObject.GetComponent<ChainLighting>().nStep);
        }
    }
}
