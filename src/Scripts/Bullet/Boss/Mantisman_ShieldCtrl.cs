/*
 * A shield piece that frees itself 2 s after Init. A player who collides with it loses 1 HP and
 * plays the hit animation.
 */
using UnityEngine;
using System.Collections;

public class Mantisman_ShieldCtrl : MonsterBulletBaseCtrl
{
	public override void ActionBeforeDispose()
	{ 
		Pool.Free(gameObject);
	}

	public void Init()
	{
		StartCoroutine(Shield());
	}

	IEnumerator Shield()
	{
		yield return new WaitForSeconds(2f);
		ActionBeforeDispose();
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.collider.CompareTag("PetsShield"))
		{
			return;
		}

		if (collision.collider.CompareTag("Player") || collision.collider.CompareTag("Wall") || 
			collision.collider.CompareTag("Stone"))
		{
			GameObject go = collision.gameObject;
			// Of the matched tags, only Player takes damage.
			if (collision.collider.CompareTag("Player"))
			{
				PlayerCtrl.PlayerInfo info = go.GetComponent<PlayerCtrl>().info;
				info.fHP = info.fHP - 1.0f;
				go.GetComponent<PlayerCtrl>().HitAnim();
			} 
		} 
	}
}
