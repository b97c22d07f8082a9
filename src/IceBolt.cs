/*
 * Fires a single bolt from the player's second magic circle. Fire starts Anim, which aims the
 * player, places the bolt on the circle and plays the sound. After 0.1 s the bolt moves at 20
 * times the fire direction, and 0.5 s later the circle is hidden. The bolt itself takes the hits.
 * It is disposed on the hit callback, on a wall, on a stone that allows it, or once it is 20 units
 * from the player.
 */
using UnityEngine;
using System.Collections;

public class IceBolt : SkillBaseCtrl
{
    public override void Fire()
    {
        // Anim runs at once up to its first yield, so the aim and position are already set when
        // Fire continues.
        StartCoroutine(Anim());
        PlayerCtrl.PlayerInfo    info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(CheckDisposePoint());
    }
    
    IEnumerator Anim()
    {
        PlayerCtrl      ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);
        
        ctrl.MagicCircles[1].SetActive(true);
        ctrl.MagicCircles[1].GetComponent<MagicCircle>().Fire();
        transform.position = ctrl.MagicCircles[1].transform.position;
        transform.rotation = GetSkillRotation();
        SoundManager.Instance.Play("sfx_skill_water_icebolt_01");
        yield return new WaitForSeconds(0.1F);
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 20F;               
        
        yield return new WaitForSeconds(0.5F);
        ctrl.MagicCircles[1].SetActive(false);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float    dm = AppData.GetPlayerSkillDm(Player, this);
            bool     cri = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            if (cri)
            {
                dm *= 1.5F;
            }
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, SkillDispose, cri);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            SkillDispose();
        }
        else if(collision.CompareTag("Stone"))
        {
            StoneBaseCtrl ctrl = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if ( ctrl.CheckBulletDispose())
            {
                SkillDispose();
            }
            ctrl.CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            float       rng = 20F;
            // The distance is measured from the player's current position each frame, so a moving
            // player shifts the point where the bolt ends.
            if (Vector2.Distance(Player.transform.position, transform.position) >= rng)
            {
                SkillDispose();
                break;
            }

            yield return null;
        }
    }
}
