/*
 * A single wind projectile of the ring: it spins its sprite and glow, pulses the glow's alpha, and
 * reacts to triggers. On a HitPoint it deals skill damage, which is 1.5 times higher on a
 * critical, and then applies the skill's status ailment. A Wall ends it, and a Stone decides
 * through CheckBulletDispose whether it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindCutterChild : SkillChildBase
{
    /// <summary>
    /// The handle is kept so that a pooled child that is initialised again can stop its previous
    /// Glow before starting a new one.
    /// </summary>
    Coroutine procGlow;
    GameObject spr;
    GameObject glow;

    #region Coroutines
    public void Init()
    {
        spr = this.transform.Find("spr").gameObject;

        // The glow child is looked up only once, while spr is looked up again on every Init.
        if (glow == null)
        {
            glow = this.transform.Find("spr (1)").gameObject;
        }

        // Without this stop, each reuse from the pool would stack another Glow loop on the same
        // sprite.
        if (procGlow != null)
        {
            StopCoroutine(procGlow);
        }

        procGlow = StartCoroutine(Glow());
    }

    IEnumerator Glow()
    {
        float timer = 0f;
        float speed = 90f;
        SpriteRenderer spr = glow.GetComponent<SpriteRenderer>();

        while (true)
        {
            // Alpha is |sin(timer degrees)|; at 90 degrees per second the timer reaches 90 after 1
            // s (alpha 1) and 180 after 2 s (alpha 0), so one pulse lasts 2 seconds.
            spr.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(timer * Mathf.Deg2Rad)));

            yield return null;

            timer += (Time.deltaTime * speed);
        }
    }
    #endregion

    void Update()
    {
        // 7200 degrees per second is 20 full turns per second, scaled by frame time.
        spr.transform.Rotate(0f, 0f, (Time.deltaTime * 7200));
        glow.transform.Rotate(0f, 0f, (Time.deltaTime * 7200));
    }

    IEnumerator RndDir()
    {
        WaitForSeconds wait = new WaitForSeconds(0.25f);

        while (true)
        {
            yield return wait;
            Vector2 rnddir = Vector2.right;
            // Every 0.25 s the heading is replaced by a random angle, keeping a speed of 10.
            rnddir = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)) * Vector2.right;
            GetComponent<LinearMovable>().velocity = rnddir * 10f;
        }
    }


    // 플레이어 적 스킬 몹에 의해 충돌이 일어남
    void OnTriggerEnter2D(Collider2D collision)
    {

        if (collision.tag == "HitPoint")
        {
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            // The critical check uses the owner of the HitPoint that was struck together with the
            // player.
            bool isCA = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);

            // For example, 10 damage becomes 15 on a critical.
            if (isCA == true) { dm *= 1.5f; }

            // ActionBeforeDispose is handed to ProcessHit as the callback, so the hit target
            // decides when the child's dispose action runs.
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose, isCA);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
        }
        else if (collision.tag == "Wall")
        {
            ActionBeforeDispose();
        }
        else if (collision.tag == "Stone")
        {
            StoneBaseCtrl sbc = collision.gameObject.GetComponent<StoneBaseCtrl>();

            // The stone decides whether the projectile ends; CheckStateAndAction runs on the stone
            // either way.
            if (sbc.CheckBulletDispose() == true)
            {
                ActionBeforeDispose();
            }

            sbc.CheckStateAndAction();
        }
    }
}
