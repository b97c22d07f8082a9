/*
 * Fires four projectiles in a fan: two inner shots straight along the aim and two outer shots
 * turned 7.5 degrees outward, each from its own one-object pool and driven by DevilAttackChild.
 * Fire aborts before spending MP when the resolved direction is zero or the range is 0.5 or less.
 * Otherwise it builds the pools on first use, launches each allocated child, deducts nCost and
 * starts CheckDisposePoint. That coroutine waits frame by frame for IsAllChildDone before
 * releasing, clearing bUseSkill and disposing. Release adds the three extra pools to the base
 * release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DevilAttack : SkillBaseCtrl
{
    public GameObject oriWing_L1;
    public GameObject oriWing_R1;
    public GameObject oriWing_L2;
    public GameObject oriWing_R2;

    /// <summary>
    /// These are left null until the first Fire, so Release's null checks cover an abort on the
    /// very first cast.
    /// </summary>
    public ObjectPool pool_r1;
    public ObjectPool pool_l2;
    public ObjectPool pool_r2;
    
    public override void Fire()
    {
        PlayerCtrl _pc = Player.GetComponent<PlayerCtrl>();

        // Local offsets with x along the aim and y to its left, used by psl2, ps, psr1 and psr2 in
        // that order. All sit 0.05 ahead, at y values of 0.4, 0.2, -0.2 and -0.4.
        Vector2[] adjs = {new Vector2(0.05f, 0.4f), new Vector2(0.05f, 0.2f), new Vector2(0.05f, -0.2f), new Vector2(0.05f, -0.4f)};

        vSkillFireDir = _pc.info.vMoveDir;
        
        vSkillFireDir = _pc.GetSkillDir_2(vSkillFireDir);

        if (vSkillFireDir == Vector2.zero)
        {
            Release();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        _pc.info.vDir = vSkillFireDir;
        _pc.CalcRotationFromVector(_pc.info.vDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        var rng = _pc.GetMaxAttackDistance(vSkillFireDir);
        if (rng <= 0.5f)
        {
            Release();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        // Here ChildPool carries the inner left wing; its null state means the pools are not built
        // yet.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            pool_r1 = new ObjectPool();
            pool_l2 = new ObjectPool();
            pool_r2 = new ObjectPool();
            ChildPool.Init(1, oriWing_L1);
            pool_r1.Init(1, oriWing_R1);
            pool_l2.Init(1, oriWing_L2);
            pool_r2.Init(1, oriWing_R2);
        }

        // Gets a full 0 to 360 heading from the unsigned Vector2.Angle; for example (0,-1) reads
        // 90 and becomes 270, giving cos 0 and sin -1.
        float angle = vSkillFireDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir);
        angle *= Mathf.Deg2Rad;
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);

        var ps = ChildPool.Alloc();
        var psr1 = pool_r1.Alloc();
        var psl2 = pool_l2.Alloc();
        var psr2 = pool_r2.Alloc();
        
        if (psl2)
        {
            // The outer left shot is turned 7.5 degrees counterclockwise, and its rotation gets
            // the same turn so it faces along its path.
            var _dir = (Vector2) (Quaternion.Euler(0, 0, 7.5f) * vSkillFireDir);
            // For aim (1,0) the offset stays (0.05, 0.4); for aim (0,-1) it becomes (0.4, -0.05),
            // which is still on the shot's left.
            var dampX = cos * adjs[0].x - sin * adjs[0].y;
            var dampY = sin * adjs[0].x + cos * adjs[0].y;
            psl2.GetComponent<DevilAttackChild>().SetParentInfo(Player, pool_l2, this, Ctrl);
            psl2.transform.position = transform.position + new Vector3(dampX, dampY, 0);
            psl2.transform.rotation = Quaternion.Euler(0, 0, 7.5f) * transform.rotation;
            psl2.GetComponent<LinearMovable>().velocity = _dir * 16.5f;
            psl2.GetComponent<DevilAttackChild>().CheckDisposeDistance(rng);
        }

        if (ps)
        {
            var _dir = vSkillFireDir;
            var dampX = cos * adjs[1].x - sin * adjs[1].y;
            var dampY = sin * adjs[1].x + cos * adjs[1].y;
            ps.GetComponent<DevilAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            ps.transform.position = transform.position + new Vector3(dampX, dampY, 0);
            ps.transform.rotation = transform.rotation;
            ps.GetComponent<LinearMovable>().velocity = _dir * 16.5f;
            ps.GetComponent<DevilAttackChild>().CheckDisposeDistance(rng);
        }

        if (psr1)
        {
            var _dir = vSkillFireDir;
            var dampX = cos * adjs[2].x - sin * adjs[2].y;
            var dampY = sin * adjs[2].x + cos * adjs[2].y;
            psr1.GetComponent<DevilAttackChild>().SetParentInfo(Player, pool_r1, this, Ctrl);
            psr1.transform.position = transform.position + new Vector3(dampX, dampY, 0);
            psr1.transform.rotation = transform.rotation;
            psr1.GetComponent<LinearMovable>().velocity = _dir * 16.5f;
            psr1.GetComponent<DevilAttackChild>().CheckDisposeDistance(rng);
        }

        if (psr2)
        {
            // Mirror of the outer left shot, turned 7.5 degrees clockwise.
            var _dir = (Vector2) (Quaternion.Euler(0, 0, -7.5f) * vSkillFireDir);
            var dampX = cos * adjs[3].x - sin * adjs[3].y;
            var dampY = sin * adjs[3].x + cos * adjs[3].y;
            psr2.GetComponent<DevilAttackChild>().SetParentInfo(Player, pool_r2, this, Ctrl);
            psr2.transform.position = transform.position + new Vector3(dampX, dampY, 0);
            psr2.transform.rotation = Quaternion.Euler(0, 0, -7.5f) * transform.rotation;
            psr2.GetComponent<LinearMovable>().velocity = _dir * 16.5f;
            psr2.GetComponent<DevilAttackChild>().CheckDisposeDistance(rng);
        }

        var pi = Player.GetComponent<PlayerCtrl>().info;
        // MP is charged only once both aborts have been passed.
        pi.nMP -= nCost;

        StartCoroutine(CheckDisposePoint());
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            if (IsAllChildDone())
            {
                Release();
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }

            // Resumes on the next frame, so the check repeats every frame until the children
            // finish.
            yield return null;
        }
    }

    public override void Release()
    {
        base.Release();
        if(pool_r1 != null) pool_r1.AllFree();
        if(pool_l2 != null) pool_l2.AllFree();
        if(pool_r2 != null) pool_r2.AllFree();
    }
}
