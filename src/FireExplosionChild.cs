/*
 * Runs one delayed fire explosion. The area sprite fades in for one second as a warning. Then the
 * spr animation plays and the circle collider opens for 0.05 s, so each target in range is hit
 * once. Afterwards the object is handed back through ActionBeforeDispose. Anim and CheckOnce own
 * the collider state, and procCheck holds the open-window coroutine.
 */
using System.Collections;
using UnityEngine;

public class FireExplosionChild : SkillChildBase
{
    public void Init()
    {
        base.StartCoroutine(this.Anim());
    }

    private IEnumerator Anim()
    {
        float timer = 0f;
        float mtimer = 1f;
        CircleCollider2D cold = base.gameObject.GetComponent<CircleCollider2D>();
        SpriteRenderer spr = base.transform.Find("area").gameObject.GetComponent<SpriteRenderer>();
        Color start = new Color(1f, 1f, 1f, 0f);
        Color end = new Color(1f, 1f, 1f, 0.4f);
        // The collider is off during the warning so nothing is hit before the blast.
        cold.enabled = false;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            spr.color = Color.Lerp(start, end, timer / mtimer);
        }
        spr.color = end;
        GameObject par = base.transform.Find("spr").gameObject;
        par.SetActive(true);
        SoundManager.Instance.Play("sfx_skill_fire_explosion_01");
        // The animation length sets how long spr stays visible. The area sprite is cleared after
        // 0.5 s, and the rest of the length is waited out before disposal.
        float length = par.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
        this.procCheck = base.StartCoroutine(this.CheckOnce(cold));
        yield return new WaitForSeconds(0.5f);
        spr.color = start;
        yield return new WaitForSeconds(length - 0.5f);
        spr.color = start;
        par.SetActive(false);
        this.ActionBeforeDispose();
        yield break;
    }

    private IEnumerator CheckOnce(CircleCollider2D cold)
    {
        cold.enabled = true;
        yield return new WaitForSeconds(0.05f);
        cold.enabled = false;
        this.procCheck = null;
        yield break;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            // Damage comes from the owning skill's stats and is raised by 1.5 on a critical roll.
            float damage = AppData.GetPlayerSkillDm(base.Ctrl.Player, this.Skill);
            bool critical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, base.Ctrl.Player);
            if (critical)
            {
                damage *= 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(base.Ctrl.Player, damage, null, critical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(base.Ctrl.Player, this.Skill.eStatusAilmentsType, this.Skill.nStep);
            return;
        }
        if (collision.CompareTag("Wall"))
        {
            return;
        }
        if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            stone.CheckStateAndAction();
        }
    }

    private Coroutine procCheck;
}
