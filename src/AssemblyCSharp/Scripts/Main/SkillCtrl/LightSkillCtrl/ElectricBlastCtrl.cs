/*
 * Pools five ElectricBlast prefab copies under Prefabs/Skills/Lighting, linked to this controller
 * and Player, and reads cost, level and cooldown from the first copy.
 */
using UnityEngine;

public class ElectricBlastCtrl : SkillCtrl {

	public override void Init() {
		
		pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Lighting/ElectricBlast"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<ElectricBlast>().Ctrl = this;
			pool[i].GetComponent<ElectricBlast>().Player = Player;
		}

		cost = pool[0].GetComponent<ElectricBlast>().nCost;
		level = pool[0].GetComponent<ElectricBlast>().nLevel;
		fCoolTime = pool[0].GetComponent<ElectricBlast>().fCoolTime;
	}
}
