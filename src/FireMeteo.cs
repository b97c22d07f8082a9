/*
 * Launches seven meteors from the player in a fixed fan, each after a random delay. Fire aims the
 * player and builds the meteor pool on the first cast. It resets each meteor's rotation and delay
 * and charges MP. It then starts SubProc to launch the meteors and CheckDisposePoint to free the
 * pool once every meteor is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class FireMeteo : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl playerCtrl = this.Player.GetComponent<PlayerCtrl>();
        this.vSkillFireDir = playerCtrl.info.vMoveDir;
        this.vSkillFireDir = playerCtrl.GetSkillDir(this.vSkillFireDir);
        playerCtrl.info.vDir = this.vSkillFireDir;
        playerCtrl.CalcRotationFromVector(this.vSkillFireDir);
        base.transform.position = this.Player.transform.position;
        base.transform.rotation = base.GetSkillRotation();
        if (this.ChildPool == null)
        {
            this.ChildPool = new ObjectPool();
            this.ChildPool.Init(7, Resources.Load<GameObject>("Prefabs/Skills/Fire/M"), null);
        }
        for (int i = 0; i < this.ChildPool.Count; i++)
        {
            this.ChildPool.Get(i).transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            // The delays are waited in sequence, so the volley can last up to 7 x 0.5 = 3.5 s.
            this.timer[i] = UnityEngine.Random.Range(0f, 0.5f);
        }
        PlayerCtrl.PlayerInfo info = this.Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= this.nCost;
        this.Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        base.StartCoroutine(this.SubProc());
        base.StartCoroutine(this.CheckDisposePoint());
    }

    private IEnumerator SubProc()
    {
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
            GameObject child = this.ChildPool.Alloc();
            if (child)
            {
                // Meteors are 15 degrees apart: slot 0 at -45, slot 3 straight ahead and slot 6 at
                // 45. The shuffle changes only the order.
                int angle = -45 + 15 * useidx;
                Vector2 dir = (Quaternion.Euler(0f, 0f, (float)angle) * this.vSkillFireDir).normalized;
                child.GetComponent<MeteoChild>().SetParentInfo(this.Player, this.ChildPool, this, this.Ctrl);
                child.transform.position = base.transform.position;
                // Meteors fly at 30 units per second and are disposed after 20 units, about two
                // thirds of a second of flight.
                child.GetComponent<LinearMovable>().velocity = dir * 30f;
                child.GetComponent<MeteoChild>().CheckDisposeDistance(20f);
            }
            tmpidx++;
        }
        yield break;
    }

    public override IEnumerator CheckDisposePoint()
    {
        for (;;)
        {
            // This is checked every frame, so disposal follows the last meteor's end within one
            // frame.
            if (this.IsAllChildDone())
            {
                this.ChildPool.AllFree();
                this.SkillDispose();
            }
            yield return null;
        }
    }

    private float[] timer = new float[7];
}
