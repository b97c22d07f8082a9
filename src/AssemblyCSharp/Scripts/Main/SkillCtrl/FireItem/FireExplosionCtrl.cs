/*
 * Pools five FireExplosion copies tied to this controller and Player, copying cost, level and
 * cooldown from the first. IsUsing is overridden to report false in every case.
 */
using UnityEngine;

public class FireExplosionCtrl : SkillCtrl {

	public override void Init() {
		
		pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireExplosion"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<FireExplosion>().Ctrl = this;
			pool[i].GetComponent<FireExplosion>().Player = Player;
		}

		cost = pool[0].GetComponent<FireExplosion>().nCost;
		level = pool[0].GetComponent<FireExplosion>().nLevel;
		fCoolTime = pool[0].GetComponent<FireExplosion>().fCoolTime;
	}

	public override bool IsUsing() {
		return false;
	}
}
