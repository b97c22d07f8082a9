/*
 * Pools five ElectricShower prefab copies under Prefabs/Skills/Lighting, linked to this controller
 * and Player, and reads cost, level and cooldown from the first copy.
 */
using UnityEngine;

public class ElectricShowerCtrl : SkillCtrl {

	public override void Init() {
		
		pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Lighting/ElectricShower"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<ElectricShower>().Ctrl = this;
			pool[i].GetComponent<ElectricShower>().Player = Player;
		}

		cost = pool[0].GetComponent<ElectricShower>().nCost;
		level = pool[0].GetComponent<ElectricShower>().nLevel;
		fCoolTime = pool[0].GetComponent<ElectricShower>().fCoolTime;
	}
}
