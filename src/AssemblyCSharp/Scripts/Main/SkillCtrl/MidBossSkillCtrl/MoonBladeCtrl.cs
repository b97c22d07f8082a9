/*
 * Pools five MoonBlade prefab copies linked to this controller and Player, then reads cost, level
 * and cooldown from the first copy.
 */
using UnityEngine;

public class MoonBladeCtrl : SkillCtrl {

	public override void Init() {

		pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Common/MoonBlade"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<MoonBlade>().Ctrl = this;
			pool[i].GetComponent<MoonBlade>().Player = Player;
		}

		cost = pool[0].GetComponent<MoonBlade>().nCost;
		level = pool[0].GetComponent<MoonBlade>().nLevel;
		fCoolTime = pool[0].GetComponent<MoonBlade>().fCoolTime;
	}
}
