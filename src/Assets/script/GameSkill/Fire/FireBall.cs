/*
 * Launches a fireball from the player's first magic circle. Fire starts Anim before spending MP,
 * and Anim runs up to its first wait at once, so aim, position and rotation are set before
 * CheckDisposePoint begins. After 0.1 s the ball moves at 6.5 times the aim vector. It is disposed
 * on hitting a HitPoint, a wall or a stone that agrees, or on getting 20 units from the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireBall : SkillBaseCtrl
{
    public override void Fire()
    {
        StartCoroutine(Anim());
        var info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator Anim()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);

        float deg;
        // deg is the aim's angle from +x counterclockwise, in [0, 360). Vector2.Angle is unsigned,
        // so downward aims are mirrored: (0,-1) gives 360 - 90 = 270.
        if (vSkillFireDir.y < 0)
            deg = 360f - Vector2.Angle(Vector2.right, vSkillFireDir);
        else
            deg = Vector2.Angle(Vector2.right, vSkillFireDir);

        ctrl.MagicCircles[0].SetActive(true);
        ctrl.MagicCircles[0].GetComponent<MagicCircle>().Fire();
        transform.position = ctrl.MagicCircles[0].transform.position;
        transform.rotation = GetSkillRotation();

        GameObject fire = transform.Find("fire").gameObject;
        GameObject stand = fire.transform.Find("Stamp_fire_stand88").gameObject;
        ParticleSystem.MainModule psmain = stand.GetComponent<ParticleSystem>().main;

        // For deg = 270 this is -90 degrees, about -1.571 radians, which becomes the stand
        // particles' start rotation.
        float con = (180 - deg) * Mathf.Deg2Rad;

        psmain.startRotation = new ParticleSystem.MinMaxCurve(con);

        SoundManager.Instance.Play("sfx_skill_fire_ball_01");

        // The ball sits at the circle for 0.1 s before it gains velocity.
        yield return new WaitForSeconds(0.1f);
        var movable = GetComponent<LinearMovable>();
        movable.velocity = vSkillFireDir * 6.5f;

        yield return new WaitForSeconds(0.5f);
        ctrl.MagicCircles[0].SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Player, this);
            bool IsCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            if (IsCritical)
                dm *= 1.5f;
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, SkillDispose, IsCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            SkillDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            var stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (stone.CheckBulletDispose())
            {
                SkillDispose();
            }
            stone.CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            float rng = 20f;

            // Distance is measured to where the player stands now, not to the cast point.
            if (Vector2.Distance(Player.transform.position, transform.position) >= rng)
            {
                SkillDispose();
                break;
            }
            yield return null;
        }
    }
}
