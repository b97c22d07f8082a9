/*
 * Pools five ChainLighting prefab copies under Prefabs/Skills/Lighting, linked to this controller
 * and Player, and reads cost, level and cooldown from the first copy.
 */
using UnityEngine;

public class ChainLightingCtrl : SkillCtrl {

	public override void Init() {
		
		pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Lighting/ChainLighting"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<ChainLighting>().Ctrl = this;
			pool[i].GetComponent<ChainLighting>().Player = Player;
		}

		cost = pool[0].GetComponent<ChainLighting>().nCost;
		level = pool[0].GetComponent<ChainLighting>().nLevel;
		fCoolTime = pool[0].GetComponent<ChainLighting>().fCoolTime;
	}
}
