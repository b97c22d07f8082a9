/*
 * Pools five FireWall copies tied to this controller and Player, taking cost, level and cooldown
 * from the first. IsUsing is overridden to return false in every case.
 */
using UnityEngine;

public class FireWallCtrl : SkillCtrl {

	public override void Init() {
		
		pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireWall"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<FireWall>().Ctrl = this;
			pool[i].GetComponent<FireWall>().Player = Player;
		}

		cost = pool[0].GetComponent<FireWall>().nCost;
		level = pool[0].GetComponent<FireWall>().nLevel;
		fCoolTime = pool[0].GetComponent<FireWall>().fCoolTime;
	}

	public override bool IsUsing() {
		return false;
	}
}
