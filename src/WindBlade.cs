/*
 * A returning blade. Fire aims it from the player, sends it out at speed 10, and starts the glow,
 * return, dispose and sound coroutines. CheckReturn waits until the blade is 6.5 units from the
 * player. WaitMin then holds it still for 0.25 s, and Ret steers it back toward the player's
 * current position at speed 10 while setting bRet. CheckDisposePoint disposes once bRet is set and
 * the blade is within 0.1 units of the player. The dispose override also stops the repeating
 * sound, and Update spins the blade 3600 degrees per second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WindBlade : SkillBaseCtrl
{
    /// <summary>
    /// Set only when Ret starts. It keeps CheckDisposePoint from disposing the blade at launch,
    /// when the blade starts on the player.
    /// </summary>
    private bool bRet;
    /// <summary>
    /// Kept so a later Fire can stop the previous glow loop before starting a new one.
    /// </summary>
    private Coroutine procGlow;
    private Coroutine procSound;
    private GameObject glow;
    public override void Fire()
    {
        PlayerCtrl pscp = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = pscp.info.vMoveDir;
        vSkillFireDir = pscp.GetSkillDir(vSkillFireDir);
        pscp.info.vDir = vSkillFireDir;
        pscp.CalcRotationFromVector(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 10;

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        // Reset on every Fire so a reused blade does not count as already returning.
        bRet = false;
        glow = transform.Find("spr (1)").gameObject;
        if (procGlow != null)
        {
            StopCoroutine(procGlow);
        }
        procGlow = StartCoroutine(Glow());
        StartCoroutine(CheckReturn());
        StartCoroutine(CheckDisposePoint());
        procSound = StartCoroutine(PlaySoundARound());
    }
    IEnumerator Glow()
    {
        float timer = 0;
        // timer counts degrees at 90 per second, so |sin| takes 2 s to go from 0 to 1 and back to
        // 0.
        float speed = 90;
        SpriteRenderer spr = glow.GetComponent<SpriteRenderer>();
        while(true)
        {
            spr.color = new Color(1,1,1,Mathf.Abs(Mathf.Sin(timer * Mathf.Deg2Rad)));
            yield return null;
            timer += Time.deltaTime * speed;
        }
    }
    void Update()
    {
        transform.Rotate(0, 0, Time.deltaTime * 3600);
    }

    /// <summary>
    /// Plays the blade sound every 0.1 s with no exit of its own; the SkillDispose override stops
    /// it.
    /// </summary>
    IEnumerator PlaySoundARound()
    {
        while(true)
        {
            yield return new WaitForSeconds(0.1f);
            SoundManager.Instance.Play("sfx_skill_wind_blade_01");
        }
    }
    IEnumerator CheckReturn()
    {
        while (true)
        {
            yield return null;
            if (Vector2.Distance(Player.transform.position, transform.position) >= 6.5f)
            {
                break;
            }
        }
        StartCoroutine(WaitMin());
    }
    IEnumerator WaitMin()
    {
        float timer = 0;
        float mtimer = 0.25f;
        Vector3 cur = transform.position;
        while(timer < mtimer)
        {
            // Velocity and position are forced every frame so the blade stays still at its turning
            // point for 0.25 s.
            GetComponent<LinearMovable>().velocity = Vector2.zero;
            transform.position = cur;
            yield return null;
            timer += Time.deltaTime;
        }
        StartCoroutine(Ret());
    }
    IEnumerator Ret()
    {
        bRet = true;
        while (true)
        {
            yield return null;
            // Recomputed every frame, so the blade follows the player as they move.
            Vector2 dir = (Player.transform.position - transform.position).normalized;
            GetComponent<LinearMovable>().velocity = dir * 10;
        }
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Player, this);
            bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            if (bCritical)
            {
                dm *= 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, null, bCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl scp = collision.gameObject.GetComponent<StoneBaseCtrl>();
            scp.CheckStateAndAction();
        }
    }
    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            yield return null;
            if(bRet && Vector2.Distance(Player.transform.position, transform.position) <= 0.1f)
            {
                SkillDispose();
                break;
            }
        }
    }
    public override void SkillDispose()
    {
        base.SkillDispose();
        // Stops the sound loop after the base dispose has run.
        StopCoroutine(procSound);
    }
}
