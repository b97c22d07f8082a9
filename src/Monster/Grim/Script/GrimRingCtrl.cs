/*
 * A pooled ring hazard: Init restarts a coroutine that grows the ring from scale 0 to 9 over 2
 * seconds, then returns it to Pool. Stopping the earlier coroutine first keeps a reused ring from
 * running two scalers. HitPoint contacts take Owner's fAtt damage; PetsShield contacts do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrimRingCtrl : MonsterBulletBaseCtrl
{
	private Coroutine procChaser = null;

	public override void ActionBeforeDispose()
	{
		Pool.Free(gameObject);
	}

	public void Init()
	{
		if (procChaser != null)
		{
			StopCoroutine(procChaser);
		}

		procChaser = StartCoroutine(Scaler());
	}

	IEnumerator Scaler()
	{
		float timer = 0.0f;
		float mtimer = 2.0f;

		while(timer < mtimer)
		{
			yield return null;
			timer += Time.deltaTime;

			float scale = 9.0f * (timer / mtimer);
			transform.localScale = new Vector3(scale, scale, 1.0f);
		}

		procChaser = null;
		ActionBeforeDispose();
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("PetsShield"))
		{
		}
		else if (collision.CompareTag("HitPoint"))
		{
			collision.GetComponent<HitPoint>().ProcessHit(Owner, (float)Owner.GetComponent<MonsterBase>().info.fAtt);
		}
	}
}
