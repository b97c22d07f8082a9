/*
 * Pools AppData.nMaxBasicAttackCount BoneAttack copies of the prefab named by strUsed, each linked
 * to this controller and Player; cost, level and cooldown come from the first.
 */
using UnityEngine;
using System;

public class BoneAttackCtrl : SkillCtrl {

	public override void Init() {
		
		// The prefab path is built from strUsed, so an empty name stops Init here.
		if (string.IsNullOrEmpty(strUsed)) {
			throw new Exception("Empty Skill Name!");
		}
		
		pool.Init((int)AppData.nMaxBasicAttackCount, Resources.Load<GameObject>(string.Format("Prefabs/Skills/Common/{0}", strUsed)), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<BoneAttack>().Ctrl = this;
			pool[i].GetComponent<BoneAttack>().Player = Player;
		}
		
		cost = pool[0].GetComponent<BoneAttack>().nCost;
		level = pool[0].GetComponent<BoneAttack>().nLevel;
		fCoolTime = pool[0].GetComponent<BoneAttack>().fCoolTime;
	}
}
