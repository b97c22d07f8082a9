/*
 * Handles trigger contacts for a projectile. HitPoint targets take skill damage, times 1.5 on a
 * critical (20 becomes 30), with disposal handed to ProcessHit as a callback. Wall and RobyStone
 * contacts dispose it immediately.
 */
using UnityEngine;

public class TwiceAttackChild : SkillChildBase {

	void OnTriggerEnter2D(Collider2D collision) {
		
		if (collision.CompareTag("HitPoint")) {
			
			float fAdd = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
			bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);

			if (bCritical) {
				fAdd *= 1.5f;
			}

			collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, fAdd, ActionBeforeDispose, bCritical);
		}
		else if (collision.CompareTag("Wall")) {
			ActionBeforeDispose();
		}
		else if (collision.CompareTag("RobyStone")) {
			ActionBeforeDispose();
		}
		else if (collision.CompareTag("Stone")) {
			
			StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
			
			// The stone always runs CheckStateAndAction; the projectile is disposed only if
			// CheckBulletDispose returns true.
			if (stone.CheckBulletDispose()) {
				ActionBeforeDispose();
			}
			
			stone.CheckStateAndAction();
		}
	}
}
