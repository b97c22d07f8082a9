/*
 * Builds a one-object pool of the Blink prefab, links it to this controller and Player, and takes
 * cost, level and cooldown from that single object.
 */
using UnityEngine;

public class BlinkCtrl : SkillCtrl {

	public override void Init() {
		pool.Init(1, Resources.Load<GameObject>("Prefabs/Skills/Common/Blink"), null);
		
		for (int i = 0; i < pool.Count; i ++) {
			pool[i].GetComponent<Blink>().Ctrl = this;
			pool[i].GetComponent<Blink>().Player = Player;
		}
		
		cost = pool[0].GetComponent<Blink>().nCost;
		level = pool[0].GetComponent<Blink>().nLevel;
		fCoolTime = pool[0].GetComponent<Blink>().fCoolTime;
	}
}
