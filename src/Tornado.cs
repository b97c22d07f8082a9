/*
 * A moving whirlwind that lasts five seconds. Fire launches it from the player along the aimed
 * direction at speed 5. RndDir then switches it to a random heading at speed 15 every half second.
 * Update spins it 7200 degrees per second, which is 20 turns. Hits deal skill damage with a 1.5
 * critical multiplier plus status ailments, and stones get CheckStateAndAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tornado : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl pscp = Player.GetComponent<PlayerCtrl>();
        // Unlike the other aimed skills here, this one does not write vDir back to the player or
        // rotate the player.
        vSkillFireDir = pscp.info.vMoveDir;
        vSkillFireDir = pscp.GetSkillDir(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 5;
        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(RndDir());
        StartCoroutine(CheckDisposePoint());
    }
    void Update()
    {
        transform.Rotate(0, 0, Time.deltaTime * 7200);
    }
    IEnumerator RndDir()
    {
        WaitForSeconds wait = new WaitForSeconds(0.5f);
        while(true)
        {
            // Waiting before the first change keeps the initial aimed heading for 0.5 s.
            yield return wait;
            Vector2 rnddir = Vector2.right;
            // Rotating Vector2.right by a random 0 to 360 degrees gives a unit vector. At 90
            // degrees it is (0,1), so the velocity becomes (0,15).
            rnddir = Quaternion.Euler(0,0, UnityEngine.Random.Range(0f, 360f)) * Vector2.right;
            GetComponent<LinearMovable>().velocity = rnddir * 15;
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
        WaitForSeconds wait = new WaitForSeconds(5);
        yield return wait;
        SkillDispose();
    }
}
