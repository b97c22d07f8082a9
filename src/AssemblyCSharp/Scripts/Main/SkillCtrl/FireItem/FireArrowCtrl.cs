/*
 * Pools five FireBow prefab copies as FireArrow skills tied to this controller and Player, then
 * reads cost, level and cooldown from the first copy.
 */
using UnityEngine;

public class FireArrowCtrl : SkillCtrl {

	public override void Init() {
		
		pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireBow"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<FireArrow>().Ctrl = this;
			pool[i].GetComponent<FireArrow>().Player = Player;
		}

		cost = pool[0].GetComponent<FireArrow>().nCost;
		level = pool[0].GetComponent<FireArrow>().nLevel;
		fCoolTime = pool[0].GetComponent<FireArrow>().fCoolTime;
	}
}
