using UnityEngine;
using System;

/// <summary>
/// Pools AppData.nMaxBasicAttackCount copies of the strUsed prefab as TripleAttack skills, linked
/// to this controller and Player, and copies cost, level and cooldown from the first.
/// </summary>
public class TripleAttackCtrl : SkillCtrl {

	public override void Init() {
		
		// An empty strUsed leaves no path to load, so Init throws.
		if (string.IsNullOrEmpty(strUsed)) {
			throw new Exception("Empty Skill Name!");
		}
		
		pool.Init((int)AppData.nMaxBasicAttackCount, Resources.Load<GameObject>(string.Format("Prefabs/Skills/Common/{0}", strUsed)), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<TripleAttack>().Ctrl = this;
			pool[i].GetComponent<TripleAttack>().Player = Player;
		}

		cost = pool[0].GetComponent<TripleAttack>().nCost;
		level = pool[0].GetComponent<TripleAttack>().nLevel;
		fCoolTime = pool[0].GetComponent<TripleAttack>().fCoolTime;
	}
}
