/*
 * Holds a spell in front of the player and looses four arrows from it. Fire aims the player and
 * places the skill one unit ahead of them. Update keeps it there every frame and re-aims it
 * through GetSkillDir, so later arrows follow the current aim. Anim fades the sprite in, spawns
 * one pooled arrow per slot and then hides the sprite. CheckDisposePoint waits for every arrow to
 * finish before it frees the pool and disposes the skill.
 */
using UnityEngine;
using System.Collections;

public class IceArrow : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);
        Vector3     vPosOffset = (Vector3)(vSkillFireDir.normalized * 1F);
        transform.position = Player.transform.position + vPosOffset;
        transform.rotation = GetSkillRotation();
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(4, Resources.Load<GameObject>("Prefabs/Skills/Water/IceArrow"), null);
        }
        
        PlayerCtrl.PlayerInfo    info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }

    void Update()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();
        // GetSkillDir is applied here to the stored fire direction, not to vMoveDir as it is in
        // Fire.
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);
        Vector3     vPosOffset = (Vector3)(vSkillFireDir.normalized * 1F);

        transform.position = Player.transform.position + vPosOffset;
        transform.rotation = GetSkillRotation();
    }

    IEnumerator Anim()
    {
        float       timer = 0F;
        float       mtimer = 0.15F;
        SpriteRenderer  sprIce = GetComponent<SpriteRenderer>();
        Color       start = new Color(1F, 1F, 1F, 0F);
        Color       end = new Color(1F, 1, 1F, 1F);
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            sprIce.color = Color.Lerp(start, end, timer / mtimer);
        }
        sprIce.color = end;
        // Each slot waits 0.15 s before and after its arrow, so after the 0.15 s fade the four
        // arrows leave at 0.3, 0.6, 0.9 and 1.2 s.
        for (int i = 0; i < ChildPool.Count; ++i)
        {
            yield return new WaitForSeconds(0.15F);
            Vector2 dir = vSkillFireDir;
            GameObject    icicle = ChildPool.Alloc(i);
            if (icicle)
            {
                SoundManager.Instance.Play("sfx_skill_water_ice_arrow_01");
                icicle.GetComponent<IceArrowChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                icicle.transform.position = transform.position;
                icicle.transform.rotation = transform.rotation;
                // The direction is not normalized here, so the speed is 30.5 times the length of
                // vSkillFireDir.
                icicle.GetComponent<LinearMovable>().velocity = dir * 30.5F;        
                icicle.GetComponent<IceArrowChild>().CheckDisposeDistance(20F);
            }
            yield return new WaitForSeconds(0.15F);

        }
        yield return null;
        
        // Once all the arrows are out, the skill sprite is made fully transparent again.
        SpriteRenderer  spr = GetComponent<SpriteRenderer>();
        spr.color = start;
    }
    
    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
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
