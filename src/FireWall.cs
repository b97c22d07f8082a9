/*
 * Lays a line of six fire patches in front of the player in quick succession and removes them
 * after five seconds. Fire aims the player, builds the pool once and charges MP. It then starts
 * Anim, which places the patches, and CheckDisposePoint, which frees the pool and disposes on a
 * fixed timer.
 */
using System;
using System.Collections;
using UnityEngine;

public class FireWall : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl playerCtrl = this.Player.GetComponent<PlayerCtrl>();
        this.vSkillFireDir = playerCtrl.info.vMoveDir;
        this.vSkillFireDir = playerCtrl.GetSkillDir(this.vSkillFireDir);
        playerCtrl.info.vDir = this.vSkillFireDir;
        playerCtrl.CalcRotationFromVector(this.vSkillFireDir);
        base.transform.position = this.Player.transform.position;
        base.transform.rotation = base.GetSkillRotation();
        if (this.ChildPool == null)
        {
            this.ChildPool = new ObjectPool();
            this.ChildPool.Init(6, Resources.Load<GameObject>("Prefabs/Skills/Fire/FW_Par"), null);
        }
        PlayerCtrl.PlayerInfo info = this.Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= this.nCost;
        this.Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        base.StartCoroutine(this.Anim());
        base.StartCoroutine(this.CheckDisposePoint());
    }

    private IEnumerator Anim()
    {
        float mtimer = 0.15f;
        // With six patches each one waits 0.15 / 6 = 0.025 s, so the line forms in 0.15 s.
        float tslice = mtimer / (float)this.ChildPool.Count;
        SoundManager.Instance.Play("sfx_skill_fire_wall_01");
        int i = 0;
        while (i < this.ChildPool.Count)
        {
            yield return new WaitForSeconds(tslice);
            GameObject child = this.ChildPool.Alloc();
            if (child)
            {
                Vector3 dir = new Vector3(this.vSkillFireDir.x, this.vSkillFireDir.y, 0f);
                child.GetComponent<FireWallChild>().SetParentInfo(this.Player, this.ChildPool, this, this.Ctrl);
                // Patch i sits i + 1 units along the aim, so the patches are 1, 2, ... 6 units out
                // from where the skill was cast.
                child.transform.position = base.transform.position + dir.normalized * (1f * (float)(i + 1));
                child.GetComponent<ParticleSystem>().Play();
            }
            i++;
        }
        yield return null;
    }

    public override IEnumerator CheckDisposePoint()
    {
        // This lifetime is fixed and does not depend on hits.
        yield return new WaitForSeconds(5f);
        this.ChildPool.AllFree();
        this.SkillDispose();
        yield break;
    }
}
