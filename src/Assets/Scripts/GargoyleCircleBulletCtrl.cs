/*
 * Runs a pooled enemy bullet that ignores shields, waits on a hit or a wall or stone contact, then
 * moves off in a random direction and returns itself to its pool 3 seconds later.
 */
using System;
using System.Collections;
using UnityEngine;

// Gargoyle Circle
public class GargoyleCircleBulletCtrl : MonsterBulletBaseCtrl
{
	private Coroutine procLife;

	public override void ActionBeforeDispose()
	{
		// Clearing the handle first lets the next contact after reuse from the pool start a fresh
		// lifetime.
		this.procLife = null;
		Pool.Free(this.gameObject);
	}

	IEnumerator Life()
    {
		yield return new WaitForSeconds(3.0f);
		ActionBeforeDispose();
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
        if (collision.CompareTag("PetsShield"))
        {
        }
        else if (collision.CompareTag("HitPoint"))
		{
			// The callback passed to ProcessHit applies the same bounce as a wall contact.
			collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, () => 
			{
				// Only the first contact starts the 3-second lifetime; later contacts just pick a
				// new direction.
				if (null == this.procLife)
					this.procLife = StartCoroutine(Life());
				// A random angle from 0 to 360 degrees applied to the right vector gives the
				// direction, with speed 2.4 × 3.2 = 7.68.
				GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360.0f)) * Vector2.right) * 2.4f * 3.2f;
			}, false);
		}
		else if (collision.CompareTag("Wall") || collision.CompareTag("Stone"))
		{
			if (null == this.procLife)
				this.procLife = StartCoroutine(Life());
			GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360.0f)) * Vector2.right) * 2.4f * 3.2f;
		}
    }
}
