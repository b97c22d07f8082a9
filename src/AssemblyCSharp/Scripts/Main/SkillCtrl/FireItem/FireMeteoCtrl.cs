/*
 * Pools five Meteo prefab copies as FireMeteo skills linked to this controller and Player, then
 * reads cost, level and cooldown from the first copy.
 */
using UnityEngine;

public class FireMeteoCtrl : SkillCtrl {

	public override void Init() {
		
		pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/Meteo"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<FireMeteo>().Ctrl = this;
			pool[i].GetComponent<FireMeteo>().Player = Player;
		}

		cost = pool[0].GetComponent<FireMeteo>().nCost;
		level = pool[0].GetComponent<FireMeteo>().nLevel;
		fCoolTime = pool[0].GetComponent<FireMeteo>().fCoolTime;
	}
}
