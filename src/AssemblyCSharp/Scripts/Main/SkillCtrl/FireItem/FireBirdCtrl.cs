/*
 * Pools five FireBird prefab copies linked to this controller and Player, then reads cost, level
 * and cooldown from the first copy.
 */
using UnityEngine;

public class FireBirdCtrl : SkillCtrl {

	public override void Init() {
		
		pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireBird"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<FireBird>().Ctrl = this;
			pool[i].GetComponent<FireBird>().Player = Player;
		}

		cost = pool[0].GetComponent<FireBird>().nCost;
		level = pool[0].GetComponent<FireBird>().nLevel;
		fCoolTime = pool[0].GetComponent<FireBird>().fCoolTime;
	}
}
