/*
 * Runs a boss monster: it fills seven object pools in Awake, then Init sets boss stats and hands
 * three endless coroutines to ComeAnim. ApplyData first binds pattern names to the attack
 * coroutines, then MakeMonstersSequence parses the loaded sequence strings into lists of (pattern,
 * time) pairs using that table. Every attack pattern starts from IdleMode and sets nState to 2,
 * then fires pooled projectiles. Most patterns also clear info.bHumming, which stops
 * CheckGrimReaperState from moving the boss. At the end a pattern restores nState to 1 and
 * bHumming and clears procCurrPattern. bCreate is shared between CreateGhost and DoubleRotation,
 * and pauses ghost spawning while the spin volley is being fired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GrimReaperCtrl : MonsterBase
{
	private GameObject SickleArea = null;

	/// <summary>
	/// Each pool serves one kind of spawned object, and its prefab comes from the matching
	/// MyOriBullets slot in Awake.
	/// </summary>
	private ObjectPool Sickle = new ObjectPool();
	private ObjectPool Backs = new ObjectPool();
	private ObjectPool Rings = new ObjectPool();
	private ObjectPool Centers = new ObjectPool();
	private ObjectPool Bullet2s = new ObjectPool();
	private ObjectPool Ghost = new ObjectPool();

	/// <summary>
	/// There are 18 ghost spawn points around the border of a 32 by 16 rectangle: eight on the top
	/// edge, eight on the bottom and one on each side.
	/// </summary>
	private Vector3[] CreatePoss = new Vector3[]
	{
		new Vector3(-16.0f, 8.0f, 0.0f),
		new Vector3(-12.0f, 8.0f, 0.0f),
		new Vector3(-8.0f, 8.0f, 0.0f),
		new Vector3(-4.0f, 8.0f, 0.0f),
		new Vector3(4.0f, 8.0f, 0.0f),
		new Vector3(8.0f, 8.0f, 0.0f),
		new Vector3(12.0f, 8.0f, 0.0f),
		new Vector3(16.0f, 8.0f, 0.0f),
		new Vector3(-16.0f, -8.0f, 0.0f),
		new Vector3(-12.0f, -8.0f, 0.0f),
		new Vector3(-8.0f, -8.0f, 0.0f),
		new Vector3(-4.0f, -8.0f, 0.0f),
		new Vector3(4.0f, -8.0f, 0.0f),
		new Vector3(8.0f, -8.0f, 0.0f),
		new Vector3(12.0f, -8.0f, 0.0f),
		new Vector3(16.0f, -8.0f, 0.0f),
		new Vector3(16.0f, 0.0f, 0.0f),
		new Vector3(-16.0f, 0.0f, 0.0f),
	};

	/// <summary>
	/// While true, CreateGhost keeps topping up the Bullets pool every frame; DoubleRotation clears
	/// it for the length of its volley.
	/// </summary>
	private bool bCreate = true;

	private void Awake()
	{
		// The MyOriBullets indices 0 to 6 must stay in this order, since each pool keeps the
		// prefab at its index. Several first arguments match the most a pattern spawns at once: 18
		// spawn points, 400 spin bullets (two phases of 10 rings by 20), 108 ring bullets (3 by
		// 36) and 162 grid bullets (9 centers by 18).
		StartCoroutine(Bullets.InitAsync(18, 18, MyOriBullets[0]));
		StartCoroutine(Sickle.InitAsync(1, 1, MyOriBullets[1]));
		StartCoroutine(Backs.InitAsync(400, 20, MyOriBullets[2]));
		StartCoroutine(Rings.InitAsync(108, 27, MyOriBullets[3]));
		StartCoroutine(Centers.InitAsync(9, 9, MyOriBullets[4]));
		StartCoroutine(Bullet2s.InitAsync(162, 16, MyOriBullets[5]));
		StartCoroutine(Ghost.InitAsync(6, 6, MyOriBullets[6]));
	}

	public override void Init()
	{
		// These values are assigned before base.Init runs.
		info.bBoss = true;
		info.fDefaultModeSpeed = 1.65f;
		info.fHP = info.fMaxHP = 100f;
		info.fDetectRange = 4.0f;
		base.Init();

		// All three coroutines loop forever, so they end only when stopped from outside.
		ComeAnim(new System.Func<IEnumerator>[]
		{
			StateMachine,
			CheckGrimReaperState,
			CreateGhost,
		});
		SoundManager.Instance.Play("sfx_boss_06_voice_01");

		// The lookup is cached after the first Init. A missing "GroundArea" child makes
		// transform.Find return null, and the .gameObject access then throws.
		if (SickleArea == null)
		{
			SickleArea = transform.Find("GroundArea").gameObject;
		}
	}

	public override void CancelAllState()
	{
		CancelCurrentState();

		// Clearing the list after stopping means a later cancel does not stop these handles a
		// second time.
		foreach (var i in liUsedCoroutines)
		{
			StopCoroutine(i);
		}
		liUsedCoroutines.Clear();
	}

	public override void ActionBeforeDie()
	{
		Bullets.AllFree();
		Sickle.AllFree();
		Backs.AllFree();
		Rings.AllFree();
		Centers.AllFree();
		Bullet2s.AllFree();
		Ghost.AllFree();
	}

	/// <summary>
	/// Each token is read as one leading character, a name, a colon, a time and then a closing
	/// parenthesis. For example, "(X:2.5)" gives the name "X" with time 2.5. Any name not found in
	/// dicKorPatterns becomes NonePattern but keeps its time.
	/// </summary>
	protected override void MakeMonstersSequence()
	{
		for (int i = 0; i < LoadData.liSeq.Count; i++)
		{
			List<string> liPt = new List<string>(LoadData.liSeq[i].Split(','));
			List<KeyValuePair<MonsterPattern, ObscuredFloat>> liSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
			for (int j = 0; j < liPt.Count; j++)
			{
				// null or "" 문자열을 Split하면 배열의 크기가 0임!! 그리고 배열의 [인덱스]로 접근하면 문제 발생!!
				if (liPt[j].Length > 0)
				{
					string[] liSplited = liPt[j].Split(':');
					string pattern = liSplited[0].Substring(1, liSplited[0].Length - 1);
					// InvariantCulture makes "2.5" parse the same way whatever the device locale.
					float fTime = float.Parse(liSplited[1].Substring(0, liSplited[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);

					if (dicKorPatterns.ContainsKey(pattern))
					{
						liSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[pattern], fTime));
					}
					else
					{
						liSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), fTime));
					}
				}
			}

			info.liSeq.Add(liSeq);
		}
	}

	protected override void ApplyData()
	{
		// xlsx 사용 --> Resources에 Load
		if (LoadData.liPattern_Kor.Count >= 0)
		{
			Dictionary<string, MonsterPattern> dic = new Dictionary<string, MonsterPattern>();
			// Dictionary.Add throws on a key that already exists, so this table can only be filled
			// once. MakeMonstersSequence must run after it, because it looks names up here.
			dicKorPatterns.Add("낫공격", new MonsterPattern(SickleAtt));
			dicKorPatterns.Add("유령방출", new MonsterPattern(GhostAtt));
			dicKorPatterns.Add("이중회전", new MonsterPattern(DoubleRotation));
			dicKorPatterns.Add("링", new MonsterPattern(RingAtt));
			dicKorPatterns.Add("탄막공격", new MonsterPattern(BulletAtt));

			MakeMonstersSequence();
		}
	}

	private IEnumerator CheckGrimReaperState()
	{
		while (true)
		{
			// A pattern freezes the boss in place by setting bHumming to false; the boss also
			// stays still while there is no Target.
			if (Target && (bool)info.bHumming)
			{
				transform.position +=
					(Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
			}

			yield return null;
		}
	}

	private void IdleMode()
	{
		// IdleMode clears every bool named att1 through attN, where N is the Animator's parameter
		// count. This resets whichever attack animation was still set.
		int nAttCount = GetComponent<Animator>().parameterCount;

		Target = GameObject.FindGameObjectWithTag("Player");

		info.nState = 0;
		info.fRunSpeed = info.fDefaultModeSpeed;
		info.bHumming = true;
		// Freeing the sickle here is what lets SickleAtt allocate from its one-object pool without
		// a null check.
		Sickle.AllFree();

		for (int i = 0; i < nAttCount; i++)
		{
			GetComponent<Animator>().SetBool(string.Format("att{0}",(i+1)),false);
		}
	}

	/// <summary>
	/// Fades the sickle area's alpha from 0 to 0.2 over 1.5 s. For example, at timer 0.75 the alpha
	/// is 0.1.
	/// </summary>
	private IEnumerator GroundOn()
	{
		float timer = 0.0f;
		float mtimer = 1.5f;

		Color colStart = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		Color colEnd = new Color(1.0f, 1.0f, 1.0f, 0.2f);

		SpriteRenderer spr = SickleArea.GetComponent<SpriteRenderer>();

		SickleArea.SetActive(true);
		spr.color = colStart;

		while (timer < mtimer)
		{
			yield return null;

			timer += Time.deltaTime;

			spr.color = Color.Lerp(colStart, colEnd, (timer / mtimer));
		}

		spr.color = colEnd;
	}

	/// <summary>
	/// Fades the area back from 0.2 alpha to 0 over _during seconds, then hides it.
	/// </summary>
	private IEnumerator GroundOff(float _during)
	{
		float timer = 0.0f;
		float mtimer = _during;

		Color colStart = new Color(1.0f, 1.0f, 1.0f, 0.2f);
		Color colEnd = new Color(1.0f, 1.0f, 1.0f, 0.0f);

		SpriteRenderer spr = SickleArea.GetComponent<SpriteRenderer>();
		spr.color = colStart;
		while (timer < mtimer)
		{
			yield return null;

			timer += Time.deltaTime;

			spr.color = Color.Lerp(colStart, colEnd, (timer / mtimer));
		}

		spr.color = colEnd;
		SickleArea.SetActive(false);
	}

	private IEnumerator CreateGhost()
	{
		while (true)
		{
			yield return null;

			if (bCreate == true)
			{
				// The loop runs once per pool slot. A null from Alloc is skipped, so ghosts are
				// refilled only as pooled ones come back.
				for (int i = 0; i < Bullets.Count; i++)
				{
					GameObject obj = Bullets.Alloc();
					if (obj)
					{
						// 시작 위치
						int nIndex = Random.Range(0, Bullets.Count);
						
						// MainChar 방향
						Vector2 vDir = (Target.transform.position - CreatePoss[nIndex]).normalized;
						obj.GetComponent<GrimGhostCtrl>().Pool = Bullets;
						obj.GetComponent<GrimGhostCtrl>().Owner = gameObject;
						obj.transform.position = CreatePoss[nIndex];
						obj.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0.0f, 360.0f));
						obj.GetComponent<GrimGhostCtrl>().Init();
					}
				}
			}
		}
	}

	/// <summary>
	/// The warning area fades in, then IdleMode runs 1 s later and the swing starts 0.5 s after
	/// that. The spin then takes a further 0.35 s wind-up and 1.5 s of turning.
	/// </summary>
	private IEnumerator SickleAtt(float _during)
	{
		GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_GrimReaper_Ment2"), 1.5f);
		StartCoroutine(GroundOn());
		yield return new WaitForSeconds(1.0f);

		IdleMode();
		SoundManager.Instance.Play("sfx_boss_06_scythe_01");
		yield return new WaitForSeconds(0.5f);

		info.nState = 2;
		info.bHumming = false;
		GetComponent<Animator>().SetBool("att2", true);

		yield return new WaitForSeconds(0.35f);
		GameObject sik = Sickle.Alloc();
		sik.transform.position = transform.position;
		sik.transform.rotation = transform.rotation;
		// Vector2.Angle only returns 0 to 180, so a downward direction is mirrored to get a full 0
		// to 360 heading. For example, vDir (0,-1) gives 360 - 90 = 270.
		float ori = info.vDir.y < 0.0f ?
			360.0f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);
		float deg = 0.0f;

		float timer = 0.0f;
		float mtimer = 1.5f;

		StartCoroutine(GroundOff(0.5f));
		while (timer < mtimer)
		{
			yield return null;

			timer += Time.deltaTime;

			// The turn rate is 360 / 1.5 = 240 degrees per second, and subtracting deg turns the
			// boss clockwise. Over 1.5 s the boss and sickle make one full turn.
			deg += Time.deltaTime * (360.0f / mtimer);
			transform.rotation = Quaternion.Euler(0, 0, ori - deg);
			sik.transform.rotation = Quaternion.Euler(0, 0, ori - deg);
		}
		// Snapping back to ori removes the overshoot from the last frame's step.
		transform.rotation = Quaternion.Euler(0, 0, ori);
		sik.transform.rotation = Quaternion.Euler(0, 0, ori);

		GetComponent<Animator>().SetBool("att2", false);
		Sickle.Free(sik);
		info.nState = 1;
		info.bHumming = true;
		procCurrPattern = null;
	}

	private IEnumerator GhostAtt(float _during)
	{

		IdleMode();
		info.nState = 2;
		GetComponent<Animator>().SetBool("att1", true);

		yield return new WaitForSeconds(1.0f);

		GetComponent<Animator>().SetBool("att1", false);
		info.bHumming = false;

		yield return new WaitForSeconds(2.0f);
		SoundManager.Instance.Play("sfx_boss_06_ghost_release_01");
		// The six ghosts sit 60 degrees apart on a circle of radius 3 around the boss. For
		// example, i = 1 places one at (1.5, 2.6).
		for (int i = 0; i < 6; i++)
		{
			GameObject obj = Ghost.Alloc();
			if (obj)
			{
				// 원 둘레에 생성
				obj.transform.position = transform.position + new Vector3(3 * Mathf.Cos(60 * i * Mathf.Deg2Rad), 3 * Mathf.Sin(60 * i * Mathf.Deg2Rad),0.0f);
				// 유령만큼 호출해버리면 큰일이나니 각 유령별로 코루틴을 만든다.
				StartCoroutine(FireFromGhost(obj));
			}
		}

		// Each FireFromGhost fires its last burst 0.8 s after it starts, so the ghosts are freed
		// well after they stop shooting.
		yield return new WaitForSeconds(3.0f);
		Ghost.AllFree();
		info.bHumming = true;
		info.nState = 1;
		procCurrPattern = null;
	}

	private IEnumerator DoubleRotation(float _during)
	{
		IdleMode();
		info.nState = 2;
		info.bHumming = false;
		GetComponent<Animator>().SetBool("att3", true);
		yield return new WaitForSeconds(1.0f);
		// Clearing the spin pool and the ghost pool, and pausing ghost spawning, leaves all 400
		// Backs slots for this volley.
		Backs.AllFree();
		Bullets.AllFree();
		bCreate = false;

		int slicecount = 20;
		// The division is done on integers, 360 / 20 = 18, giving 18 degrees between bullets.
		float slice = 360 / slicecount;

		float _turn = 1.0f;
		// The center is captured once, so every ring starts from where the boss stood when the
		// volley began.
		Vector3 center = transform.position;
		int count = 0;
		int maxcount = 20;
		SoundManager.Instance.Play("sfx_boss_06_spin_tanmak_01");
		// deg takes the values 0, 3.5, and so on up to 31.5, giving 10 rings of 20 bullets. The
		// second loop repeats this turning the other way.
		for (float deg = 0.0f; deg < 35.0f; deg += _turn * 3.5f)
		{
			for (int i = 0; i < slicecount; i++)
			{
				float _deg = deg + slice * i;
				Vector2 dir = Quaternion.Euler(0, 0, _deg) * (Vector3)Vector2.right;
				GameObject obj = Backs.Alloc();
				if (obj)
				{
					obj.GetComponent<Bullet2Ctrl>().Owner = gameObject;
					obj.GetComponent<Bullet2Ctrl>().Pool = Backs;
					obj.transform.position = center;
					obj.transform.rotation = Quaternion.Euler(0, 0, _deg);
					obj.GetComponent<LinearMovable>().velocity = dir * 3.63f;
					// count runs from 0 to 19 over both phases, so the bullets shift from white
					// toward yellow, reaching 19/20 on the last ring.
					obj.GetComponentInChildren<SpriteRenderer>().color = Color.Lerp(Color.white, Color.yellow, (float)count / (float)maxcount);
				}
			}
			count++;
			yield return new WaitForSeconds(0.15f);
		}

		yield return new WaitForSeconds(0.1f);
		SoundManager.Instance.Play("sfx_boss_06_spin_tanmak_01");
		_turn = -1.0f;
		for (float deg = 0.0f; deg > -35.0f; deg += _turn * 3.5f)
		{
			for (int i = 0; i < slicecount; i++)
			{
				float _deg = deg - slice * i;
				Vector2 dir = Quaternion.Euler(0, 0, _deg) * (Vector3)Vector2.right;
				GameObject obj = Backs.Alloc();
				if (obj)
				{
					obj.GetComponent<Bullet2Ctrl>().Owner = gameObject;
					obj.GetComponent<Bullet2Ctrl>().Pool = Backs;
					obj.transform.position = center;
					obj.transform.rotation = Quaternion.Euler(0, 0, _deg);
					obj.GetComponent<LinearMovable>().velocity = dir * 3.63f;
					obj.GetComponentInChildren<SpriteRenderer>().color = Color.Lerp(Color.white, Color.yellow, (float)count / (float)maxcount);
				}
			}
			count++;
			yield return new WaitForSeconds(0.15f);
		}
		GetComponent<Animator>().SetBool("att3", false);
		bCreate = true;
		info.bHumming = true;
		info.nState = 1;
		procCurrPattern = null;
	}

	private IEnumerator RingAtt(float _during)
	{
		IdleMode();
		info.nState = 2;
		info.bHumming = false;
		GetComponent<Animator>().SetBool("att1", true);
		yield return new WaitForSeconds(1.0f);
		GetComponent<Animator>().SetBool("att1", false);
		Rings.AllFree();
		SoundManager.Instance.Play("sfx_boss_06_ling_01");
		// Fires three rings 0.6 s apart. Each ring has 36 bullets, one every 10 degrees, moving at
		// 6.6.
		for (int k = 0; k < 3; k++)
		{
			for (int i = 0; i < 36; i++)
			{
				GameObject obj = Rings.Alloc();
				if (obj)
				{
					obj.GetComponent<BulletCtrl>().Owner = gameObject;
					obj.GetComponent<BulletCtrl>().Pool = Rings;
					obj.transform.position = transform.position;
					obj.transform.rotation = Quaternion.Euler(0, 0, (10.0f * i));
					obj.GetComponent<LinearMovable>().velocity =
						Quaternion.Euler(0, 0, (10.0f * i)) * (Vector3)Vector2.right * 6.6f;
				}
			}

			yield return new WaitForSeconds(0.6f);
		}

		info.bHumming = true;
		info.nState = 1;
		procCurrPattern = null;
	}

	private IEnumerator BulletAtt(float _during)
	{
		IdleMode();
		info.nState = 2;
		GetComponent<Animator>().SetBool("att1", true);
		yield return new WaitForSeconds(1.0f);
		GetComponent<Animator>().SetBool("att1", false);

		// Magic 좀 쓰자.
		Vector3[] cpos = new Vector3[] {
			new Vector3(-10, 6.5f, 0), 
			new Vector3(0, 6.5f, 0),
			new Vector3(10, 6.5f, 0),
		
			new Vector3(-10, 0, 0), 
			new Vector3(0, 0, 0),
			new Vector3(10, 0, 0),
		
			new Vector3(-10, -6.5f, 0), 
			new Vector3(0, -6.5f, 0), 
			new Vector3(10, -6.5f, 0) };
		Centers.AllFree();
		Bullet2s.AllFree();
		for (int i = 0; i < 9; i++)
		{
			GameObject obj = Centers.Alloc();
			if (obj)
			{
				obj.transform.position = cpos[i];
				obj.GetComponentInChildren<ParticleSystem>().Play();
			}
		}
		yield return new WaitForSeconds(1.0f);
		SoundManager.Instance.Play("sfx_boss_06_tanmak_01");
		for (int i = 0; i < 9; i++)
		{
			// Get(i) returns the centers allocated above, and each one fires its own burst
			// sequence at the same time as the others.
			GameObject obj = Centers.Get(i);
			if (obj)
			{
				StartCoroutine(FireFromHoll(obj));
			}
		}
		yield return new WaitForSeconds(1.6f);
		// Each FireFromHoll fires its last burst 1.1 s after it starts, so freeing the centers at
		// 1.6 s does not cut off any shots.
		Centers.AllFree();
		yield return new WaitForSeconds(_during - 1.6f);
		// bHumming is not cleared in this pattern, so after IdleMode the boss keeps moving while
		// the grid fires.
		info.nState = 1;
		procCurrPattern = null;
	}

	/// <summary>
	/// Fires three bursts of 12 bullets, 30 degrees apart, from the ghost's position. Each burst is
	/// rotated 10 degrees further and they are 0.15 s apart.
	/// </summary>
	private IEnumerator FireFromGhost(GameObject g)
	{
		yield return new WaitForSeconds(0.5f);

		float sdeg = 0.0f;
		for (int j = 0; j < 3; j++)
		{
			for (int k = 0; k < 12; k++)
			{
				float deg = sdeg + 30 * k;
				Vector2 dir = Quaternion.Euler(0, 0, deg) * (Vector3)Vector2.right;
				GameObject obj = Bullet2s.Alloc();
				if (obj)
				{
					obj.GetComponent<Bullet2Ctrl>().Owner = gameObject;
					obj.GetComponent<Bullet2Ctrl>().Pool = Bullet2s;
					obj.transform.position = g.transform.position;
					obj.transform.rotation = Quaternion.Euler(0, 0, deg);
					obj.GetComponent<LinearMovable>().velocity = dir * 6.6f;
				}
			}

			sdeg += 10.0f;
			yield return new WaitForSeconds(0.15f);
		}
	}

	/// <summary>
	/// Fires three bursts of 6 bullets, 60 degrees apart, at speed 4.62 and 0.5 s apart, each
	/// rotated 10 degrees from the last. Nine centers times 18 bullets matches the 162 Bullet2s
	/// slots.
	/// </summary>
	private IEnumerator FireFromHoll(GameObject _center)
	{
		yield return new WaitForSeconds(0.1f);
		float sdeg = 0.0f;
		for (int j = 0; j < 3; j++)
		{
			for (int k = 0; k < 6; k++)
			{
				float deg = sdeg + 60 * k;
				Vector3 pos = _center.transform.position;
				GameObject obj = Bullet2s.Alloc();
				if (obj)
				{
					obj.GetComponent<Bullet2Ctrl>().Owner = gameObject;
					obj.GetComponent<Bullet2Ctrl>().Pool = Bullet2s;
					obj.transform.position = pos;
					obj.transform.rotation = Quaternion.Euler(0, 0, deg);
					obj.GetComponent<LinearMovable>().velocity =
						Quaternion.Euler(0, 0, deg) * (Vector3)Vector2.right * 4.62f;
				}
			}

			sdeg += 10.0f;
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Moves the boss over about 1 s toward a random point within 2.5 units on each axis. It
	/// updates the heading and info.vDir from each frame's step.
	/// </summary>
	private IEnumerator Wave(Vector3 _start)
	{
		Vector3 start = _start;
		Vector3 end = start + new Vector3(Random.Range(-2.5f, 2.5f), Random.Range(-2.5f, 2.5f), 0.0f);

		float timer = 0.0f;
		while (timer < 1.0f)
		{
			Vector3 next = Vector3.Lerp(start, end, timer);
			Vector2 dir = (next - transform.position).normalized;
			float deg = dir.y < 0.0f ? 360.0f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
			transform.position = next;
			transform.rotation = Quaternion.Euler(0, 0, deg);
			info.vDir = dir;
			yield return null;
			timer += Time.deltaTime;
		}
	}
}
