/*
 * Plays this stage's boss intro and outro as coroutines, using the same before/after pattern and
 * AppData flags as the other boss cinematics. Unlike Stage8, ABB has no AppData.bBossAction branch
 * and moves no wall. It always places the player and the first monster facing each other and plays
 * one player line then one boss line. It then pans to the player, shows StartFont and releases
 * everything. AAB plays one closing boss line and then sets bBossActionAfterBattle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class Stage9Cinematic : BossCinematic
{
	public override void SetStopAction()
	{
		AppData.bBossStopAction  = true;
	}

	public override void ActionBeforeBattle()
	{
		BossHPs[0].SetActive(false);

		Player.GetComponent<PlayerCtrl>().info.nState             = 32;
		Player.GetComponent<PlayerCtrl>().info.fRunSpeed          = 0.0f;

		// The boss is held at -1 until ABB resets it to 0.
		Monsters[0].GetComponent<MonsterBase>().info.nState       = -1;
		
		// Skips null and inactive monsters; ABB resumes with the same filter.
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
		Player.GetComponent<PlayerCtrl>().info.fRunSpeed          = 0.0f;
		Player.GetComponent<PlayerCtrl>().Freeze(true);

		Player.transform.position = new Vector3(0.0f, -2.85f, 0.0f);
		Player.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
		// Placed at y = 2.69, opposite the player at y = -2.85, with rotations of -90 and 90
		// degrees.
		Monsters[0].transform.position = new Vector3(0.0f, 2.69f, 0.0f);
		Monsters[0].transform.rotation = Quaternion.Euler(0f, 0f, -90f);

		Camera.main.GetComponent<CamCtrl>().Stop(Vector3.zero, 6.5f);
		yield return new WaitForSeconds(2f);

		Player.GetComponentInChildren<BossTolk> ().Tolk(LocalizedDiscription.GetDiscript("disc_Balrog_Player_Ment1"), 1.5f);
		yield return new WaitForSeconds(1.5f);

		// Starts only after the player's 1.5 s line, so the two lines do not overlap.
		Monsters[0].GetComponentInChildren<BossTolk> ().Tolk(LocalizedDiscription.GetDiscript("disc_Balrog_Ment1"), 1.5f);
		yield return new WaitForSeconds(1.5f);

		Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f);
		yield return new WaitForSeconds(1.5f);

		StartFont.SetActive(true);
		StartFont.GetComponent<UIColorAction>().Play(true);
		yield return new WaitForSeconds(1f);
		StartFont.SetActive(false);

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

		// Raised only after the 7.5 s of waits above have all passed.
		AppData.bBossActionBeforeBattle = true;
	}

	IEnumerator AAB()
	{
		// A shorter delay than Stage8's 1 s before the closing line.
		yield return new WaitForSeconds(0.5f);

		Monsters[0].GetComponentInChildren<BossTolk> ().Tolk(LocalizedDiscription.GetDiscript("disc_Balrog_Ment2"), 1.5f);
		yield return new WaitForSeconds(1.5f);

		AppData.bBossActionAfterBattle = true;
	}
}
