/*
 * Pools five FireBolt prefab copies linked to this controller and Player, then reads cost, level
 * and cooldown from the first copy.
 */
using UnityEngine;

public class FireBoltCtrl : SkillCtrl {

	public override void Init() {
		
		pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireBolt"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<FireBolt>().Ctrl = this;
			pool[i].GetComponent<FireBolt>().Player = Player;
		}

		cost = pool[0].GetComponent<FireBolt>().nCost;
		level = pool[0].GetComponent<FireBolt>().nLevel;
		fCoolTime = pool[0].GetComponent<FireBolt>().fCoolTime;
	}
}
