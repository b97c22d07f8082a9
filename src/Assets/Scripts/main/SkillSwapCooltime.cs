/*
 * Cooldown overlay with one decimal: CoolDown shows a dark image and a countdown text, then hides
 * them and sets nState to 2 once the time has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillSwapCooltime : MonoBehaviour
{
	public enum SKILL_STATE
	{
		FIRED = 0,
		COOLING,
		RECHARGED,
	}

	public int nState = 2;
	
	[SerializeField]
	Image imgBlack;

	[SerializeField]
	Text txtTimer;

	Coroutine procCool;

	void Start()
	{
		nState = 2;
		imgBlack.enabled = false;
		txtTimer.enabled = false;
	}

	public void CoolDown(float _cooltime)
	{
		nState = 0;
		imgBlack.enabled = false;
		txtTimer.enabled = false;

		// During a countdown, further calls only set nState to 0 and hide the overlay.
		if (null == procCool) procCool = StartCoroutine(ProcCoolDown(_cooltime));
	}
		
	IEnumerator ProcCoolDown(float _cooltime)
	{
		float timer = 0f;
		float mtimer = _cooltime;

		imgBlack.enabled = true;
		txtTimer.enabled = true;
		while (timer < mtimer)
		{
			nState = 1;
			yield return null;
			timer += Time.deltaTime;
			// For example, 1.26 s left shows 1.3.
			txtTimer.text = string.Format("{0:0.0}", mtimer - timer);
		}
		nState = 2;
		imgBlack.enabled = false;
		txtTimer.enabled = false;

		procCool = null;
		yield break;
	}
}
