/*
 * Plays this stage's boss intro and outro as coroutines and reports progress through AppData
 * flags. ActionBeforeBattle holds the player, hides the first boss HP bar and cancels every active
 * monster's states, then starts ABB. ABB stages the player and camera and plays three boss lines
 * plus a player reply only when AppData.bBossAction is set. It then shows StartFont, lowers the
 * first DontAreas wall and releases everyone. ActionAfterBattle starts AAB, which can play a
 * closing line, and each coroutine sets its flag only as its final step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class Stage8Cinematic : BossCinematic
{
	/// <summary>
	/// Only sets the shared AppData.bBossStopAction flag; nothing in this class clears it.
	/// </summary>
	public override void SetStopAction()
	{
		AppData.bBossStopAction  = true;
	}

	/// <summary>
	/// Runs synchronously before the coroutine starts, so the player and monsters are held from the
	/// same frame the intro begins.
	/// </summary>
	public override void ActionBeforeBattle()
	{
		BossHPs[0].SetActive(false);

		Player.GetComponent<PlayerCtrl>().info.nState             = 32;
		Player.GetComponent<PlayerCtrl>().info.fRunSpeed          = 0.0f;

		// The first boss is held at state -1 here; ABB returns it to 0 once the intro ends.
		Monsters[0].GetComponent<MonsterBase>().info.nState       = -1;

		// Null and inactive entries are skipped; ABB uses the same filter for ResumeAllState, so
		// exactly the monsters paused here are resumed.
		main.Monsters.ForEach(m => {
			if(m != null && m.activeSelf){
				m.GetComponent<MonsterBase>().CancelAllState();
			}
		});

		StartCoroutine(ABB());
	}

	public override void ActionAfterBattle()
	{
		StartCoroutine(AAB());
	}

	IEnumerator ABB()
	{
		// Fetched before either branch because both move this wall once the start banner is gone.
		var wall = builder.DontAreas.Get(0);

		// Both branches place the player at y = -2.95 (here -3.15 + 0.2), but this one passes 6.5
		// to Stop rather than 3.5 and adds the dialogue.
		if(AppData.bBossAction){
			Player.GetComponent<PlayerCtrl>().info.fRunSpeed          = 0.0f;
			Player.GetComponent<PlayerCtrl>().Freeze(true);

			Player.transform.position = new Vector3(0.0f, -3.15f+0.2f, 0.0f);
			Player.transform.rotation = Quaternion.Euler(0f, 0f, 90f);

			Camera.main.GetComponent<CamCtrl>().Stop(Vector3.zero, 6.5f);
			yield return new WaitForSeconds(2f);

			// Needs at least three BossTolk children under the first monster; with fewer, tolks[2]
			// throws IndexOutOfRangeException and the coroutine stops before any flag is set.
			var tolks = Monsters[0].GetComponentsInChildren<BossTolk> ();
			tolks[0].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment1"), 1.5f);
			tolks[1].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment2"), 1.5f);
			tolks[2].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment3"), 1.5f);
			// The wait matches the 1.5 passed to each Tolk call, so the player's reply starts
			// after the three boss lines.
			yield return new WaitForSeconds(1.5f);

			Player.GetComponentInChildren<BossTolk> ().Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Player_Ment1"), 1.5f);
			yield return new WaitForSeconds(1.5f);

			// The camera move and the following wait both use 1.5, so the move has run its full
			// time before the banner appears.
			Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f);
			yield return new WaitForSeconds(1.5f);

			StartFont.SetActive(true);
			StartFont.GetComponent<UIColorAction>().Play(true);
			yield return new WaitForSeconds(1f);
			StartFont.SetActive(false);

			var start = (Vector2)wall.transform.position;
			// Shifts the wall 6 units down; a wall at y = 3 ends at y = -3.
			wall.transform.position += new Vector3(0f, -6f, 0f);

			Player.GetComponent<PlayerCtrl>().info.nState             = 0;
			// Restores the run speed zeroed in ActionBeforeBattle from fDefaultModeSpeed.
			Player.GetComponent<PlayerCtrl>().info.fRunSpeed          = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
			Player.GetComponent<PlayerCtrl>().Freeze(false);

			Monsters[0].GetComponent<MonsterBase>().info.nState              = 0;

			main.Monsters.ForEach(m => {
				if(m != null && m.activeSelf){
					m.GetComponent<MonsterBase>().ResumeAllState();
				}
			});

			BossHPs[0].SetActive(true);
			BossHPs[0].GetComponent<BossHP>().ReCheck();

			// Set last, so it only becomes true after the player, monsters and HP bar are all
			// restored.
			AppData.bBossActionBeforeBattle = true;
		}else{
			// Same steps as above without any dialogue, so this path takes 4.5 s instead of 7.5 s.
			Player.GetComponent<PlayerCtrl>().info.fRunSpeed          = 0.0f;
			Player.GetComponent<PlayerCtrl>().Freeze(true);

			Player.transform.position = new Vector3(0.0f, -2.95f, 0.0f);
			Player.transform.rotation = Quaternion.Euler(0f, 0f, 90f);

			Camera.main.GetComponent<CamCtrl>().Stop(Vector3.zero, 3.5f);
			yield return new WaitForSeconds(2f);

			Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f);
			yield return new WaitForSeconds(1.5f);

			StartFont.SetActive(true);
			StartFont.GetComponent<UIColorAction>().Play(true);
			yield return new WaitForSeconds(1f);
			StartFont.SetActive(false);

			var start = (Vector2)wall.transform.position;
			wall.transform.position += new Vector3(0f, -6f, 0f);

			Player.GetComponent<PlayerCtrl>().info.nState             = 0;
			Player.GetComponent<PlayerCtrl>().info.fRunSpeed          = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
			Player.GetComponent<PlayerCtrl>().Freeze(false);

			Monsters[0].GetComponent<MonsterBase>().info.nState              = 0;

			main.Monsters.ForEach(m => {
				if(m != null && m.activeSelf){
					m.GetComponent<MonsterBase>().ResumeAllState();
				}
			});

			BossHPs[0].SetActive(true);
			BossHPs[0].GetComponent<BossHP>().ReCheck();

			AppData.bBossActionBeforeBattle = true;
		}
	}

	IEnumerator AAB()
	{
		// A 1 s pause before any closing line.
		yield return new WaitForSeconds(1f);

		if(AppData.bBossAction){
			var tolks = Monsters[0].GetComponentsInChildren<BossTolk> ();
			tolks[0].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment4"), 1.5f);
			tolks[1].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment4"), 1.5f);
			tolks[2].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment4"), 1.5f);
			yield return new WaitForSeconds(1.5f);
		}

		// Set whether or not the dialogue played.
		AppData.bBossActionAfterBattle = true;
	}
}
