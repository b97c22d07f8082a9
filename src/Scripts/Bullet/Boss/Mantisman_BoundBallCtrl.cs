/*
 * A spinning ball that lives for 10 s from Init. It bounces off walls and stones, and when it hits
 * a HitPoint it deals its owner's attack value and bounces away.
 */
using UnityEngine;
using System.Collections;

public class Mantisman_BoundBallCtrl : MonsterBulletBaseCtrl
{
	public override void ActionBeforeDispose()
	{ 
		Pool.Free(gameObject);
	}

	public void Init()
	{
		StartCoroutine(Rot());
		StartCoroutine(Bounce());
	}

	IEnumerator Rot()
	{
		while(gameObject.activeInHierarchy)
		{
			yield return null;
			// Angular velocity is set again each frame while the ball is active, so the spin rate
			// stays at 1800.
			GetComponent<Rigidbody2D>().angularVelocity = 1800f;
		}
	}

	IEnumerator Bounce()
	{
		yield return new WaitForSeconds(10f);
		ActionBeforeDispose();
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("PetsShield"))
		{
			return;
		}

		if (collision.CompareTag("HitPoint"))
		{
			// Damage is the owner's info.fAtt. The callback frees the ball and then reflects its
			// velocity.
			collision.GetComponent<HitPoint>().ProcessHit(Owner, (float)Owner.GetComponent<MonsterBase>().info.fAtt,
				() =>
				{
					ActionBeforeDispose();
					Vector2 oridir = (Vector2)(collision.transform.position - transform.position).normalized;
					Vector2 normal2d = AppData.GetNormal2D_AtoB(collision.transform.position, transform.position);
					GetComponent<LinearMovable>().velocity = Vector2.Reflect(oridir, normal2d) * 10f;
				});
		}
		else if(collision.CompareTag("Wall") || collision.CompareTag("Stone"))
		{
			// The incoming direction is taken from the ball toward the collider's position and
			// reflected about the computed normal, then set to speed 10.
			Vector2 oridir = (Vector2)(collision.transform.position - transform.position).normalized;
			Vector2 normal2d = AppData.GetNormal2D_AtoB(collision.transform.position, transform.position);
			GetComponent<LinearMovable>().velocity = Vector2.Reflect(oridir, normal2d) * 10f;
		} 
	}
}
