/*
 * Runs a boss monster that keeps six bullet pools, reads its pattern sequence from loaded data,
 * and fires its attacks from coroutines. Init hands ComeAnim three coroutine factories: the
 * pattern state machine, a per-frame mover and a recurring basic attack. Each pattern sets
 * info.nState to 2 while attacking and back to 0 at its end, and clears procCurrPattern.
 * NormAttack fires only while procCurrPattern is null, so it resumes after that. The fire helpers
 * take objects from a pool, give them this owner and pool, then set position, rotation and
 * velocity.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

// 고블린로드
public class GoblinRoadCtrl : MonsterBase
{
	/// <summary>
	/// These pools sit beside the inherited Bullets pool. Each one is filled in Awake from the
	/// MyOriBullets entry of the same order and emptied in ActionBeforeDie.
	/// </summary>
	public ObjectPool b2 = new ObjectPool();
	public ObjectPool b3 = new ObjectPool();
	public ObjectPool b4 = new ObjectPool();
	public ObjectPool booms = new ObjectPool();
	public ObjectPool cocos = new ObjectPool();

	private void Awake()
	{
		
		// Pool i uses MyOriBullets[i]. b2 gets the largest count because FireNorm and FireWave2
		// both draw from it, up to 15 objects per volley.
		StartCoroutine(Bullets.InitAsync(50, 10, MyOriBullets[0], null, null));
		StartCoroutine(b2.InitAsync(160, 16, MyOriBullets[1], null, null));
		StartCoroutine(b3.InitAsync(50, 10, MyOriBullets[2], null, null));
		StartCoroutine(b4.InitAsync(30, 10, MyOriBullets[3], null, null));
		StartCoroutine(booms.InitAsync(12, 12, MyOriBullets[4], null, null));
		StartCoroutine(cocos.InitAsync(10, 10, MyOriBullets[5], null, null));
	} // Init Bullets (Using ObjectPool)

	public override void Init()
	{
		this.info.bBoss = true;
		this.info.fDefaultModeSpeed = 1.5f;
		this.info.fHP = this.info.fMaxHP = 80;

		base.Init();

		// Lambdas are passed, so each coroutine is created only when ComeAnim invokes it.
		ComeAnim(() => { return StateMachine(); }, () => { return CheckGBLRoadState(); }, () => { return NormAttack(); });

		SoundManager.Instance.Play("sfx_boss_01_voice_01");
	}

	public override void CancelAllState()
	{
		CancelCurrentState();

		// Clearing the list after stopping keeps a later cancel from stopping the same coroutines
		// again.
		foreach (var item in liUsedCoroutines)
			StopCoroutine(item);
		liUsedCoroutines.Clear();
	}

	public override void ActionBeforeDie()
	{
		// Returns the objects of all six pools, including live cocoballs, when the boss dies.
		Bullets.AllFree();
		b2.AllFree();
		b3.AllFree();
		b4.AllFree();
		booms.AllFree();
		cocos.AllFree();
	}

	protected override void MakeMonstersSequence()
	{
		// Each LoadData.liSeq entry becomes one list of (pattern, seconds) pairs. For example, the
		// piece "(name:2.5)" gives the name "name" and the time 2.5.
		for (int i = 0; i < LoadData.liSeq.Count; ++i)
		{
			var sequenceSet = new List<string>(LoadData.liSeq[i].Split(','));
			var liSetPatterns = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

			for (int j = 0; j < sequenceSet.Count; ++j)
			{
				// Empty pieces, such as those after a trailing comma, are skipped.
				if (sequenceSet[j].Length <= 0) continue;

				var eachPatternState = sequenceSet[j].Split(':');
				// Drops the first character, the opening bracket, from the name.
				var patternName = eachPatternState[0].Substring(1, eachPatternState[0].Length - 1);
				// Reads up to ')' with the invariant culture, so "2.5" parses the same on any
				// locale.
				var patternTime = float.Parse(eachPatternState[1].Substring(0, eachPatternState[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);

				if (dicKorPatterns.ContainsKey(patternName))
				{
					liSetPatterns.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[patternName], patternTime));
				}
				else
				{
					// An unknown name still keeps its slot and time, paired with NonePattern.
					liSetPatterns.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), patternTime));
				}
			}
			this.info.liSeq.Add(liSetPatterns);
		}
	}

	protected override void ApplyData()
	{
		if (LoadData.liPattern_Kor.Count >= 0)
		{
			var dicPatterns = new Dictionary<string, MonsterPattern>();
			// Only these two names map to patterns, Attack1 and Attack2.
			dicKorPatterns.Add("2단부채꼴", new MonsterPattern(Attack1));
			dicKorPatterns.Add("코코볼", new MonsterPattern(Attack2));

            MakeMonstersSequence();
		}
	}

	IEnumerator CheckGBLRoadState()
	{
		// Runs for the boss's whole life. It moves the boss along info.vDir at fRunSpeed units per
		// second only while a target exists and bHumming is set.
		while (true)
		{
			// 타겐 살아있고, 엉긍엉긍 상태일때 이동
			if (Target != null && info.bHumming)
				this.transform.position = this.transform.position + (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);

			yield return null;
		}
	}

	void IdleMode()
	{
		var animationParameterCount = GetComponent<Animator>().parameterCount;

		Target = GameObject.FindGameObjectWithTag("Player");
		info.nState = 0;
		info.fRunSpeed = info.fDefaultModeSpeed;
		// Sets "att1" to "attN" false, where N is the Animator's parameter count, and returns the
		// boss to the default speed.
		for (int i = 0; i < animationParameterCount; ++i)
		{
			GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
		}
	}

    IEnumerator NormAttack()
    {
        while (true)
        {
            // Fires only when no pattern is running. With no pattern, a cycle is 0.6 + 0.4 + 2 = 3
            // seconds; otherwise it checks again every 2 seconds.
            if (null == procCurrPattern)
            {
                info.nState = 2;
                GetComponent<Animator>().SetBool(string.Format("att1"), true);
                yield return new WaitForSeconds(0.6f);
                StartCoroutine(FireNorm());
                yield return new WaitForSeconds(0.4f);
                GetComponent<Animator>().SetBool(string.Format("att1"), false);
                info.nState = 0;
            }

            yield return new WaitForSeconds(2);
        }
    }

    IEnumerator Attack1(float _during)
	{
		info.nState = 2;

		SoundManager.Instance.Play("sfx_boss_01_01");

		GetComponent<Animator>().SetBool(string.Format("att2"), true);
		// Keeps the aim from the start, so both waves share one direction even if vDir changes
		// during the 2.5-second pattern.
		Vector2 ori = this.info.vDir;
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(FireWave1(ori));
		yield return new WaitForSeconds(1.25f);
		StartCoroutine(FireWave2(ori));
		yield return new WaitForSeconds(0.75f);
		GetComponent<Animator>().SetBool(string.Format("att2"), false);
		info.nState = 0;
		// Releasing procCurrPattern lets NormAttack fire again.
		procCurrPattern = null;
	}

	IEnumerator Attack2(float _during)
	{
		GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_GBLRoad_Ment2"), 1.5f);
		info.nState = 2;
		GetComponent<Animator>().SetBool(string.Format("att3"), true);
		yield return new WaitForSeconds(0.4f);
		// The cocoball coroutine keeps running on its own after this pattern has ended.
		StartCoroutine(FireCocoball());
		GetComponent<Animator>().SetBool(string.Format("att3"), false);
		info.nState = 0;
		procCurrPattern = null;
	}

	IEnumerator Attack3(float _during) // Teleport Attack
	{
		// 타겟 주변 에어리어 내부에서 3~5회 팅기면서 각각위치에서 방사샷
		int nTelpo = Random.Range(3, 6);
		// Random.Range with ints excludes its upper bound, so there are 3 to 5 hops. Each hop
		// lands within 4 units of the target, inside the world from (-16,-8) to (16,8).
		Vector2 vAreaSize = Vector2.one * 4.0f;
		Rect rcWorld = new Rect(new Vector2(-16, -8), new Vector2(32, 16));

		Vector2 pos;

		for (int i = 0; i < nTelpo; ++i)
		{
			pos = Target.transform.position + new Vector3(Random.Range(-vAreaSize.x, vAreaSize.x), Random.Range(-vAreaSize.y, vAreaSize.y), 0);
			// A point outside the world is clamped back to its edge. For example, x = 18 becomes
			// 16.
			if (!rcWorld.Contains(pos))
			{
				pos.x = Mathf.Clamp(pos.x, -16, 16);
				pos.y = Mathf.Clamp(pos.y, -8, 8);
			};

			yield return new WaitForSeconds(0.5f);
			// The state is -1 while repositioning and 2 only once the shot begins. Each hop takes
			// 1.6 seconds.
			this.info.nState = -1;
			transform.position = pos;
			yield return new WaitForSeconds(0.1f);
			GetComponent<Animator>().SetBool(string.Format("att1"), true);
			yield return new WaitForSeconds(0.6f);
			this.info.nState = 2;
			StartCoroutine(FireTri());
			yield return new WaitForSeconds(0.4f);
			GetComponent<Animator>().SetBool(string.Format("att1"), false);
		}

		info.nState = 0;
		procCurrPattern = null;
	}

	IEnumerator Attack4(float _during)
	{
		info.nState = 2;
		// The direction is captured once, so the bombs and the small bullets follow the same aim.
		var dir = this.info.vDir;

		GetComponent<Animator>().SetBool(string.Format("att3"), true);

		StartCoroutine(FireBooms(dir));
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(FireMiniBullet(dir));
		yield return new WaitForSeconds(1.0f);

		GetComponent<Animator>().SetBool(string.Format("att3"), false);
		info.nState = 0;
		procCurrPattern = null;
	}

	IEnumerator FireNorm()
	{
		SoundManager.Instance.Play("sfx_boss_01_01");

		// Eight bullets at 45-degree steps form a full ring around the current facing, at speed 6.
		for (int i = 0; i < 8; ++i)
		{
			var bullet = b2.Alloc();
			if (bullet)
			{
				var qRot = Quaternion.Euler(0, 0, 45 * i);
				var rdir = (qRot * info.vDir).normalized;
				// Vector2.Angle gives an unsigned angle from 0 to 180 degrees, so downward
				// directions are mirrored. For example, (0,-1) gives 90, which becomes 270.
				float fDegree = rdir.y > 0 ? Vector2.Angle(Vector2.right, rdir) : 360.0f - Vector2.Angle(Vector2.right, rdir);
				bullet.GetComponent<GBLRoad_B>().Owner = this.gameObject;
				bullet.GetComponent<GBLRoad_B>().Pool = b2;
				bullet.transform.position = this.transform.position;
				bullet.transform.rotation = Quaternion.Euler(0, 0, fDegree);
				bullet.GetComponent<LinearMovable>().velocity = rdir * 6.0f;
			}
		}
		yield return null;
	}

	IEnumerator FireWave1(Vector2 _ori)
	{
		var timer = 0.0f;
		var mtimer = 1.0f;
		var timerWait = new WaitForSeconds(mtimer / 5.0f);
		// A five-way fan at 70, 35, 0, -35 and -70 degrees from the aim.
		var qlist = new Quaternion[] { Quaternion.Euler(0, 0, 70), Quaternion.Euler(0, 0, 35), Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, 0, -35), Quaternion.Euler(0, 0, -70) };

		// A volley goes out every 0.2 seconds until the summed timer reaches 1 second.
		while (timer < mtimer)
		{
			for (int i = 0; i < 5; ++i)
			{
				var bullet = Bullets.Alloc();
				if (bullet)
				{
					var rdir = (qlist[i] * _ori).normalized;
					float fDegree = rdir.y > 0 ? Vector2.Angle(Vector2.right, rdir) : 360.0f - Vector2.Angle(Vector2.right, rdir);

					bullet.GetComponent<GBLRoad_B>().Owner = this.gameObject;
					bullet.GetComponent<GBLRoad_B>().Pool = this.Bullets;
					bullet.transform.position = this.transform.position;
					bullet.transform.rotation = Quaternion.Euler(0, 0, fDegree);
					bullet.GetComponent<LinearMovable>().velocity = rdir * 5.1f;
				}
			}
			yield return timerWait;
			timer += mtimer / 5.0f;
		}
	}

	IEnumerator FireWave2(Vector2 _ori)
	{
		var timer = 0.0f;
		var mtimer = 1.0f;
		var timerWait = new WaitForSeconds(mtimer / 5.0f);

		while (timer < mtimer)
		{
			for (int i = 0; i < 15; ++i)
			{
				var bullet = b2.Alloc();
				if (bullet)
				{
					// Fifteen directions from +75 down to -65 degrees in 10-degree steps.
					var qRot = Quaternion.Euler(0, 0, 75 - (10 * i));
					var rdir = (qRot * _ori).normalized;
					float fDegree = rdir.y > 0 ? Vector2.Angle(Vector2.right, rdir) : 360.0f - Vector2.Angle(Vector2.right, rdir);

					bullet.GetComponent<GBLRoad_B>().Owner = this.gameObject;
					bullet.GetComponent<GBLRoad_B>().Pool = b2;
					bullet.transform.position = this.transform.position;
					bullet.transform.rotation = Quaternion.Euler(0, 0, fDegree);
					bullet.GetComponent<LinearMovable>().velocity = rdir * 5.1f;
				}
			}
			yield return timerWait;
			timer += mtimer / 5.0f;
		}
	}

	IEnumerator FireCocoball()
	{
		var nBalls = 10;
		var fHummingTime = 1.0f;
		var rcWorld = new Rect(new Vector2(-16, -8), new Vector2(32, 16));

		// Recalls any cocoballs still out before throwing a new set.
		cocos.AllFree();

		for (int i = 0; i < nBalls; ++i)
		{
			// The 10 balls leave at random gaps of 0.1 to 0.7 seconds.
			yield return new WaitForSeconds(Random.Range(0.1f, 0.7f));
			var cocoball = cocos.Alloc();
			if (cocoball)
			{
				var vArea = Vector2.one * 4.0f;
				var rcArea = new Rect((Vector2)this.transform.position - vArea * -0.5f, vArea);
				var vStartPos = new Vector3(Random.Range(rcArea.xMin, rcArea.xMax), Random.Range(rcArea.yMin, rcArea.yMax), 0.0f);
				// Each goal lies within ±5.5 by ±3 units of the target, clamped into the world.
				// Each ball spawns at the boss and gets 1 second of travel time.
				var vGoalPos = Target.transform.position + new Vector3(Random.Range(-5.5f, 5.5f), Random.Range(-3, 3), 0.0f);
				if (!rcWorld.Contains(vGoalPos))
				{
					vGoalPos.x = Mathf.Clamp(vGoalPos.x, -16, 16);
					vGoalPos.y = Mathf.Clamp(vGoalPos.y, -8, 8);
				};

				cocoball.GetComponent<GBLRoadsCoco>().owner = this.gameObject;
				cocoball.transform.position = this.transform.position;
				cocoball.GetComponent<GBLRoadsCoco>().start = vStartPos;
				cocoball.GetComponent<GBLRoadsCoco>().fTimer = fHummingTime;
				cocoball.GetComponent<GBLRoadsCoco>().goal = vGoalPos;
				cocoball.GetComponent<GBLRoadsCoco>().Init();
			}
		}
	}

	IEnumerator FireTri()
	{
		// Three bullets at -15, 0 and +15 degrees from vDir, at speed 4.2. Each sprite is also
		// turned by the same offset.
		var deg = new float[] { -15, 0, 15 };

		SoundManager.Instance.Play("sfx_boss_01_01");

		for (int i = 0; i < 3; ++i)
		{
			var bullet = b4.Alloc();
			if (bullet)
			{
				bullet.GetComponent<GBLRoad_B>().Owner = this.gameObject;
				bullet.GetComponent<GBLRoad_B>().Pool = b4;
				bullet.transform.position = this.transform.position;
				bullet.transform.rotation = this.transform.rotation;
				bullet.transform.Rotate(0, 0, deg[i]);
				bullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, deg[i]) * info.vDir).normalized * 4.2f;
			}
		}
		yield return null;
	}

	IEnumerator FireBooms(Vector2 _dir)
	{
		var deg = new float[] { -15, 0, 15 };

		// Four rows of three bombs, with 0.65 seconds between rows.
		for (int row = 0; row < 4; ++row)
		{
			for (int i = 0; i < 3; ++i)
			{
				var bullet = booms.Alloc();
				if (bullet)
				{
					var dir = (Vector2)(Quaternion.Euler(0f, 0f, deg[i]) * _dir).normalized;
					bullet.GetComponent<GBLRoadsBoom>().Pool = booms;
					bullet.GetComponent<GBLRoadsBoom>().Owner = this.gameObject;
					// Row r lies 5 × (r+1) units out along each direction: 5, 10, 15 and 20.
					bullet.transform.position = this.transform.position + (Vector3)dir * 5 * (row + 1);
					bullet.transform.rotation = this.transform.rotation;
					bullet.transform.Rotate(0, 0, deg[i]);
					bullet.GetComponent<GBLRoadsBoom>().Init();
				}
			}
			yield return new WaitForSeconds(0.65f);
		}
	}

	IEnumerator FireMiniBullet(Vector2 _dir)
	{
		var deg = new float[] { -7.5f, 7.5f };

		// Ten pairs at ±7.5 degrees, at speed 3, released 0.25 seconds apart.
		for (int row = 0; row < 10; ++row)
		{
			for (int i = 0; i < 2; ++i)
			{
				var bullet = b3.Alloc();
				if (bullet)
				{
					var dir = (Vector2)(Quaternion.Euler(0f, 0f, deg[i]) * _dir).normalized;
					bullet.GetComponent<GBLRoad_B>().Owner = this.gameObject;
					bullet.GetComponent<GBLRoad_B>().Pool = b3;
					bullet.transform.position = this.transform.position;
					bullet.transform.rotation = this.transform.rotation;
					bullet.transform.Rotate(0, 0, deg[i]);
					bullet.GetComponent<LinearMovable>().velocity = dir * 3.0f;
				}
			}
			yield return new WaitForSeconds(0.25f);
		}
	}
}
