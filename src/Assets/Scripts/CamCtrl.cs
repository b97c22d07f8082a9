/*
 * Drives the camera position in several modes that exclude one another through flags. In the
 * default mode, Update places it on the player. Stop holds it on a point, MoveTo lerps it to a
 * target, and Wave shakes it around the player. Update does nothing while any of these is running.
 * CamPosModulate copies only x and y, so the camera's z is always kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CamCtrl : MonoBehaviour 
{
	public GameObject Player;

	private bool bStop, bMove;

	private bool bCalc = true;

	private float fZoom = 1.0f;

	private Coroutine procStop;

	public void CheckPlayer()
    {
		if(Player==null)
        {
			Player = AppData.FindPlayer();
        }
    }

	void Update ()
    {
		if (Player == null)
		{
			Player = AppData.FindPlayer();
			return;
		}

        // Player following pauses while any wave coroutine is listed or a hold or move is in
        // progress. When bCalc is false, the position is rewritten unchanged.
        if(liWave.Count==0 && !bStop && !bMove)
        {
			Vector3 pos = transform.position;

			if (bCalc)
			{
				CamPosModulate(ref pos, Player.transform.position);
			}

			transform.position = pos;
		}
	}

	public void Stop(Vector2 _to, float _during)
    {
        // Only one hold runs at a time; a new Stop cancels the previous hold before starting.
        if(procStop!=null)
        {
			StopCoroutine(procStop);
        }

		procStop = StartCoroutine(StopProc(_to, _during));
	}

	/// <summary>
	/// Writes the target point every frame for the duration. bStop also makes Wave return without
	/// shaking.
	/// </summary>
	IEnumerator StopProc(Vector2 _to, float _during)
    {
		float timer = 0;
		float mtimer = _during;
		Vector3 start = transform.position;
		Vector3 end = new Vector3(_to.x, _to.y, start.z);

		bStop = true;

		while (timer < mtimer)
		{
			Vector3 pos = end;
			CamPosModulate(ref pos, end);
			transform.position = pos;

			yield return null;
			timer += Time.deltaTime;
		}

		bStop = false;
		procStop = null;
	}

	public void ZoomIn(float _ratio)
	{
		fZoom = _ratio;
		StartCoroutine(ZoomProc(_ratio));
	}

	/// <summary>
	/// The goal size is the current size divided by the ratio, so a size of 5 with ratio 2 lerps
	/// toward 2.5 over one second. The loop exits after the time step without a final write, so the
	/// last size set can fall just short of the goal.
	/// </summary>
	IEnumerator ZoomProc(float _ratio)
	{
		float timer = 0;
		float mtimer = 1.0f;
		float ori_size = Camera.main.orthographicSize;
		float goal = ori_size / _ratio;

		while (timer < mtimer)
		{
			Camera.main.orthographicSize= Mathf.Lerp(ori_size, goal, timer/mtimer);

			yield return null;
			timer += Time.deltaTime;;
		}
	}

	public void MoveTo(Vector2 _to, float _during = 1.0f, bool _calc = true)
	{
		StartCoroutine(MoveToProc(_to, _during, _calc));
	}

	/// <summary>
	/// Keeps the caller's bCalc for the duration of the move, then restores the previous mode and
	/// snaps exactly to the end point.
	/// </summary>
	IEnumerator MoveToProc(Vector2 _to, float _during = 1.0f, bool _calc = true)
	{
		float timer = 0;
		float mtimer = _during;
		Vector3 start = transform.position;
		Vector3 end = new Vector3(_to.x, _to.y, start.z);
		bool prevCalcmode = bCalc;

		bMove = true;
		bCalc = _calc;

		if (bCalc)
		{
			CamPosModulate(ref end, end);
		}

		while (timer < mtimer)
		{
			Vector3 pos = Vector3.zero;
			transform.position = Vector3.Lerp(start, end, timer/mtimer);

			pos = transform.position;
			transform.position = pos;

			yield return null;
			timer += Time.deltaTime;
		}

		bMove = false;
		bCalc = prevCalcmode;
		transform.position = end;
	}

	List<Coroutine> liWave = new List<Coroutine>();

	public void StopAllWave()
	{
		for (int i = 0; i < liWave.Count; i++)
		{
			StopCoroutine(liWave[i]);
		}

		Vector3 pos = transform.position;

		CamPosModulate(ref pos, Player.transform.position);
		transform.position = pos;
		liWave.Clear();
	}

	public void Wave(Vector2 _dir, float _power = 0.075f, float _during = 0.1f)
	{
		if (bStop)
		{
			return;
		}

		Coroutine wave = StartCoroutine(WaveProc(_dir, _power, 0.1f));
		liWave.Add(wave);
	}

	/// <summary>
	/// Moves the camera through one full cycle around the current player position. Cos starts at
	/// +power and sin starts at 0. An axis whose direction component is zero keeps the value it had
	/// when the wave started.
	/// </summary>
	IEnumerator WaveProc(Vector2 _dir, float _power = 0.075f, float _during = 0.1f)
	{
		float timer = 0;
		float mtimer = _during;

		Vector3 pos = transform.position;

		if (bStop)
		{
			if (liWave.Count > 0)
			{
				liWave.RemoveAt(liWave.Count - 1);
			}
			yield break;
		}

		Func<float, float> calcX = null;
		Func<float, float> calcY = null;

		if (_dir.x > 0) { calcX = Mathf.Cos; }
		else if (_dir.x < 0) { calcX = Mathf.Sin; }

		if (_dir.y > 0) { calcY = Mathf.Sin; }
		else if (_dir.y < 0) { calcY = Mathf.Cos; }

		while (timer < mtimer)
		{
			Vector2 player = Player.transform.position;

			if(calcX!=null)
			{
				pos.x = player.x + _power * calcX(360 * (timer / mtimer) * Mathf.Deg2Rad);
			}
			if(calcY!=null)
			{
				pos.y = player.y + _power * calcY(360 * (timer / mtimer) * Mathf.Deg2Rad);
			}


			transform.position = pos;

			yield return null;
			timer += Time.deltaTime; ;
		}

		// Removes the last list entry on finish, so liWave.Count drops back to 0 once every
		// started wave has ended.
		if (liWave.Count > 0)
		{
			liWave.RemoveAt(liWave.Count - 1);
		}
	}
	
	public void CamPosModulate(ref Vector3 pos, Vector3 ppos)
	{
		pos.x = ppos.x;
		pos.y = ppos.y;
	}
}
