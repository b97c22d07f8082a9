/*
 * Abstract base for boss cinematics: subclasses implement the before-battle and after-battle
 * actions. The scene hands in the player, monsters and HP bars through one of two SetActors
 * overloads, one for the main stage and one for the tutorial. FadeAction uses the loading image
 * that Start finds under the scene's Canvas, so it needs Start to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BossCinematic : MonoBehaviour
{
	public bool bStopAction_After = false;

	public bool bNoTalkAndCinematic = false;

	protected GameObject FadeActor;

	protected GameObject Player;
	protected GameObject[] Monsters;

	protected GameObject StartFont;
	protected GameObject[] BossHPs;

	protected MainSceneCtrl main;
	protected StageBuilder builder;

	protected GameObject BossHP;
	protected TutorialSceneCtrl tutorial;
	protected TutorialBuilder tutobuilder;

	void Start()
	{
		GameObject pnlcanv = GameObject.FindObjectOfType<Canvas>().gameObject;
		if (pnlcanv != null )
		{
			FadeActor = pnlcanv.transform.Find("imgLoading").gameObject;
		}
	}

	public abstract void ActionBeforeBattle();
	public abstract void ActionAfterBattle();

	/// <summary>
	/// The default only clears AppData.bBossStopAction; subclasses can override it.
	/// </summary>
	public virtual void SetStopAction()
	{
		AppData.bBossStopAction = false;
	}

	public void SetActors(GameObject _player, GameObject[] _monsters, GameObject _start, GameObject[] _bosshp, MainSceneCtrl _main, StageBuilder _builder)
	{
		Player = _player;
		Monsters = _monsters;
		StartFont = _start;
		BossHPs = _bosshp;
		main = _main;
		builder = _builder;
	}

	/// <summary>
	/// The tutorial overload takes a single boss HP object in BossHP rather than the BossHPs array,
	/// and leaves StartFont null.
	/// </summary>
	public void SetActors(GameObject _player, GameObject[] _monsters, GameObject _bosshp, TutorialSceneCtrl _main, TutorialBuilder _builder)
	{
		Player = _player;
		Monsters = _monsters;
		StartFont = null;
		BossHP = _bosshp;

		tutorial = _main;
		tutobuilder = _builder;
	}

	public void FadeAction(float _delay)
	{
		StartCoroutine(ProcFadeAction(_delay));
	}

	/// <summary>
	/// After the delay, turns on the loading image and plays its UIColorAction.
	/// </summary>
	IEnumerator ProcFadeAction(float _delay)
	{
		yield return new WaitForSeconds(_delay);
		FadeActor.SetActive(true);
		FadeActor.GetComponent<UIColorAction>().Play(true);
	}

}
