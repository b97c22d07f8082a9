/*
 * Fires a fan of fifteen electric bolts from the player in a random order. Fire starts Anim and
 * charges MP. Anim aims the player, fades the spr sprite, builds the bolt pool once and gives each
 * slot a random delay. It then starts SubProc to launch the bolts and CheckDisposePoint to wait
 * for them. The timer array and the pool are both indexed by slot, so their sizes must match (15).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ElectricShower : SkillBaseCtrl
{
    public override void Fire()
    {
        base.StartCoroutine(this.Anim());
        PlayerCtrl.PlayerInfo info = this.Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= this.nCost;
        this.Player.GetComponent<PlayerCtrl>().info.bAtt = false;
    }

    private IEnumerator SprAnim()
    {
        SpriteRenderer spr = base.transform.Find("spr").gameObject.GetComponent<SpriteRenderer>();
        Color start = new Color(1f, 1f, 1f, 0f);
        Color end = new Color(1f, 1f, 1f, 1f);
        float timer = 0f;
        float mtimer = 0.1f;
        // The sprite fades in over 0.1 s, then out over 1.5 s, and ends fully transparent.
        while (timer < mtimer)
        {
            spr.color = Color.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0f;
        mtimer = 1.5f;
        while (timer < mtimer)
        {
            spr.color = Color.Lerp(end, start, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        spr.color = start;
        yield break;
    }

    private IEnumerator Anim()
    {
        PlayerCtrl ctrl = this.Player.GetComponent<PlayerCtrl>();
        this.vSkillFireDir = ctrl.info.vMoveDir;
        this.vSkillFireDir = ctrl.GetSkillDir(this.vSkillFireDir);
        ctrl.info.vDir = this.vSkillFireDir;
        ctrl.CalcRotationFromVector(this.vSkillFireDir);
        base.transform.position = this.Player.transform.position;
        base.transform.rotation = base.GetSkillRotation();
        base.StartCoroutine(this.SprAnim());
        yield return new WaitForSeconds(0.1f);
        // The pool is created on the first cast only and reused on later casts of the same skill
        // object.
        if (this.ChildPool == null)
        {
            this.ChildPool = new ObjectPool();
            this.ChildPool.Init(15, Resources.Load<GameObject>("Prefabs/Skills/Lighting/E"), null);
        }
        for (int i = 0; i < this.ChildPool.Count; i++)
        {
            // SubProc waits these delays one after another, so the whole volley can take up to 15
            // x 0.1 = 1.5 s.
            this.timer[i] = UnityEngine.Random.Range(0f, 0.1f);
        }
        base.StartCoroutine(this.SubProc());
        base.StartCoroutine(this.CheckDisposePoint());
        yield break;
    }

    private IEnumerator SubProc()
    {
        PlayerCtrl ctrl = this.Player.GetComponent<PlayerCtrl>();
        List<int> indices = new List<int>();
        for (int i = 0; i < this.timer.Length; i++)
        {
            indices.Add(i);
        }
        int tmpidx = 0;
        AppData.RandomShuffle.ShuffleList<int>(ref indices);
        this.Player.GetComponent<PlayerCtrl>().info.bMove = false;
        while (tmpidx < this.timer.Length)
        {
            int useidx = indices[tmpidx];
            yield return new WaitForSeconds(this.timer[useidx]);
            // Bolts are 6 degrees apart, from -45 (slot 0) to 39 (slot 14), so the fan is not
            // centred on the aim. The shuffle changes only the firing order, not the directions.
            int angle = -45 + 6 * useidx;
            Vector2 dir = (Quaternion.Euler(0f, 0f, (float)angle) * this.vSkillFireDir).normalized;
            float deg = 0f;
            // This is the same heading conversion as in ChainChild: Vector2.Angle is unsigned, so
            // downward directions become 360 minus the angle.
            if (dir.y > 0f)
            {
                deg = Vector2.Angle(dir, Vector2.right);
            }
            else
            {
                deg = 360f - Vector2.Angle(dir, Vector2.right);
            }
            GameObject child = this.ChildPool.Alloc(useidx, false);
            if (child)
            {
                child.GetComponent<CustomSoundSource>().Play(0);
                child.GetComponent<ElectricShowerChild>().SetParentInfo(this.Player, this.ChildPool, this, this.Ctrl);
                child.transform.rotation = Quaternion.Euler(0f, 0f, deg);
                child.transform.position = this.Player.transform.position;
                // Each bolt flies at 20 units per second and is disposed after 20 units, which is
                // about one second.
                child.transform.GetComponent<LinearMovable>().velocity = dir * 20f;
                child.GetComponent<ElectricShowerChild>().CheckDisposeDistance(20f);
                child.GetComponent<ElectricShowerChild>().Init();
            }
            tmpidx++;
        }
        yield break;
    }

    public override IEnumerator CheckDisposePoint()
    {
        PlayerCtrl ctrl = this.Player.GetComponent<PlayerCtrl>();
        for (;;)
        {
            // The skill object tracks the player until every bolt is done.
            base.transform.position = this.Player.transform.position;
            if (this.IsAllChildDone())
            {
                break;
            }
            yield return null;
        }
        this.ChildPool.AllFree();
        this.SkillDispose();
        yield break;
    }

    private float[] timer = new float[15];
}
