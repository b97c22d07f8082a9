/*
 * Fires three parallel TripleAttackChild projectiles along the player's skill direction, spread
 * sideways by fixed offsets rotated into that direction. A zero direction or a reach of 0.5 or
 * less aborts without spending MP. Otherwise Fire spawns the children, subtracts nCost and starts
 * CheckDisposePoint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TripleAttack : SkillBaseCtrl {

	public GameObject oriUsed;

	public override void Fire() {

		PlayerCtrl p = Player.GetComponent<PlayerCtrl>();
		
		// Offsets relative to a rightward shot: a small step forward, then left, centre and right
		// by 0.15.
		Vector2[] newVec = new Vector2[3] {
			new Vector2(0.05f, 0.15f),
			new Vector2(0.05f, 0.00f),
			new Vector2(0.05f, -0.15f)
		};

		vSkillFireDir = p.info.vMoveDir;
		vSkillFireDir = p.GetSkillDir_2(vSkillFireDir);

		if (vSkillFireDir == Vector2.zero) {
			Release();
			Player.GetComponent<PlayerCtrl>().bUseSkill = false;
			SkillDispose();
			return;
		}
		
		p.info.vDir = vSkillFireDir;
		p.CalcRotationFromVector(p.info.vDir);
		
		transform.position = Player.transform.position;
		transform.rotation = GetSkillRotation();
		
		float fMaxDistance = p.GetMaxAttackDistance(vSkillFireDir);
		
		if (fMaxDistance <= 0.5f) {
			Release();
			Player.GetComponent<PlayerCtrl>().bUseSkill = false;
			SkillDispose();
			return;
		}
		
		if (ChildPool == null) {
			ChildPool = new ObjectPool();
			ChildPool.Init(3, oriUsed, null);
		}
		
		// Vector2.Angle is unsigned (0 to 180), so downward directions map to 360 minus it, giving
		// a full 0 to 360 angle from +x.
		float fAngle = (vSkillFireDir.y < 0) ? 360f - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir);
		fAngle *= Mathf.Deg2Rad;
		
		float fCosAngle = Mathf.Cos(fAngle);
		float fSinAngle = Mathf.Sin(fAngle);
		
		for (int i = 0; i < ChildPool.Count; i ++) {
			
			GameObject pUsedSkill = ChildPool.Alloc();
			
			if (pUsedSkill) {
				
				Vector2 newDir = vSkillFireDir;
				// Rotates the offset by that angle: for direction (0,1), 90 degrees, (0.05, 0.15)
				// becomes (-0.15, 0.05), across the flight line.
				float newDirX = fCosAngle * newVec[i].x - fSinAngle * newVec[i].y;
				float newDirY = fSinAngle * newVec[i].x + fCosAngle * newVec[i].y;
				
				pUsedSkill.GetComponent<TripleAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
				
				pUsedSkill.transform.position = transform.position + new Vector3(newDirX, newDirY, 0f);
				pUsedSkill.transform.rotation = transform.rotation;
				// Every child uses the unrotated direction, so all three fly parallel at 16.5
				// times its length.
				pUsedSkill.GetComponent<LinearMovable>().velocity = newDir * 16.5f;
				pUsedSkill.GetComponent<TripleAttackChild>().CheckDisposeDistance(fMaxDistance);
			}
		}
		
		PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
		info.nMP -= nCost;
		
		StartCoroutine(CheckDisposePoint());
	}
	
	/// <summary>
	/// Polls once per frame until IsAllChildDone is true, then releases the skill and clears
	/// bUseSkill.
	/// </summary>
	public override IEnumerator CheckDisposePoint() {

		while(true) {
		
			if (IsAllChildDone()) {
				Release();
				Player.GetComponent<PlayerCtrl>().bUseSkill = false;
				SkillDispose();
				break;
			}
			
			yield return null;
		}
	}
}
