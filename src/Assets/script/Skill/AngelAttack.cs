/*
 * Fires three parallel projectiles, a centre piece and two wings, from the player along the skill
 * direction. Fire cancels the skill through Release, clearing bUseSkill and SkillDispose when
 * there is no direction or the reachable distance is 0.5 or less. Otherwise it takes one object
 * from each of three pools, rotates a fixed offset into the firing direction for each, and
 * launches them at 16.5 times the direction. CheckDisposePoint then polls every frame until all
 * children are done and runs the same teardown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AngelAttack : SkillBaseCtrl
{
    public GameObject oriCenter;
    public GameObject oriWing_L;
    public GameObject oriWing_R;

    /// <summary>
    /// The wing pools are created with the component but only initialized on the first Fire,
    /// together with ChildPool, which holds the centre piece.
    /// </summary>
    public ObjectPool pool_l = new ObjectPool();
    public ObjectPool pool_r = new ObjectPool();
    public override void Fire()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();

        // Offsets for the left wing, centre and right wing, given for a shot along +x. Each sits
        // 0.05 ahead, and the wings are 0.6 to either side.
        Vector2[] vArradj =
        {
            new Vector2(0.05f, 0.6f),
            new Vector2(0.05f, 0.0f),
            new Vector2(0.05f, -0.6f),
        };
        vSkillFireDir = pc.info.vMoveDir;
        vSkillFireDir = pc.GetSkillDir_2(vSkillFireDir);

        if (vSkillFireDir == Vector2.zero)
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
        // Too little room to fly cancels the skill with the same teardown used for an empty
        // direction.
        if (fDist <= 0.5f)
        {
            Release();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        if(ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(1, oriCenter, null);

            pool_l.Init(1, oriWing_L, null);
            pool_r.Init(1, oriWing_R, null);
        }
        // Degrees from +x, folded into 0 to 360 because Vector2.Angle never exceeds 180. For
        // example, (0,-1) gives 360-90 = 270.
        float fDir = (vSkillFireDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir));
        fDir *= Mathf.Deg2Rad;
      
        float cos = Mathf.Cos(fDir);
        float sin = Mathf.Sin(fDir);
       


        GameObject obj = ChildPool.Alloc();
        GameObject psl = pool_l.Alloc();
        GameObject psr = pool_r.Alloc();


        if (psl)
        {
            Vector2 vShootDir = vSkillFireDir;

            // 2D rotation of the offset by the firing angle. For a shot straight up (cos 0, sin
            // 1), the left offset (0.05, 0.6) becomes (-0.6, 0.05), to the left of the flight
            // line.
            float fXpos = (cos * vArradj[0].x - sin * vArradj[0].y);
            float fYpos = (sin * vArradj[0].x + cos * vArradj[0].y);

            psl.GetComponent<AngelAttackChild>().SetParentInfo(Player, pool_l, this, Ctrl);
            psl.transform.position = transform.position + new Vector3(fXpos, fYpos, 0.0f);
            psl.transform.rotation = transform.rotation;
            psl.GetComponent<LinearMovable>().velocity = vShootDir * 16.5f;

            // Each child is handed the same reachable distance computed above.
            psl.GetComponent<AngelAttackChild>().CheckDisposeDistance(fDist);

        }


        //왜 분리했냐면 가운데가 히트에서 빠져서 이미지랑 히트가 어긋나는데
        //이미지만 따로 돌리려다보니 겹쳤을때 보기가 좋질않아서 따로 떼어내서 히트는 0으로 두게만듬
        if (obj)
        {
            Vector2 vShootDir = vSkillFireDir;

            float fXpos = (cos * vArradj[1].x - sin * vArradj[1].y);
            float fYpos = (sin * vArradj[1].x + cos * vArradj[1].y);

            obj.GetComponent<AngelAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            obj.transform.position = transform.position + new Vector3(fXpos, fYpos, 0.0f);
            obj.transform.rotation = transform.rotation;
            obj.GetComponent<LinearMovable>().velocity = vShootDir * 16.5f;

            obj.GetComponent<AngelAttackChild>().CheckDisposeDistance(fDist);

        }



        if (psr)
        {
            Vector2 vShootDir = vSkillFireDir;

            float fXpos = (cos * vArradj[2].x - sin * vArradj[2].y);
            float fYpos = (sin * vArradj[2].x + cos * vArradj[2].y);

            psr.GetComponent<AngelAttackChild>().SetParentInfo(Player, pool_r, this, Ctrl);
            psr.transform.position = transform.position + new Vector3(fXpos, fYpos, 0.0f);
            psr.transform.rotation = transform.rotation;
            psr.GetComponent<LinearMovable>().velocity = vShootDir * 16.5f;

            psr.GetComponent<AngelAttackChild>().CheckDisposeDistance(fDist);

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

    /// <summary>
    /// Besides the base teardown, both wing pools are freed.
    /// </summary>
    public override void Release()
    {
        base.Release();
        if (pool_l != null)
            pool_l.AllFree();
        if (pool_r != null)
            pool_r.AllFree();
    }

}
