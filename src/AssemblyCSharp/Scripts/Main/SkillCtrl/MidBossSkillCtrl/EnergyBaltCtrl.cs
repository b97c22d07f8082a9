/*
 * Pools AppData.nMaxBasicAttackCount EnergyBalt prefab copies tied to this controller and Player,
 * then reads cost, level and cooldown from the first copy.
 */
using UnityEngine;

public class EnergyBaltCtrl : SkillCtrl {

	public override void Init() {
		
		pool.Init((int)AppData.nMaxBasicAttackCount, Resources.Load<GameObject>("Prefabs/Skills/Common/EnergyBalt"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<EnergyBalt>().Ctrl = this;
			pool[i].GetComponent<EnergyBalt>().Player = Player;
		}

		cost = pool[0].GetComponent<EnergyBalt>().nCost;
		level = pool[0].GetComponent<EnergyBalt>().nLevel;
		fCoolTime = pool[0].GetComponent<EnergyBalt>().fCoolTime;
	}
}
