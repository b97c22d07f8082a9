/*
 * Casts chain lightning from the player through up to three nearby living monsters. Fire aims the
 * player, picks targets and charges MP only when at least one target exists. It then starts
 * ChainProc, which lights one ChainChild link per frame between consecutive targets, and
 * CheckDisposePoint, which ends the skill after a time based on the number of links. The player is
 * always targets[0], and ChainHitChild reads nCurrentCount, fDamageRatio and the ailment fields
 * from this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ChainLighting : SkillBaseCtrl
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
        List<GameObject> enemies = new List<GameObject>(GameObject.FindGameObjectsWithTag("Enemy"));
        // Entries are keyed by distance so the values come out nearest first. An enemy at exactly
        // the same distance as one already added is skipped.
        SortedDictionary<float, GameObject> nearby = new SortedDictionary<float, GameObject>();
        for (int i = 0; i < enemies.Count; i++)
        {
            float distance = Vector2.Distance(enemies[i].transform.position, this.Player.transform.position);
            if (9f >= distance && !nearby.ContainsKey(distance))
            {
                nearby.Add(distance, enemies[i]);
            }
        }
        List<GameObject> sorted = new List<GameObject>(nearby.Values);
        this.targets.Clear();
        this.targets.Add(this.Player);
        for (int j = 0; j < sorted.Count; j++)
        {
            GameObject target = sorted[j];
            if (target)
            {
                MonsterBase monster = target.GetComponent<MonsterBase>();
                // Targets are capped at nMaxCount + 1 entries: the player plus 3 monsters.
                // Monsters with HP of 0 or less are passed over so the next nearest one can take
                // the slot.
                if (monster && 0f < monster.info.fHP && this.targets.Count < this.nMaxCount + 1)
                {
                    this.targets.Add(target);
                    this.nCurrentCount++;
                }
            }
        }
        // Every link child starts hidden, and ChainProc reactivates only as many as there are
        // links. This means at least nMaxCount children are required.
        for (int k = 0; k < base.transform.childCount; k++)
        {
            base.transform.GetChild(k).gameObject.SetActive(false);
        }
        if (this.targets.Count > 1)
        {
            PlayerCtrl.PlayerInfo info = this.Player.GetComponent<PlayerCtrl>().info;
            info.nMP -= this.nCost;
            this.Player.GetComponent<PlayerCtrl>().info.bAtt = false;
            base.gameObject.GetComponent<CustomSoundSource>().Play(0);
        }
        base.StartCoroutine(this.ChainProc());
        base.StartCoroutine(this.CheckDisposePoint());
    }

    private IEnumerator ChainProc()
    {
        int idx = 0;
        // Link idx joins targets[idx] to targets[idx + 1]. With 4 targets, children 0, 1 and 2
        // light on three successive frames.
        while (this.targets.Count > 1 && idx < this.targets.Count - 1)
        {
            SoundManager.Instance.Play("sfx_skill_electric_ball+chain_01");
            GameObject chain = base.transform.GetChild(idx).gameObject;
            chain.SetActive(true);
            chain.GetComponent<ChainChild>().start = this.targets[idx];
            chain.GetComponent<ChainChild>().end = this.targets[idx + 1];
            chain.GetComponent<ChainChild>().Fire();
            idx++;
            yield return null;
        }
        yield break;
    }

    public override IEnumerator CheckDisposePoint()
    {
        float timer = 0f;
        // The skill lasts 0.45 s per link, so 4 targets give 1.35 s. With only the player in
        // targets this is 0, and the first check disposes at once.
        float mtimer = 0.45f * (float)(this.targets.Count - 1);
        for (;;)
        {
            if (timer >= mtimer)
            {
                this.SkillDispose();
                this.Player.GetComponent<PlayerCtrl>().Freeze(false);
                break;
            }
            if (this.targets.Count <= 1)
            {
                this.SkillDispose();
                this.Player.GetComponent<PlayerCtrl>().Freeze(false);
                break;
            }
            yield return null;
            timer += Time.deltaTime;
        }
        yield break;
    }

    public override void SkillDispose()
    {
        SoundManager.Instance.Stop("sfx_skill_electric_ball+chain_01");
        base.SkillDispose();
    }

    public int nCurrentCount;

    private List<GameObject> targets = new List<GameObject>();

    private int nMaxCount = 3;
}
