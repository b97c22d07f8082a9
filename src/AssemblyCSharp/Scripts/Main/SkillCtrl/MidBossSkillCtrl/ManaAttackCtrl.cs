/*
 * Pools AppData.nMaxBasicAttackCount ManaAttack copies of the strUsed prefab, each linked to this
 * controller and Player, and reads cost, level and cooldown from copy zero.
 */
using UnityEngine;
using System;

public class ManaAttackCtrl : SkillCtrl {

	public override void Init() {
		
		// An empty strUsed would leave no prefab name, so Init stops here.
		if (string.IsNullOrEmpty(strUsed)) {
			throw new Exception("Empty Skill Name!");
		}
		
		pool.Init((int)AppData.nMaxBasicAttackCount, Resources.Load<GameObject>(string.Format("Prefabs/Skills/Common/{0}", strUsed)), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<ManaAttack>().Ctrl = this;
			pool[i].GetComponent<ManaAttack>().Player = Player;
		}
		
		cost = pool[0].GetComponent<ManaAttack>().nCost;
		level = pool[0].GetComponent<ManaAttack>().nLevel;
		fCoolTime = pool[0].GetComponent<ManaAttack>().fCoolTime;
	}
}
