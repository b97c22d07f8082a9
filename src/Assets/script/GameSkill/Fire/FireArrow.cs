/*
 * Fires three arrows in a spread from a carrier object held 1.5 units ahead of the player. Fire
 * aims, spends MP and starts two coroutines. Anim fades the carrier in, launches the children from
 * a lazily built pool of three, then fades out. CheckDisposePoint re-aims the carrier at the
 * player every frame until every child reports done, then frees the pool and disposes the skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireArrow : SkillBaseCtrl
{
    public override void Fire()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = ctrl.info.vMoveDir;
        // GetSkillDir adjusts the raw move direction, and the result is written back into the
        // player's info.vDir and rotation.
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);
        Vector3 add = vSkillFireDir.normalized * 1.5f;
        transform.position = Player.transform.position + add;
        transform.rotation = GetSkillRotation();

        // The pool lives on across casts on this object, so it is built only on the first Fire.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(3, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireArrow"), null);
        }

        var info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator Anim()
    {
        float timer = 0;
        float mtimer = 0.1f;

        var render = GetComponent<SpriteRenderer>();
        Color start = new Color(1, 1, 1, 0f);
        Color end = Color.white;

        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            render.color = Color.Lerp(start, end, timer / mtimer);
        }
        // Lerp clamps its factor, so overshooting on the last frame does no harm; this line pins
        // the exact end colour.
        render.color = end;

        int idx = 0;

        SoundManager.Instance.Play("sfx_skill_fire_arrow_01");

        for (int i = 0; i < 3; i++)
        {
            var obj = ChildPool.Alloc(idx++);
            if(obj)
            {
                // Offsets are -15, 0 and +15 degrees for i = 0, 1 and 2. dir keeps the length of
                // vSkillFireDir, so the speed is 10.5 times that length.
                Vector2 dir = Quaternion.Euler(0, 0, -15f + (15f * i)) * vSkillFireDir;
                obj.GetComponent<FireArrowChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                obj.transform.position = transform.position;
                obj.transform.rotation = transform.rotation * Quaternion.Euler(0, 0, -15f + (15f * i));
                obj.GetComponent<LinearMovable>().velocity = dir * 10.5f;
                obj.GetComponent<FireArrowChild>().CheckDisposeDistance(20f);
            }
        }

        timer = 0f;
        mtimer = 0.5f;
        while (timer < mtimer)
        {
            render.color = Color.Lerp(end, start, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        // The fade-out samples before advancing the timer, so its last frame can stop short of
        // full transparency; this line sets it.
        render.color = start;
    }

    public override IEnumerator CheckDisposePoint()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();
        while (true)
        {
            vSkillFireDir = ctrl.info.vMoveDir;
            vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
            ctrl.info.vDir = vSkillFireDir;
            ctrl.CalcRotationFromVector(vSkillFireDir);
            Vector3 add = vSkillFireDir.normalized * 1.5f;
            transform.position = Player.transform.position + add;
            transform.rotation = GetSkillRotation();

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
