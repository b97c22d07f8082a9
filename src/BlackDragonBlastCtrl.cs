using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlackDragonBlastCtrl : MonsterBulletBaseCtrl
{
	public GameObject Circle;
	public GameObject Blast;

	Coroutine procCheck;

	public override void ActionBeforeDispose ()
	{
		Pool.Free(gameObject);
	}

	public void Init()
	{
		Circle.SetActive(false);
		Blast.SetActive(false);
		
		StartCoroutine(Anim ());
	}

	IEnumerator Anim()
	{
		float timer = 0f;
		float mtimer = 0.10f;

		Circle.SetActive(true);
		SpriteRenderer sprCir = Circle.GetComponentInChildren<SpriteRenderer>();
		Color start = new Color (1f, 1f, 1f, 0f);
		Color end = new Color (1f, 1f, 1f, 1f);
		while(timer < mtimer)
		{
			sprCir.color = Color.Lerp(start, end, timer/mtimer);
			
			yield return null;
			timer += Time.deltaTime;
		}
		// The loop can end below full alpha, so snap to it.
		sprCir.color = end;

		Blast.SetActive(true);
		Blast.GetComponent<BoxCollider2D>().enabled = false;	// 초기에는 꺼두고 턱 뎁니다.
		Blast.GetComponent<BlackDragon_Blast>().Owner = Owner;	// 이것도 풀링하면 꼭 해주어야 합니다.
		procCheck = StartCoroutine(Check(Blast));

		float turm = 0.09f;
		// Lifetime equals clip length: a 1.0s clip gives 0.09s without hitbox, then 0.91s with it.
		float dur = Blast.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length - turm;

		yield return new WaitForSeconds(turm);
		Blast.GetComponent<BoxCollider2D>().enabled = true;	// 본 히트 박스는 이때 켜주세요

		yield return new WaitForSeconds(dur);
		// Check never ends on its own, so stop it before disposal.
		StopCoroutine(procCheck);

		ActionBeforeDispose();
	}

	IEnumerator Check(GameObject _blast)
	{
		Vector2 vDir = Vector2.right;
		while(true)
		{
			vDir = (Vector2)transform.right;	// right가 우측이 아니라 정면입니다.

			// 가장 가까이(즉 첫 번째) 닿는 벽 걸러냅니다.
			// front랑 접속되는 부분 길이 체크해서 길이 비례로 스케일 조정합니다.
			List<RaycastHit2D> hits = new List<RaycastHit2D>(Physics2D.RaycastAll(transform.position, vDir, 100));
			RaycastHit2D hit = hits.Find(delegate(RaycastHit2D col){
				return(col.collider.CompareTag("Wall") ||
				       col.collider.CompareTag("Stone"));
			});
			// With no Wall or Stone within 100 units, last scale stays.
			if(hit)			// 현재 블라스트의 길이는 6이다. 여기서 벽까지 비례해서 늘리는 식으로 나갑니다.
			{
				float ori = 6f;
				float des = hit.distance;
				// A wall 3 units away gives x scale 3/6 = 0.5.
				float mul = des/ori;
				Vector3 temp = _blast.transform.localScale;
				temp.x = mul;
				_blast.transform.localScale = temp;
			}

			yield return null;
		}
	}
}
