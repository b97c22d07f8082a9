/*
 * Pools AppData.nMaxBasicAttackCount FourthAttack copies of the prefab named by strUsed, tied to
 * this controller and Player, and reads cost, level and cooldown from the first.
 */
using UnityEngine;
using System;

public class FourthAttackCtrl : SkillCtrl {

	public override void Init() {
		
		// The path is built from strUsed, so an empty name throws before loading.
		if (string.IsNullOrEmpty(strUsed)) {
			throw new Exception("Empty Skill Name!");
		}
		
		pool.Init((int)AppData.nMaxBasicAttackCount, Resources.Load<GameObject>(string.Format("Prefabs/Skills/Common/{0}", strUsed)), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<FourthAttack>().Ctrl = this;
			pool[i].GetComponent<FourthAttack>().Player = Player;
		}
		
		cost = pool[0].GetComponent<FourthAttack>().nCost;
		level = pool[0].GetComponent<FourthAttack>().nLevel;
		fCoolTime = pool[0].GetComponent<FourthAttack>().fCoolTime;
	}
}
