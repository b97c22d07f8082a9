/*
 * Loops forever: after a random pause of 0 to 0.15 s, it pulses the white sprite's alpha over a
 * random 1 to 1.5 s, then starts again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CastlemgcClothSpark : MonoBehaviour
{
	SpriteRenderer spr;

	void Start()
	{
		spr = GetComponent<SpriteRenderer>();

		StartCoroutine(Spark());
	}

	IEnumerator Spark()
	{
		while (true)
		{
			float fWait = Random.Range(0f, 0.15f);
			float fTimer = 0f;
			float fMTimer = Random.Range(1.0f, 1.5f);

			float a = 0f;

			yield return new WaitForSeconds(fWait);
			while (fTimer < fMTimer)
			{
				float ratio = fTimer / fMTimer;
				// Abs of the sine over 0 to 360° gives two peaks: alpha is 1 at ratio 0.25 and
				// 0.75, and 0 at 0.5.
				a = Mathf.Abs(Mathf.Sin(360f * ratio * Mathf.Deg2Rad));
				spr.color = new Color(1f, 1f, 1f, a);
				yield return null;
				fTimer += Time.deltaTime;
			}
		}
	}

}
