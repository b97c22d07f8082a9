/*
 * Fires a slow lightning projectile. Fire charges the cost and starts the launch coroutine and a
 * range watcher. Anim aims from the player's move direction, shows magic circle 2, places the ball
 * there, and after a 0.1 second pause sets its LinearMovable velocity. OnTriggerEnter2D resolves
 * contact with hit points, walls or stones. The disposal paths here go through the SkillDispose
 * override, which stops the sound Anim started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightingBall : SkillBaseCtrl
{
    public override void Fire()
    {
        // Anim runs synchronously up to its first yield, so the direction, position and rotation
        // are set before this method returns.
        StartCoroutine(Anim());

        var info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator Anim()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();
        
        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);

        ctrl.info.vDir = (vSkillFireDir);
        ctrl.CalcRotationFromVector(vSkillFireDir);

        ctrl.MagicCircles[2].SetActive(true);
        ctrl.MagicCircles[2].GetComponent<MagicCircle>().Fire();

        transform.position = ctrl.MagicCircles[2].transform.position;
        transform.rotation = GetSkillRotation();

        SoundManager.Instance.Play("sfx_skill_electric_ball+chain_01");

        yield return new WaitForSeconds(0.1f);

        this.GetComponent<LinearMovable>().velocity = vSkillFireDir * 7.5f;

        yield return new WaitForSeconds(0.5f);
        // Hides the circle 0.6 seconds after Fire, whether or not the ball is still alive.
        ctrl.MagicCircles[2].SetActive(false);

    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float fDamage = AppData.GetPlayerSkillDm(Player, this);
            bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);

            if (bCritical)
                fDamage *= 1.5f;

            collision.GetComponent<HitPoint>().ProcessHit(Player, fDamage, new System.Action(SkillDispose), bCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            SkillDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (stone.CheckBulletDispose())
            {
                SkillDispose();
            }

            stone.CheckStateAndAction();
        }
    }

    //원거리 사정거리 체크
    public override IEnumerator CheckDisposePoint()
    {
        while(true)
        {
            float rng = 20f;

            // At 7.5 units per second, a ball fired from a standing player reaches 20 units about
            // 2.7 seconds after launch.
            if(Vector2.Distance(Player.transform.position, transform.position) >= rng)
            {
                SkillDispose();
                break;
            }
            yield return null;
        }
    }

    public override void SkillDispose()
    {
        SoundManager.Instance.Stop("sfx_skill_electric_ball+chain_01");
        base.SkillDispose();
    }
}
