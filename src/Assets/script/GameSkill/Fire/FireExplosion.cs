/*
 * Rains explosions at random spots. Fire centres the skill on the player, builds a ten-child pool
 * on first use, spends MP and starts two coroutines. Anim allocates one child every 0.15 s, so all
 * ten take about 1.5 s. CheckDisposePoint frees the pool and disposes once every child is done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireExplosion : SkillBaseCtrl
{
    public override void Fire()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(10, Resources.Load<GameObject>("Prefabs/Skills/Fire/Explosion"), null);
        }

        var info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator Anim()
    {
        for (int i = 0; i < ChildPool.Count; i++)
        {
            // The wait comes before each allocation, so the first explosion appears 0.15 s after
            // the cast.
            yield return new WaitForSeconds(0.15f);
            var obj = ChildPool.Alloc(i);
            if(obj)
            {
                obj.GetComponent<FireExplosionChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                // Positions are world coordinates, x in [-16, 16] and y in [-6.5, 6.5], whatever
                // the player's position.
                obj.transform.position = new Vector3(Random.Range(-16f, 16f), Random.Range(-6.5f, 6.5f), 0f);
                obj.GetComponent<FireExplosionChild>().Init();
            }
        }
        yield return null;
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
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
