/*
 * Fires a ring of spinning wind projectiles around the player: Fire aims the player along the
 * adjusted skill direction and spawns every pooled child at evenly spaced angles around that aim.
 * The child pool is created on the first Fire and reused afterwards. Fire then starts
 * CheckDisposePoint, which polls every frame until all children report done and then frees them
 * and disposes the skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindCutter : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();

        // The aim starts from the player's movement direction and is then passed through
        // GetSkillDir, which may change it.
        vSkillFireDir = pc.info.vMoveDir;
        vSkillFireDir = pc.GetSkillDir(vSkillFireDir);

        pc.info.vDir = vSkillFireDir;
        pc.CalcRotationFromVector(vSkillFireDir);
        this.transform.position = Player.transform.position;
        this.transform.rotation = GetSkillRotation();

        // The pool is built only once, with 8 children from the prefab, so later casts reuse the
        // same objects.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(8, (GameObject)Resources.Load("Prefabs/Skills/Wind/W"), null);
        }

        // With 8 children the step is 360 / 8 = 45 degrees, so child i is rotated i * 45 degrees
        // from the aim.
        float fDegStep = 360f / ChildPool.Count;

        SoundManager.Instance.Play("sfx_skill_wind_cutter_01");

        for (int i = 0; i < ChildPool.Count; i++)
        {
            GameObject go = ChildPool.Alloc();
            float deg = fDegStep * i;
            Vector2 dir = Quaternion.Euler(0f, 0f, deg) * Player.GetComponent<PlayerCtrl>().info.vDir;
            // Vector2.Angle is unsigned (0 to 180), so directions below the x axis are mapped to
            // 360 minus it; for example (0,-1) gives 90, which becomes 270.
            float fDeg = (dir.y < 0f) ? 360f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);

            go.GetComponent<WindCutterChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            go.GetComponent<WindCutterChild>().CheckDisposeDistance(20f);
            go.transform.position = Player.transform.position;
            go.transform.rotation = Quaternion.Euler(0f, 0f, fDeg);
            // Each child travels at 10 units per second along its own ring direction.
            go.GetComponent<LinearMovable>().velocity = dir.normalized * 10f;

            go.GetComponent<WindCutterChild>().CheckDisposeDistance(20f);
            go.GetComponent<WindCutterChild>().Init();
        }

        pc.info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        StartCoroutine(CheckDisposePoint());
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // This check runs once per frame; the children are returned to the pool before the
            // skill disposes itself.
            if (IsAllChildDone() == true)
            {
                ChildPool.AllFree();
                SkillDispose();
            }

            yield return null;
        }
    }
}
