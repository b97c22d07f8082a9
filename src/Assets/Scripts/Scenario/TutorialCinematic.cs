/*
 * Plays a tutorial intro: after a 2 s pause it lowers the first tutobuilder wall by 6 units, sets
 * the player's state to 0, shows the BossHP bar and sets bBossActionBeforeBattle. Unlike the stage
 * cinematics, it does not freeze the player or pause monsters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialCinematic : BossCinematic
{
	public override void SetStopAction()
	{
		AppData.bBossStopAction  = true;
	}

	public override void ActionBeforeBattle()
	{
		// Sets bStopAction_After before the coroutine starts.
		bStopAction_After = true;
		BossHP.SetActive(false);

		StartCoroutine(ABB());
	}

	public override void ActionAfterBattle()
	{
		StartCoroutine(AAB());
	}

	IEnumerator ABB()
	{
		var wall = tutobuilder.DontAreas.Get(0);

		Player.transform.position = new Vector3(0.0f, -4f, 0.0f);
		Player.transform.rotation = Quaternion.Euler(0f, 0f, 90f);

		yield return new WaitForSeconds(2f);

		var start = (Vector2)wall.transform.position;
		wall.transform.position += new Vector3(0f, -6f, 0f);

		Player.GetComponent<PlayerCtrl>().info.nState             = 0;

		BossHP.SetActive(true);
		BossHP.GetComponent<BossHP>().ReCheck();

		AppData.bBossActionBeforeBattle = true;
	}

	IEnumerator AAB()
	{
		// Waits 1 s, then sets the after-battle flag with no dialogue.
		yield return new WaitForSeconds(1f);

		AppData.bBossActionAfterBattle = true;
	}
}
