/*
 * A single bolt that moves itself instead of spawning children. Fire aims through GetSkillDir,
 * sets a LinearMovable velocity of 50 times the direction, charges nCost and starts
 * CheckDisposePoint. Hits and stones end the bolt from OnTriggerEnter2D, and the coroutine ends it
 * once it is out of range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnergyBalt : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl _pc = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = _pc.GetSkillDir(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        GetComponent<LinearMovable>().velocity = vSkillFireDir * 50;

        var pi = Player.GetComponent<PlayerCtrl>().info;
        pi.nMP -= nCost;

        StartCoroutine(CheckDisposePoint());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Player, this);
            bool bCrit = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            if (bCrit) dm *= 1.5f;
            // Disposal waits for the callback handed to ProcessHit; the damage is multiplied by
            // 1.5 on a critical.
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, () =>
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
            }, bCrit);
        }

        else if (collision.CompareTag("Stone"))
        {
            var ss = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (ss.CheckBulletDispose())
            {
                SkillDispose();
            }
            // bUseSkill is cleared on every stone contact, even when the bolt keeps flying.
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            ss.CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        // The range is read once at launch, but the distance is measured each frame from the
        // player's current position, not from the launch point.
        float rng = Player.GetComponent<PlayerCtrl>().GetMaxAttackDistance(vSkillFireDir);
        while (true)
        {
            if (Vector2.Distance(Player.transform.position, transform.position) >= rng)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }

            // With a range of 0.5 or less, one of the two branches disposes the bolt on the first
            // pass.
            if (rng <= 0.5f)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }

            yield return null;
        }
    }
}
