/*
 * Loads the Prefabs/Skills/Common prefab named by strUsed, pools AppData.nMaxBasicAttackCount
 * PoseidonAttack copies linked to this controller and Player, and reads cost, level and cooldown
 * from copy zero.
 */
using UnityEngine;
using System;

public class PoseidonAttackCtrl : SkillCtrl {

	public override void Init() {
		
		// Init throws first, since an empty strUsed names no prefab.
		if (string.IsNullOrEmpty(strUsed)) {
			throw new Exception("Empty Skill Name!");
		}
		
		pool.Init((int)AppData.nMaxBasicAttackCount, Resources.Load<GameObject>(string.Format("Prefabs/Skills/Common/{0}", strUsed)), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<PoseidonAttack>().Ctrl = this;
			pool[i].GetComponent<PoseidonAttack>().Player = Player;
		}
		
		cost = pool[0].GetComponent<PoseidonAttack>().nCost;
		level = pool[0].GetComponent<PoseidonAttack>().nLevel;
		fCoolTime = pool[0].GetComponent<PoseidonAttack>().fCoolTime;
	}
}
