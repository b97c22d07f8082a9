/*
 * Shows a boss group's combined health in one fill bar, refreshed every frame by a coroutine that
 * Init or ReCheck restarts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossHP : MonoBehaviour
{
	public Image imgHP;
	List<GameObject> liBosses = new List<GameObject>();
	Coroutine procCheck;

	public void Init(List<GameObject> _bosses)
	{
		liBosses = _bosses;
		gameObject.SetActive(true);
		ReCheck();
	}

	public void ReCheck()
	{
		if (null != procCheck)
		{
			StopCoroutine(procCheck);
		}
		procCheck = StartCoroutine(CheckHP());
	}

	IEnumerator CheckHP()
	{
		while (true)
		{
			float hp = 0f;
			float maxhp = 0f;
			for (int i = 0; i < liBosses.Count; i++)
			{
				// A destroyed boss leaves both sums, so the bar jumps: 30/100 and 50/100 give 0.4,
				// and 0.3 once the second is destroyed.
				if (liBosses[i])
				{
					MonsterBase mb = liBosses[i].GetComponent<MonsterBase>();
					hp += Mathf.Max(mb.info.fHP, 0f);
					maxhp += mb.info.fMaxHP;
				}
			}
			imgHP.fillAmount = maxhp > 0f ? hp / maxhp : 0f;
			yield return null;
		}
	}

	void OnDisable()
	{
		procCheck = null;
	}
}
