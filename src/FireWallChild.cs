/*
 * Damages targets that touch a fire-wall patch. The first contact deals half damage at once and
 * starts a five-second burn that hits again every half second while the target stays inside the
 * patch. procHit holds the running burn. While it is set, this patch ignores new HitPoint
 * contacts, so each patch burns one target at a time.
 */
using System.Collections;
using UnityEngine;

public class FireWallChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            if (this.procHit == null)
            {
                float damage = AppData.GetPlayerSkillDm(base.Ctrl.Player, this.Skill);
                bool critical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, base.Ctrl.Player);
                if (critical)
                {
                    damage *= 1.5f;
                }
                // The critical bonus is applied before halving, so 100 becomes 150 and then 75.
                collision.GetComponent<HitPoint>().ProcessHit(base.Ctrl.Player, damage * 0.5f, null, critical);
                collision.GetComponent<HitPoint>().ProcessStatusAilments(base.Ctrl.Player, this.Skill.eStatusAilmentsType, this.Skill.nStep);
                this.procHit = base.StartCoroutine(this.CheckOnFire(collision.GetComponent<HitPoint>().Owner, collision.GetComponent<HitPoint>()));
                return;
            }
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            stone.CheckStateAndAction();
        }
    }

    private IEnumerator CheckOnFire(GameObject _target, HitPoint _hitpoint)
    {
        float timer = 0f;
        float mtimer = 5f;
        float step = 0.5f;
        WaitForSeconds wait = new WaitForSeconds(step);
        CircleCollider2D col = base.gameObject.GetComponent<CircleCollider2D>();
        // There are ten ticks of 0.5 s. A tick hits only if the target is active and its position
        // lies inside this patch's circle collider.
        while (timer < mtimer)
        {
            yield return wait;
            timer += step;
            if (_target.activeSelf && col.OverlapPoint(_target.transform.position))
            {
                float damage = AppData.GetPlayerSkillDm(base.Ctrl.Player, this.Skill);
                if (AppData.IsPlayerCriticalAttack(_hitpoint.Owner, base.Ctrl.Player))
                {
                    damage *= 1.5f;
                }
                // A critical roll still multiplies the damage by 1.5, but critical is passed on as
                // false.
                _hitpoint.ProcessHit(base.Ctrl.Player, damage, null, false);
                _hitpoint.ProcessStatusAilments(base.Ctrl.Player, this.Skill.eStatusAilmentsType, this.Skill.nStep);
            }
        }
        this.procHit = null;
        yield break;
    }

    private Coroutine procHit;
}
