/*
 * Fires a pooled wind bullet from the player's fourth magic circle. Fire builds the pool on first
 * use, then starts Anim and CheckDisposePoint together. Anim shows the circle, waits 0.1 s, aims
 * from the player's move direction, plays the shot, and launches an AirGunChlid at 20.5 units per
 * second with a 20-unit dispose distance. CheckDisposePoint keeps this object aimed and on the
 * circle each frame until IsAllChildDone, then frees the pool and disposes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AirGun : SkillBaseCtrl
{
    public override void Fire()
    {
        // The pool field outlives a single Fire and is created only when still null, with a size
        // argument of 1 and the AirBullet prefab.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(1, Resources.Load<GameObject>("Prefabs/Skills/Wind/AirBullet"));
        }
        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }
    IEnumerator Anim()
    {
        PlayerCtrl pscp = Player.GetComponent<PlayerCtrl>();
        pscp.MagicCircles[3].SetActive(true);
        pscp.MagicCircles[3].GetComponent<MagicCircle>().Fire();

        // Aiming comes after this delay, so it uses the move direction current 0.1 s after Fire,
        // not the one at Fire.
        yield return new WaitForSeconds(0.1f);

        vSkillFireDir = pscp.info.vMoveDir;
        vSkillFireDir = pscp.GetSkillDir(vSkillFireDir);
        pscp.info.vDir = vSkillFireDir;
        pscp.CalcRotationFromVector(vSkillFireDir);
        transform.position = pscp.MagicCircles[3].transform.position;
        transform.rotation = GetSkillRotation();

        GameObject wind = transform.Find("spr").gameObject;
        wind.GetComponent<Animator>().Play("AirShot");
        SoundManager.Instance.Play("sfx_skill_wind_airshot_01");

        GameObject child = ChildPool.Alloc();
        // Alloc can yield nothing here; in that case no bullet flies, but the cost and bAtt lines
        // and the circle shutdown below still run.
        if (child)
        {
            Vector2 dir = vSkillFireDir;
            child.GetComponent<AirGunChlid>().SetParentInfo(Player, ChildPool, this, Ctrl);
            child.transform.position = transform.position;
            child.transform.rotation = transform.rotation;
            // A unit direction of (1,0), for example, gives a velocity of (20.5,0).
            child.GetComponent<LinearMovable>().velocity = dir * 20.5f;
            child.GetComponent<AirGunChlid>().CheckDisposeDistance(20.0f);
        }

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        yield return new WaitForSeconds(0.5f);
        pscp.MagicCircles[3].SetActive(false);
        wind.GetComponent<Animator>().StopPlayback();
    }
    public override IEnumerator CheckDisposePoint()
    {
        PlayerCtrl pscp = Player.GetComponent<PlayerCtrl>();
        // Repeats Anim's aiming every frame so the object tracks the player's direction and circle
        // while the bullet is in flight.
        while (true)
        {
            vSkillFireDir = pscp.info.vMoveDir;
            vSkillFireDir = pscp.GetSkillDir(vSkillFireDir);
            pscp.info.vDir = vSkillFireDir;
            pscp.CalcRotationFromVector(vSkillFireDir);
            transform.position = pscp.MagicCircles[3].transform.position;
            transform.rotation = GetSkillRotation();
            if(IsAllChildDone())
            {
                ChildPool.AllFree();
                SkillDispose();
                break;
            }
            yield return null;
        }
    }
}
