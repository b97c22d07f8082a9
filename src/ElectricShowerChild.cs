/*
 * A pooled child piece of a lightning skill that fades its sprite in over 0.1 seconds when Init
 * starts it, and deals damage through its parent's data on trigger contact. Damage and status use
 * the Skill and Ctrl set by SetParentInfo, so that call must come before any contact.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ElectricShowerChild : SkillChildBase
{
    public void Init()
    {
        StartCoroutine(Anim());
    }

    IEnumerator Anim()
    {
        SpriteRenderer spr = GetComponent<SpriteRenderer>();

        float timer = 0;
        float mtimer = 0.1f;

        Color start = new Color(1f, 1f, 1f, 0f);
        Color end = new Color(1f, 1f, 1f, 1f);

        while(timer < mtimer)
        {
            spr.color = Color.Lerp(start, end, timer/mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("HitPoint"))
        {
            float fDamage = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);

            if (bCritical)
                fDamage *= 1.5f;

            // ActionBeforeDispose is handed to ProcessHit as the callback for returning this piece
            // to its pool.
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, fDamage, new System.Action(ActionBeforeDispose), bCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
        }
        else if(collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
        else if(collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (stone.CheckBulletDispose())
            {               
                ActionBeforeDispose();
            }

            // Runs whether or not the stone consumed the piece.
            stone.CheckStateAndAction();
        }
    }
}
