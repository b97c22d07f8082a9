/*
 * Cooldown overlay for a skill: CoolDown shows a dark image with a countdown in whole seconds.
 * When the time runs out it hides them, sets nState back to 2 and plays a ready sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillCooltime : MonoBehaviour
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
		txtTimer.text = string.Empty;
		Off();
	}

	public void CoolDown(float _cooltime)
	{
		nState = 0;
		Off();

		// A call during a countdown sets nState to 0 and hides the overlay, while the running
		// countdown continues with its first duration.
		if (null == procCool) procCool = StartCoroutine(ProcCoolDown(_cooltime));
	}

	public void On()
	{
		if (nState <= 1)
		{
			imgBlack.enabled = true;
			txtTimer.enabled = true;
		}
	}

	public void Off()
	{
		imgBlack.enabled = false;
		txtTimer.enabled = false;
	}

	IEnumerator ProcCoolDown(float _cooltime)
	{
		float timer = 0f;
		float mtimer = _cooltime;

		On();
		while (timer < mtimer)
		{
			nState = 1;
			yield return null;
			timer += Time.deltaTime;
			// The 00 format rounds, so 2.4 s left shows 02.
			txtTimer.text = string.Format("{0:00}", mtimer - timer);
		}
		nState = 2;
		Off();

		SoundManager.Instance.Play("sfx_stage_cooltime_on_01");
		procCool = null;
		yield break;
	}
}
