/*
 * Summons a water spirit that sweeps a beam through a quarter turn. Fire aims from the player's
 * skill direction, sets the WaterPump's two particle systems to double playback speed, and hides
 * the pump. Anim triggers the att animation and shows the pump after 0.25 s. It then restarts the
 * pump's Check through Init, plays both systems, and returns them to normal speed 0.15 s later.
 * Next it rotates 90 degrees over 3 s, then stops the particles and disposes. CheckDisposePoint
 * only yields once, so Anim is what ends the skill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaterSpirit : SkillBaseCtrl
{
    void Start()
    {
        
    }
    public override void Fire()
    {
        PlayerCtrl pscp = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = pscp.info.vMoveDir;
        vSkillFireDir = pscp.GetSkillDir(vSkillFireDir);
        pscp.info.vDir = vSkillFireDir;
        pscp.CalcRotationFromVector(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        GameObject obj = transform.Find("WaterPump").gameObject;
        obj.GetComponentsInChildren<ParticleSystem>()[0].playbackSpeed = 2;
        obj.GetComponentsInChildren<ParticleSystem>()[1].playbackSpeed = 2;
        obj.SetActive(false);

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }
    IEnumerator Anim()
    {
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(0.25f);
        GameObject obj = transform.Find("WaterPump").gameObject;
        obj.SetActive(true);
        obj.GetComponent<WaterPump>().Init();
        obj.GetComponentsInChildren<ParticleSystem>()[0].Play();
        obj.GetComponentsInChildren<ParticleSystem>()[1].Play();
        yield return new WaitForSeconds(0.15f);
        obj.GetComponentsInChildren<ParticleSystem>()[0].playbackSpeed = 1;
        obj.GetComponentsInChildren<ParticleSystem>()[1].playbackSpeed = 1;
        float timer = 0;
        float mtimer = 3;
        // Vector2.Angle returns only 0 to 180 degrees, so a downward direction is mirrored into
        // 180 to 360. For example, (0,-1) gives 360 - 90 = 270.
        float curdeg = vSkillFireDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir);
        float maxdeg = curdeg + 90;
        // slice is 90/3 = 30 degrees per second, so the beam ends about 90 degrees
        // counterclockwise from where it started.
        float slice = 90 / mtimer;

        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            curdeg += Time.deltaTime * slice;
            transform.rotation = Quaternion.Euler(0, 0, curdeg);
        }
        // Snaps back to the aimed rotation before the particles stop and the skill is disposed.
        transform.rotation = GetSkillRotation();
        obj.GetComponentsInChildren<ParticleSystem>()[0].Stop();
        obj.GetComponentsInChildren<ParticleSystem>()[1].Stop();
        SkillDispose();
    }
    public override IEnumerator CheckDisposePoint()
    {
        yield return null;
    }
}
