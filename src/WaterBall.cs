/*
 * Fires three water projectiles at once in a narrow fan from the player's position, then waits for
 * them before disposing the skill. Fire aims the skill and the player, creates the child pool on
 * first use, launches each pooled child, charges the mana cost and starts CheckDisposePoint. That
 * coroutine polls each frame until IsAllChildDone is true.
 */
using UnityEngine;
using System.Collections;

public class WaterBall : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl        ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        
        // The pool of 3 is built once and reused on later casts.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(3, Resources.Load<GameObject>("Prefabs/Skills/Water/WaterBallChild"), null);
        }

        for (int i = 0; i < ChildPool.Count; ++i)
        {
            GameObject      go = ChildPool.Alloc();
            if (go)
            {
                go.GetComponent<WaterBallChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                go.transform.position = transform.position;
                go.transform.rotation = Quaternion.Euler(0F, 0F, 0F);
                // The spread steps 15 degrees per child: i = 0, 1 and 2 give -15, 0 and +15
                // degrees around the fire direction.
                Vector2     dir = (Quaternion.Euler(0F, 0F, -15F + 15F * i) * vSkillFireDir).normalized;
                go.GetComponent<LinearMovable>().velocity = dir * 30F;
                go.GetComponent<WaterBallChild>().CheckDisposeDistance(20F);
            }
        }
        
        PlayerCtrl.PlayerInfo    info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(CheckDisposePoint());
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // This is checked once per frame; the pool is freed before SkillDispose, and break
            // stops the polling.
            if (IsAllChildDone())
            {
                ChildPool.AllFree();
                SkillDispose();
                break;
            }

            yield return null;
        }
    }
}
