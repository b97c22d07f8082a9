/*
 * Fires two projectiles side by side from the player along the skill direction. Fire cancels the
 * skill through Release, clearing bUseSkill and SkillDispose when the direction is empty or the
 * reachable distance is 0.5 or less. Otherwise it takes one TwiceAttackChild from each of two
 * pools, offsets it sideways, gives it the distance limit and launches it at 16.5 times the
 * direction. CheckDisposePoint polls every frame until all children are done, then runs the same
 * teardown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoneAttack : SkillBaseCtrl
{
    public GameObject oriLeft;
    public GameObject oriRight;
    ObjectPool pool_r;
    public override void Fire()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();

        // Offsets for a shot along +x, 0.05 ahead and 0.25 to either side, rotated into the real
        // direction below.
        Vector2[] vArradj =
        {
            new Vector2(0.05f, 0.25f),
            new Vector2(0.05f, -0.25f),
        };
        vSkillFireDir = pc.info.vMoveDir;
        vSkillFireDir = pc.GetSkillDir_2(vSkillFireDir);

        if(vSkillFireDir == Vector2.zero)
        {
            Release();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }
        pc.info.vDir = vSkillFireDir;
        pc.CalcRotationFromVector(pc.info.vDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        float fDist = pc.GetMaxAttackDistance(vSkillFireDir);
        if(fDist <= 0.5f)
        {
            Release();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        // Both pools are built only on the first Fire. ChildPool serves as the left pool, and
        // pool_r belongs to this class alone.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(1, oriLeft, null);
            pool_r = new ObjectPool();
            pool_r.Init(1, oriRight, null);
        }
        // Degrees from +x, with downward directions mapped into 180 to 360 because Vector2.Angle
        // is 0 to 180. For example, (1,-1) gives 360-45 = 315.
        float fDir = (vSkillFireDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir));
        fDir *= Mathf.Deg2Rad;

        float cos = Mathf.Cos(fDir);
        float sin = Mathf.Sin(fDir);

        GameObject obj = ChildPool.Alloc();
        if (obj)
        {
            Vector2 vShootDir = vSkillFireDir;

            // For 315°, cos ≈ 0.707 and sin ≈ -0.707, so (0.05, 0.25) becomes about (0.21, 0.14).
            float fXpos = (cos * vArradj[0].x - sin * vArradj[0].y);
            float fYpos = (sin * vArradj[0].x + cos * vArradj[0].y);

            obj.GetComponent<TwiceAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            obj.transform.position = transform.position + new Vector3(fXpos, fYpos, 0.0f);
            obj.transform.rotation = transform.rotation;
            obj.GetComponent<LinearMovable>().velocity = vShootDir * 16.5f;

            obj.GetComponent<TwiceAttackChild>().CheckDisposeDistance(fDist);
         }
        GameObject psr = pool_r.Alloc();
        if (psr)
        {
            Vector2 vShootDir = vSkillFireDir;

            float fXpos = (cos * vArradj[1].x - sin * vArradj[1].y);
            float fYpos = (sin * vArradj[1].x + cos * vArradj[1].y);

            psr.GetComponent<TwiceAttackChild>().SetParentInfo(Player, pool_r, this, Ctrl);
            psr.transform.position = transform.position + new Vector3(fXpos, fYpos, 0.0f);
            psr.transform.rotation = transform.rotation;
            psr.GetComponent<LinearMovable>().velocity = vShootDir * 16.5f;

            psr.GetComponent<TwiceAttackChild>().CheckDisposeDistance(fDist);
        }
 



        PlayerCtrl.PlayerInfo info_temp = Player.GetComponent<PlayerCtrl>().info;
        info_temp.nMP -= nCost;//MP 줄임

        StartCoroutine(CheckDisposePoint());
    }
    /// <summary>
    /// The skill object and bUseSkill stay set until every child reports done.
    /// </summary>
    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            if(IsAllChildDone())
            {
                Release();
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }
            yield return null;
        }
    }
}
