/*
 * Fills the pool with AppData.nMaxBasicAttackCount BasicAttack prefab copies, links each to this
 * controller and Player, then copies cost, level and cooldown from the first copy.
 */
using UnityEngine;

public class BaseAttackCtrl : SkillCtrl {
	
	public override void Init() {
		pool.Init((int)AppData.nMaxBasicAttackCount, Resources.Load<GameObject>("Prefabs/Skills/Common/BasicAttack"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<BasicAttack>().Ctrl = this;
			pool[i].GetComponent<BasicAttack>().Player = Player;
		}
		
		cost = pool[0].GetComponent<BasicAttack>().nCost;
		level = pool[0].GetComponent<BasicAttack>().nLevel;
		fCoolTime = pool[0].GetComponent<BasicAttack>().fCoolTime;
	}
}
