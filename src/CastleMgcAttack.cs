/*
 * Fires a three-shot spread: a centre projectile straight ahead and two wing projectiles turned 15
 * degrees to either side, each from its own one-object pool. Fire gets direction and range from
 * PlayerCtrl and stops before charging MP if either is unusable. Otherwise it launches the
 * children, deducts nCost and starts CheckDisposePoint, which waits for IsAllChildDone and then
 * releases the pools, clears bUseSkill and disposes the skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CastleMgcAttack : SkillBaseCtrl
{
    public GameObject oriCenter;
    public GameObject oriWing_L;
    public GameObject oriWing_R;

    /// <summary>
    /// The wing pools exist from construction; only ChildPool is built later, on the first Fire.
    /// </summary>
    public ObjectPool pool_l = new ObjectPool();
    public ObjectPool pool_r = new ObjectPool();
    
    public override void Fire()
    {
        PlayerCtrl _pc = Player.GetComponent<PlayerCtrl>();

        // Per-shot offsets in the skill's local frame (x along the fire direction, y to its left),
        // for the left wing, centre and right wing in that order.
        Vector2[] adjs = {new Vector2(-0.2f, 0.6f), new Vector2(0.05f, 0.00f), new Vector2(-0.2f, -0.6f)};

        vSkillFireDir = _pc.info.vMoveDir;
        
        vSkillFireDir = _pc.GetSkillDir_2(vSkillFireDir);

        // A zero direction means no aim could be chosen, so the cast is undone before any MP is
        // taken.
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
        // A range of 0.5 or less aborts the same way, also before MP is spent.
        if (rng <= 0.5f)
        {
            Release();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        // A null ChildPool marks the first cast, so each of the three pools gets its single
        // instance only once.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(1, oriCenter);
            pool_l.Init(1, oriWing_L);
            pool_r.Init(1, oriWing_R);
        }

        // Vector2.Angle is unsigned (0 to 180), so a downward direction is mapped to 360 minus it;
        // for example (0,-1) reads 90 and becomes 270, giving cos 0 and sin -1.
        float angle = vSkillFireDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir);
        angle *= Mathf.Deg2Rad;
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);

        var ps = ChildPool.Alloc();
        var psl = pool_l.Alloc();
        var psr = pool_r.Alloc();

        if (psl)
        {
            var _dir = (Vector2) (Quaternion.Euler(0, 0, 15) * vSkillFireDir);
            // Rotates adjs[0] by the heading: aiming (0,1) gives cos 0 and sin 1, which turns
            // (-0.2, 0.6) into (-0.6, -0.2).
            var dampX = cos * adjs[0].x - sin * adjs[0].y;
            var dampY = sin * adjs[0].x + cos * adjs[0].y;
            psl.GetComponent<CastleMgcAttackChild>().SetParentInfo(Player, pool_l, this, Ctrl);
            psl.transform.position = transform.position + new Vector3(dampX, dampY, 0);
            psl.transform.rotation = Quaternion.Euler(0, 0, 15) * transform.rotation;
            // Each child is moved by its LinearMovable; the wing's velocity is the fire direction
            // turned 15 degrees counterclockwise and scaled by 16.5.
            psl.GetComponent<LinearMovable>().velocity = _dir * 16.5f;
            psl.GetComponent<CastleMgcAttackChild>().CheckDisposeDistance(rng);
        }

        if (ps)
        {
            var _dir = vSkillFireDir;
            var dampX = cos * adjs[1].x - sin * adjs[1].y;
            var dampY = sin * adjs[1].x + cos * adjs[1].y;
            ps.GetComponent<CastleMgcAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            ps.transform.position = transform.position + new Vector3(dampX, dampY, 0);
            ps.transform.rotation = transform.rotation;
            ps.GetComponent<LinearMovable>().velocity = _dir * 16.5f;
            ps.GetComponent<CastleMgcAttackChild>().CheckDisposeDistance(rng);
        }

        if (psr)
        {
            var _dir = (Vector2) (Quaternion.Euler(0, 0, -15) * vSkillFireDir);
            var dampX = cos * adjs[2].x - sin * adjs[2].y;
            var dampY = sin * adjs[2].x + cos * adjs[2].y;
            psr.GetComponent<CastleMgcAttackChild>().SetParentInfo(Player, pool_r, this, Ctrl);
            psr.transform.position = transform.position + new Vector3(dampX, dampY, 0);
            psr.transform.rotation = Quaternion.Euler(0, 0, -15) * transform.rotation;
            psr.GetComponent<LinearMovable>().velocity = _dir * 16.5f;
            psr.GetComponent<CastleMgcAttackChild>().CheckDisposeDistance(rng);
        }

        var pi = Player.GetComponent<PlayerCtrl>().info;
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

            yield return null;
        }
    }

    public override void Release()
    {
        base.Release();
        if(pool_l != null) pool_l.AllFree();
        if(pool_r != null) pool_r.AllFree();
    }
}
