/*
 * Pools five FireBall prefab copies linked to this controller and Player, then reads cost, level
 * and cooldown from the first copy.
 */
using UnityEngine;

public class FireBallCtrl : SkillCtrl {

	public override void Init() {
		
		pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireBall"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<FireBall>().Ctrl = this;
			pool[i].GetComponent<FireBall>().Player = Player;
		}

		cost = pool[0].GetComponent<FireBall>().nCost;
		level = pool[0].GetComponent<FireBall>().nLevel;
		fCoolTime = pool[0].GetComponent<FireBall>().fCoolTime;
	}
}
