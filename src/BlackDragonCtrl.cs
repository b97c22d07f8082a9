/*
 * A stationary boss that fires pooled bullets in timed patterns. Awake fills five bullet pools
 * from MyOriBullets. Init sets the boss stats, scatters dust objects, and hands CheckDragonState,
 * NormalAttack and StateMachine to ComeAnim. ApplyData maps four Korean pattern names to attack
 * coroutines, and MakeMonstersSequence turns the loaded sequence strings into lists stored in
 * info.liSeq. Each attack sets the state to Special, spawns bullets, then restores Normal and
 * clears procCurrPattern; NormalAttack watches procCurrPattern so that it only fires between
 * patterns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class BlackDragonCtrl : MonsterBase
{
	public GameObject Head;
	public GameObject FirePos;
	public GameObject oriDust1;
	public GameObject oriDust2;

	/// <summary>
	/// Rewritten every frame by CheckDragonState as the normalized direction from Head to FirePos.
	/// </summary>
	public Vector2 vMouseDir = Vector2.down;

	ObjectPool Bullet2s = new ObjectPool();
	ObjectPool Bullet3s = new ObjectPool();
	ObjectPool Bullet4s = new ObjectPool();
	ObjectPool Jams = new ObjectPool();

	ObjectPool Dust1s = new ObjectPool();
	ObjectPool Dust2s = new ObjectPool();

	void Awake()
	{
		// Pools are filled from prefabs at MyOriBullets indices 0 to 4. Index 0 feeds Bullets,
		// whose objects carry BlackDragonBlastCtrl and are used by NormalAttack.
		StartCoroutine(Bullets.InitAsync(10, 10, MyOriBullets[0]));

		StartCoroutine(Bullet2s.InitAsync(168, 21, MyOriBullets[1]));
		StartCoroutine(Bullet3s.InitAsync(96, 48, MyOriBullets[2]));
		StartCoroutine(Bullet4s.InitAsync(216, 36, MyOriBullets[3]));

		StartCoroutine(Jams.InitAsync(4, 4, MyOriBullets[4]));

	}

	void Start()
	{
		info.bHumming = false;
		transform.rotation = Quaternion.Euler(0, 0, 0);
	}

	public override void Init()
	{
		info.bBoss = true;

		info.fDefaultModeSpeed = 1.65f;
		info.fHP = info.fMaxHP = 100000000;
		info.fDetectRange = 4.0f;

		/* Dust 초기화 */
		int nPoolCnt = 10;
		// Ten dust objects of each kind are placed at random within x -15..15 and y -7.5..3. If
		// either Alloc fails, neither object of that pair is moved.
		Dust1s.Init(nPoolCnt, oriDust1);
		Dust2s.Init(nPoolCnt, oriDust2);
		for(int i = 0; i < nPoolCnt; i++)
		{
			GameObject dust1 = Dust1s.Alloc();
			GameObject dust2 = Dust2s.Alloc();
			if(dust1 && dust2)
			{
				dust1.transform.position = new Vector3(Random.Range(-15.0f, 15.0f), Random.Range(-7.5f, 3.0f), 0.0f);
				dust2.transform.position = new Vector3(Random.Range(-15.0f, 15.0f), Random.Range(-7.5f, 3.0f), 0.0f);
			}
		}

		info.bHumming = false;
		transform.rotation = Quaternion.Euler(0, 0, 0);

		base.Init ();

		// CheckDragonState and NormalAttack loop forever, so they run until they are stopped from
		// outside.
		ComeAnim (new System.Func<IEnumerator>[]{StateMachine, CheckDragonState, NormalAttack});
	}

	public override void CancelAllState()
	{
		CancelCurrentState();
		// The list is cleared after every coroutine in it is stopped, so the next run starts with
		// an empty list.
		foreach (Coroutine state in liUsedCoroutines) {
			StopCoroutine(state);			
		}
		liUsedCoroutines.Clear();
	}

	public override void ActionBeforeDie()
	{
		// Only the five bullet pools are freed here; the dust pools stay allocated.
		Bullets.AllFree();
		Bullet2s.AllFree();
		Bullet3s.AllFree();
		Bullet4s.AllFree();
		Jams.AllFree();
	}

	protected override void MakeMonstersSequence()
	{
		for (int i = 0; i < LoadData.liSeq.Count; i++) {
			List<string> op = new List<string> ();
			// Each entry is a comma-separated list of tokens shaped like "(name:offset)". For
			// "(교차공격:1.5)", splitting at ':' gives "(교차공격" and "1.5)". Substring(1) removes the
			// bracket from the name, and the text before ')' parses as 1.5 under the invariant
			// culture. Empty tokens from stray commas are skipped. A malformed offset makes
			// float.Parse throw.
			op.AddRange (LoadData.liSeq [i].Split (','));
			List<KeyValuePair<MonsterPattern, ObscuredFloat>> li = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

			for(int j = 0; j < op.Count; j++)
			{
				if(op[j].Length > 0)
				{
					string[] parse = op[j].Split(':');
					string pattern = parse[0].Substring(1, parse[0].Length - 1);
					float offset = float.Parse(parse[1].Substring(0, parse[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);

					// Unknown names still add an entry using NonePattern, so the sequence keeps
					// its length and offsets.
					if(dicKorPatterns.ContainsKey(pattern))
						li.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[pattern], offset));
					else	// 해당 패턴 함수가 없다면
						li.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), offset));
				}
			}

			info.liSeq.Add(li);
		}
	}

	protected override void ApplyData ()
	{
		if(LoadData.liPattern_Kor.Count >= 0)
		{
			// These names must be registered before MakeMonstersSequence runs, because it looks
			// each token up in dicKorPatterns.
			dicKorPatterns.Add("교차공격", new MonsterPattern (TwinAttack));
			dicKorPatterns.Add("보석공격", new MonsterPattern (JamAttack));
			dicKorPatterns.Add("회전공격", new MonsterPattern (OrvAttack));
			dicKorPatterns.Add("멈칫공격", new MonsterPattern (BreakAttack));

			MakeMonstersSequence();
		}
	}

	/*
	 * 마우스 포지션을 기준으로 드래곤의 회전과 포지션 예외처리를 관리한다. 
	 */
	IEnumerator CheckDragonState()
	{
		// Holds the total damage already added to AppData, so each point of HP lost is counted
		// only once.
		float fYourDmg = 0.0f;
		while(true)
		{
			info.bHumming = false;
			// Position and rotation are forced back every frame, which cancels any movement
			// applied elsewhere.
			transform.position = new Vector3(0, 9.6f, 0);
			transform.rotation = Quaternion.Euler(0, 0, 0);

			/* 드래곤 머리가 바라보는 방향 산출 */
			vMouseDir = (FirePos.transform.position - Head.transform.position).normalized;
			
			yield return null;

			// Example: with max HP 100000000 and HP 99990000, curr is 10000. If fYourDmg was 4000,
			// then 6000 is added and fYourDmg becomes 10000.
			float curr = (float)info.fMaxHP - (float)info.fHP;
			AppData.fDamageToWorldBoss += curr - fYourDmg;
			fYourDmg = curr;
		}
	}

	void IdleMode()
	{
		int nParamCnt = GetComponent<Animator>().parameterCount;

		Target = GameObject.FindGameObjectWithTag("Player");

		info.nState = (int)MonsterState.Idle;
		info.fRunSpeed = info.fDefaultModeSpeed;
		info.bHumming = false;
		// Sets att1 through attN to false, where N is the Animator's parameter count.
		for(int i = 0; i < nParamCnt; i++)
			GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
	}

	IEnumerator NormalAttack()
	{
		while(true)
		{
			// While a pattern runs, this coroutine checks again every frame. Otherwise it waits
			// 3.5 s and then fires.
			if(procCurrPattern != null)
			{
				yield return null;
			}
			else
			{
				yield return new WaitForSeconds(3.5f);
			
				// Percent of HP lost. The blast count is one per 10% lost, clamped between 1 and
				// Bullets.Count. At 65% HP the ratio is 35, giving 3 blasts; at full HP the count
				// is 0, which is clamped to 1.
				float ratio = 100.0f * (1.0f - (info.fHP / info.fMaxHP));

				int nAttackCount = Mathf.Clamp((int)(ratio / 10.0f), 1, Bullets.Count);
				for(int i = 0; i < nAttackCount; i++)
				{
					GameObject obj = Bullets.Alloc();
					Vector2 dir = (Target.transform.position - FirePos.transform.position).normalized;
					// Vector2.Angle returns an unsigned angle from 0 to 180, so downward
					// directions are mirrored. For dir (0,-1), Angle is 90 and deg is 270.
					float deg = dir.y < 0 ? 360.0f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
					
					if(obj)
					{
						obj.transform.position = FirePos.transform.position;
						obj.transform.rotation = Quaternion.Euler(0, 0, deg);
						obj.GetComponent<BlackDragonBlastCtrl>().Owner = this.gameObject;
						// Init starts the blast's own animation, which frees the object back into
						// this Pool when it ends.
						obj.GetComponent<BlackDragonBlastCtrl>().Pool = Bullets;	// 바로 풀에 반환 명령을 내려버려서... 이놈은 외래에서 직접 관리해줍니다.
						obj.GetComponent<BlackDragonBlastCtrl>().Init();
						
						// The 1 s gap only follows a successful Alloc. A failed Alloc moves
						// straight to the next iteration in the same frame.
						yield return new WaitForSeconds(1.0f);
					}
				}
			}
		}
	}

	IEnumerator TwinAttack(float _during)
	{
		info.nState = (int)MonsterState.Special;
		GetComponent<Animator>().SetBool("att1", true);

		Bullet2s.AllFree();
		Bullet3s.AllFree();

		yield return new WaitForSeconds(0.46f);
		// Half1 and Half2 each fire 8 volleys 0.65 s apart, so they keep running after this
		// pattern clears procCurrPattern about 1.96 s in.
		StartCoroutine(Half1());
		StartCoroutine(Half2());

		yield return new WaitForSeconds(1.5f);
		GetComponent<Animator>().SetBool("att1", false);
		info.nState = (int)MonsterState.Normal;

		procCurrPattern = null;
	}

	IEnumerator JamAttack(float _during)
	{
		info.nState = (int)MonsterState.Special;
		GetComponent<Animator>().SetBool("att2", true);
		Bullet4s.AllFree();
		yield return new WaitForSeconds(0.5f);

		// 각 스폰 포지션 별에서 현재 슬라이스의 방향벡터를 맥여주는 방식으로 누적합니다.
		float jam_slice = 60.0f;
		// Six offsets at radius 2, spaced 60° apart. For example, i=1 gives (1, 1.732). Shuffling
		// cpos changes the order in which the six centers fire on each run.
		Vector3[] fpos = new Vector3[6];
		List<Vector3> cpos = new List<Vector3>() { 
			new Vector3(-8.5f, 5, 0), new Vector3(0, 5, 0), new Vector3(8.5f, 5, 0),
			new Vector3(-8.5f, -5, 0), new Vector3(0, -5, 0), new Vector3(8.5f, -5, 0)};
		for(int i = 0; i < 6; i++)
		{
			float _deg = jam_slice * i;
			Vector2 _dir = (Quaternion.Euler(0, 0, _deg) * Vector3.right).normalized;
			Vector3 _pos = new Vector3(_dir.x * 2.0f, _dir.y * 2.0f, 0);
			fpos[i] = _pos;
		}

		AppData.RandomShuffle.ShuffleList<Vector3>(ref cpos);

		int idx = 0;
		// Each of the 6 waves spawns 6 offsets × 6 directions = 36 bullets, and then waits 1.5 s.
		// Across all waves, idx runs from 0 to 215.
		for(int cc = 0; cc < 6; cc++)
		{
			for(int t = 0; t < 6; t++)
			{
				for(int j = 0; j < 6; j++)
				{
					float adeg = 60.0f * j;
					Vector2 adir = Quaternion.Euler(0, 0, adeg) * Vector3.right;
					GameObject bullet = Bullet4s.Alloc(idx++);
					if(bullet)
					{
						// Each bullet starts 0.25 units out along its own direction of travel.
						Vector3 ratus = adir.normalized; ratus *= 0.25f; ratus.z = 0;
						bullet.transform.position = cpos[cc] + fpos[t] + ratus;
						bullet.transform.rotation = Quaternion.Euler(0, 0, adeg);
						bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
						bullet.GetComponent<BulletCtrl>().Pool = Bullet4s;
						bullet.GetComponent<LinearMovable>().velocity = adir * 2.5f;
						StartCoroutine(BulletScaler(bullet, 3.5f, 0.95f, 0.5f));	// 원본 스케일이 3.5 임
					}
				}
			}

			yield return new WaitForSeconds(1.5f);
		}

		yield return new WaitForSeconds(3.5f);

		GetComponent<Animator>().SetBool("att2", false);
		info.nState = (int)MonsterState.Normal;
		procCurrPattern = null;
	}

	IEnumerator OrvAttack(float _during)
	{
		info.nState = (int)MonsterState.Special;
		GetComponent<Animator>().SetBool("att2", true);
		Bullet4s.AllFree();
		Jams.AllFree();
		yield return new WaitForSeconds(0.5f);

		Vector3[] jpos = new Vector3[4] { new Vector3(-10, 5, 0), new Vector3(-3.5f, 5, 0), new Vector3(3.5f, 5, 0), new Vector3(10, 5, 0)};
		for(int jj = 0; jj < 4; jj++)
		{
			// Four jams fall at 3.5 units/s while spinning 360°/s, and each one runs Circle from
			// its current position.
			GameObject bullet = Jams.Alloc();
			if(bullet)
			{
				bullet.transform.position = jpos[jj];
				bullet.GetComponent<LinearMovable>().velocity = Vector2.down * 3.5f;
				bullet.GetComponent<LinearRotatable>().angularVelocity = (360f);
				StartCoroutine(Circle(bullet));
			}
		}

		yield return new WaitForSeconds(4.0f);

		GetComponent<Animator>().SetBool("att2", false);
		Jams.AllFree();
		info.nState = (int)MonsterState.Normal;
		procCurrPattern = null;
	}

	IEnumerator BreakAttack(float _during)
	{
		info.nState = (int)MonsterState.Special;
		Bullet4s.AllFree();
		GetComponent<Animator>().SetBool("att2", true);
		yield return new WaitForSeconds(0.5f);

		StartCoroutine(Wave());

		// The pattern holds for 3.7 s. Wave's three volleys finish about 1 s after they start.
		yield return new WaitForSeconds(3.7f);
		GetComponent<Animator>().SetBool("att2", false);
		info.nState = (int)MonsterState.Normal;
		procCurrPattern = null;
	}

	IEnumerator Half1()
	{
		float sdeg = -90;
		float slice = 30, path = 8;
		Vector2 fpos = new Vector2(0, 3);

		for(int p = 0; p < path; p++)
		{
			for(int j = 0; j < 7; j++)
			{
				// Seven directions from -90° to 90° in 30° steps, measured from straight down.
				// Each direction fans into three bullets turned 0°, -2.25° and -4.5°, because
				// ss*pp is -2.25.
				float adeg = sdeg + (slice * j);
				Vector2 adir = Quaternion.Euler(0, 0, adeg) * Vector2.down;
				float ss = -1.5f, pp = 1.5f;

				for(int ii = 0; ii < 3; ii++)
				{
					float nadeg = ss * pp * ii;
					GameObject bullet = Bullet2s.Alloc();
					Vector2 ndir = Quaternion.Euler(0, 0, nadeg) * adir;
					if(bullet)
					{
						bullet.transform.position = fpos;
						bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
						bullet.GetComponent<BulletCtrl>().Pool = Bullet2s;
						bullet.GetComponent<LinearMovable>().drag = 0.75f;
						bullet.GetComponent<LinearMovable>().force = 90;
						bullet.GetComponent<LinearMovable>().velocity = ndir * 2.5f;
					}
				}
			}

			yield return new WaitForSeconds(0.65f);
		}
	}

	IEnumerator Half2()
	{
		float sdeg_temp = -67.5f;
		float slice = 45, path = 8;
		float[] offset = new float[3] { -11.25f, 0, 11.25f };
		Vector2 fpos = new Vector2(0, 3);

		for(int p = 0; p < path; p++)
		{
			// The start angle cycles through the three offsets. For p=0, the four directions are
			// -78.75°, -33.75°, 11.25° and 56.25°, each fanned the same way as in Half1.
			sdeg_temp = -67.5f + offset[p % 3];

			for(int j = 0; j < 4; j++)
			{
				float adeg = sdeg_temp + (slice * j);
				Vector2 adir = Quaternion.Euler(0, 0, adeg) * Vector2.down;
				float ss = -1.5f, pp = 1.5f;

				for(int ii = 0; ii < 3; ii++)
				{
					float nadeg = ss * pp * ii;
					GameObject bullet = Bullet3s.Alloc();
					Vector2 ndir = Quaternion.Euler(0, 0, nadeg) * adir;
					if(bullet)
					{
						float bdeg = ndir.y < 0 ? 360.0f - Vector2.Angle(Vector2.right, ndir) : Vector2.Angle(Vector2.right, ndir);

						bullet.transform.position = fpos;
						bullet.transform.rotation = Quaternion.Euler(0, 0, bdeg);
						bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
						bullet.GetComponent<BulletCtrl>().Pool = Bullet3s;
						bullet.GetComponent<LinearMovable>().velocity = ndir * 3.0f;
					}
				}
			}

			yield return new WaitForSeconds(0.65f);
		}
	}

	IEnumerator BulletScaler(GameObject _bullet, float _start, float _end, float _during)
	{
		float timer = 0.0f;
		while(timer < _during)
		{
			float ratio = 1.0f;
			ratio = Mathf.Lerp(_start, _end, timer / _during);
			_bullet.transform.localScale = new Vector3(ratio, ratio, 1);

			yield return null;
			timer += Time.deltaTime;
		}
		// The loop exits before timer reaches _during exactly, so the end scale is set here.
		_bullet.transform.localScale = new Vector3(_end, _end, 1);
	}

	IEnumerator Circle(GameObject _center)
	{
		float slice = 90, path = 10;
		float sdeg = 30;

		for(int p = 0; p < path; p++)
		{
			for(int j = 0; j < 4; j++)
			{
				// Each round fires four bullets 90° apart, turning 10.5° per round. For p=2, the
				// angles are 51°, 141°, 231° and 321°. Ten rounds 0.45 s apart take about 4.5 s.
				float adeg = sdeg + ((10.5f) * p) + (slice * j);
				Vector2 adir = Quaternion.Euler(0, 0, adeg) * Vector2.right;
				GameObject bullet = Bullet4s.Alloc();
				if(bullet)
				{
					bullet.transform.position = _center.transform.position;
					bullet.transform.rotation = Quaternion.Euler(0, 0, adeg);
					bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
					bullet.GetComponent<BulletCtrl>().Pool = Bullet4s;
					bullet.GetComponent<LinearMovable>().velocity = adir * 5;
				}
			}

			yield return new WaitForSeconds(0.45f);
		}
	}

	IEnumerator Wave()
	{
		float sdeg = -180;
		float slice = 18, path = 3;

		for(int p = 0; p < path; p++)
		{
			// 180/18 gives 10 bullets per volley, at angles from -180° to -18° at speed 10.
			for(int j = 0; j < 180 / slice; j++)
			{
				float adeg = sdeg + (slice * j);
				Vector2 adir = Quaternion.Euler(0, 0, adeg) * Vector2.right;
				GameObject bullet = Bullet4s.Alloc();
				float cdeg = adir.y < 0 ? 360.0f - Vector2.Angle(Vector2.right, adir) : Vector2.Angle(Vector2.right, adir);
				
				if(bullet)
				{
					bullet.transform.position = FirePos.transform.position;
					bullet.transform.rotation = Quaternion.Euler(0, 0, cdeg);
					bullet.GetComponent<BulletCtrl>().Pool = Bullet4s;
					bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
					bullet.GetComponent<LinearMovable>().velocity = adir * 10.0f;
						
					StartCoroutine(StopAndGo(bullet, 0.1f, 0.1f, bullet.GetComponent<LinearMovable>().velocity));
				}
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	IEnumerator StopAndGo(GameObject _who, float _delay1, float _delay2, Vector2 _orivel)
	{
		yield return new WaitForSeconds(_delay1);
		// For a starting speed of 10, the bullet slows to 2.5 after 0.1 s and then speeds up to
		// 11.5 after another 0.1 s.
		_who.GetComponent<LinearMovable>().velocity = _orivel * 0.25f;
		yield return new WaitForSeconds(_delay2);
		_who.GetComponent<LinearMovable>().velocity = _orivel * 1.15f;
	}
}
