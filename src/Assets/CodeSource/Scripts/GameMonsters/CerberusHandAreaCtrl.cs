/*
 * A pooled paw-strike marker placed by CerberusCtrl.HandAtt. Init shows the warning sprite, hides
 * the impact area and disables the collider. Before then fades the warning in while sliding the
 * linked hand from (0,30,0) down to this spot over 0.5 s. After 0.5 s more, the hand slides back,
 * the impact area and its particles start, and the collider turns on 0.1 s later. After 3 s the
 * marker frees itself back to its pool. While the collider is on, the trigger damages only
 * HitPoints whose Owner has a PlayerCtrl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CerberusHandAreaCtrl : MonsterBulletBaseCtrl
{
	public GameObject hand;
	public GameObject before;
	public GameObject area;

	public override void ActionBeforeDispose()
	{
		Pool.Free(gameObject);
	}
	
	public void Init()
	{
		before.SetActive(true);
		area.SetActive(false);

		GetComponent<PolygonCollider2D>().enabled = false;
		area.GetComponentInChildren<ParticleSystem>().Stop();

		StartCoroutine(Before());
	}

	IEnumerator Before()
	{
		float timer = 0;
		float mtimer = 0.5f;
		SpriteRenderer sprBefore = before.GetComponent<SpriteRenderer>();
		Vector3 start = new Vector3(0, 30, 0);
		Vector3 target = transform.position;
		Vector2 dir = Owner.GetComponent<CerberusCtrl>().vCenterHeadDir.normalized;
		// Turns the center head's aim into an angle from 0 to 360° measured from the right, since
		// Vector2.Angle alone returns only 0 to 180°. For example, straight down (0,-1) gives 360
		// − 90 = 270.
		float deg = (dir.y < 0) ? 360f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);

		hand.transform.rotation = Quaternion.Euler(0f, 0f, deg);
		transform.rotation = Quaternion.Euler(0f, 0f, deg);

		while (timer < mtimer)
		{	
			yield return null;
			timer += Time.deltaTime;
			sprBefore.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, timer / mtimer);
			hand.transform.position = Vector3.Lerp(start, target, timer / mtimer);
		}

		yield return new WaitForSeconds(0.5f);
		before.SetActive(false);
		StartCoroutine(BackHand(target, start));

		area.SetActive(true);
		area.GetComponentInChildren<ParticleSystem>().Play();
		yield return new WaitForSeconds(0.1f);
		GetComponent<PolygonCollider2D>().enabled = true;

		yield return new WaitForSeconds(3f);

		ActionBeforeDispose();
	}

	IEnumerator BackHand(Vector3 _start, Vector3 _end)
	{
		float timer = 0;
		float mtimer = 0.5f;

		while (timer < mtimer)
		{	
			yield return null;
			timer += Time.deltaTime;
			hand.transform.position = Vector3.Lerp(_start, _end, timer / mtimer);
		}

		SoundManager.Instance.Play("sfx_boss_08_foot_02");
		hand.transform.position = _end;
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("PetsShield"))
		{
		}
		else if (collision.CompareTag("HitPoint"))
		{
			GameObject hited = collision.gameObject;
			GameObject checker = hited.GetComponent<HitPoint>().Owner;

			if (checker.GetComponent<PlayerCtrl>())
			{
				hited.GetComponent<HitPoint>().ProcessHit(Owner, (float)Owner.GetComponent<MonsterBase>().info.fAtt);
			}
		}
	}
}
