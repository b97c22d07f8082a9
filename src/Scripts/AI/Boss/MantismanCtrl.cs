/*
 * A boss enemy that fills seven bullet pools in Awake, sets boss stats in Init, and then runs two
 * loops: CheckMantismanState, which moves it along info.vDir, and Attack, which fires a basic
 * three-way burst whenever no pattern is running. ApplyData binds four pattern names from loaded
 * data to the pattern coroutines CircleBullet, ProtectAtt, WaveAtt and BounceBall, and
 * MakeMonstersSequence turns sequence strings into (pattern, delay) lists in info.liSeq. Each
 * pattern clears procCurrPattern at its end, with CircleBullet doing this through Circle1, and
 * Attack skips its burst while procCurrPattern is set. ActionBeforeDie returns every pooled
 * object.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System; 
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStorage.UnityStorageInfo;

public class MantismanCtrl : MonsterBase
{
	private ObjectPool p1_1 = new ObjectPool(); 
	private ObjectPool p1_2 = new ObjectPool(); 
	private ObjectPool p2_1 = new ObjectPool(); 
	private ObjectPool p2_2 = new ObjectPool();
	private ObjectPool p3_1 = new ObjectPool();
	private ObjectPool p4_1 = new ObjectPool();

	private void Awake()
	{
		// Each pool is sized to the most objects one use of its pattern allocates. Bullets: 4
		// volleys of 3 = 12. p1_1: 3 aimed shots. p1_2: 12 rings of 10 = 120. p2_1 and p2_2: 10
		// each in CreateShield. p3_1: 4 rounds of 5 + 5 = 40. p4_1: 4 balls.
		StartCoroutine(Bullets.InitAsync(12, 12, MyOriBullets[0]));
		StartCoroutine(p1_1.InitAsync(3, 3, MyOriBullets[1]));
		StartCoroutine(p1_2.InitAsync(120, 120, MyOriBullets[2]));
		StartCoroutine(p2_1.InitAsync(10, 10, MyOriBullets[3]));
		StartCoroutine(p2_2.InitAsync(10, 10, MyOriBullets[4]));
		StartCoroutine(p3_1.InitAsync(40, 40, MyOriBullets[5]));
		StartCoroutine(p4_1.InitAsync(4, 4, MyOriBullets[6]));
	}
	
	public override void Init()
	{
		info.bBoss = true;
		info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 100.0f;
		info.fDetectRange = 4.0f;

		base.Init();
		ComeAnim(StateMachine, CheckMantismanState, Attack);
		SoundManager.Instance.Play("sfx_boss_03_voice_01");
	}

	public override void CancelAllState()
	{
		CancelCurrentState();

		// Stops every coroutine recorded in liUsedCoroutines after the current state is cancelled,
		// then clears the list so the same handles are not stopped again.
		foreach (Coroutine c in liUsedCoroutines)
		{
			StopCoroutine(c);
		}

		liUsedCoroutines.Clear();
	}

	public override void ActionBeforeDie()
	{ 
		Bullets.AllFree();
		p1_1.AllFree();
		p1_2.AllFree();
		p2_1.AllFree();
		p2_2.AllFree();
		p3_1.AllFree();
		p4_1.AllFree();
	}

	protected override void MakeMonstersSequence()
	{
		// Each liSeq entry is a comma-separated list of tokens shaped like "(name:delay)". For
		// "(X:2.5)", splitting on ':' gives "(X" and "2.5)"; Substring(1) drops the '(' to give
		// "X", and the delay is read up to ')' to give 2.5.
		for (int i = 0; i < LoadData.liSeq.Count; i++)
		{
			List<string> strPatterns = new List<string>(LoadData.liSeq[i].Split(','));
			List<KeyValuePair<MonsterPattern, ObscuredFloat>> liDelayMonster = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
			for (int j = 0; j < strPatterns.Count; j++)
			{
				// Empty tokens, such as those left by a trailing comma, are skipped.
				if (strPatterns[j].Length > 0)
				{
					string[] strArryPattern = strPatterns[j].Split(':');
					string pattern = strArryPattern[0].Substring(1, strArryPattern[0].Length - 1);
                     // Parsing uses InvariantCulture so that '.' is read as the decimal point
                     // whatever the device locale. A token with no ':' or no ')' makes the
                     // indexing or Substring call throw.
                     float delay = float.Parse(strArryPattern[1].Substring(0, strArryPattern[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);

					// Unknown names still add an entry, bound to NonePattern, so that the delays
					// of the entries after it keep their positions in the sequence.
					if (dicKorPatterns.ContainsKey(pattern))
					{
						liDelayMonster.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[pattern], delay));
					}
					else
					{
                        liDelayMonster.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), delay));
					}
				}
			}

			info.liSeq.Add(liDelayMonster);
		}
	}

	protected override void ApplyData()
	{
		// Pattern names are registered and the sequence is built only when loaded pattern data
		// exists.
		if(LoadData.liPattern_Kor.Count > 0)
		{
			dicKorPatterns.Add("원형탄막", new MonsterPattern(CircleBullet));
			dicKorPatterns.Add("결계공격", new MonsterPattern(ProtectAtt));
			dicKorPatterns.Add("칼날발사", new MonsterPattern(WaveAtt));
			dicKorPatterns.Add("탱탱볼", new MonsterPattern(BounceBall));
			MakeMonstersSequence();
		} 
	}

	IEnumerator CheckMantismanState()
	{
		while(true)
		{
			// The boss moves only while it has a target and bHumming is set. Circle1 clears
			// bHumming so the boss holds still while it fires its rings.
			if(Target != null && info.bHumming == true)
				transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;

			yield return null;
		}
	}

	void IdleMode()
	{
         // Clears att1 through attN, where N is the Animator's parameter count. With 3 parameters,
         // att1, att2 and att3 are set false.
         int parmCount = GetComponent<Animator>().parameterCount;

         Target = GameObject.FindGameObjectWithTag("Player");
         info.nState = 0;
         info.fRunSpeed = info.fDefaultModeSpeed;
         for (int i = 0; i < parmCount; i++)
         {
             GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);             
         }
     }

	IEnumerator Attack()
	{
		while(true)
		{
			// The basic burst runs only between patterns. The 1.5 s wait at the bottom also sets
			// how often the loop polls while a pattern is running.
			if(procCurrPattern == null)
			{
               info.nState = 2;
               GetComponent<Animator>().SetBool("att1", true);
               yield return new WaitForSeconds(1.0f);
               info.nState = 0;
               GetComponent<Animator>().SetBool("att1", false);
               SoundManager.Instance.Play("sfx_boss_03_blade_01");
               Vector2 dir = info.vDir.normalized;
               float slice = 45f;
               float sdeg = -slice;
               float ori, deg;
               // Vector2.Angle returns an unsigned angle between 0 and 180, so it is mirrored when
               // y < 0 to give a full 0–360 heading. For example, dir (0,-1) gives 360 - 90 = 270.
               ori = dir.y < 0 ? 360f - Vector2.Angle(Vector2.right, dir)
                               : Vector2.Angle(Vector2.right, dir);
               // Fires 4 volleys 0.15 s apart. Each volley holds 3 bullets at ori - 45, ori and
               // ori + 45 degrees, moving at 7.5.
               for(int i=0; i<4; i++)
               {
                    for (int j = 0; j < 3; j++)
                    {
                         deg = sdeg + slice * j;
                         GameObject p = Bullets.Alloc();
                         Quaternion q = Quaternion.Euler(0f, 0f, ori + deg);
                         if (p)
                         {
                              p.GetComponent<BulletCtrl>().Pool = Bullets;
                              p.GetComponent<BulletCtrl>().Owner = gameObject;
                              p.transform.position = transform.position;
                              p.transform.rotation = q;
                              p.GetComponent<LinearMovable>().velocity = (q * Vector2.right).normalized * 7.5f;
                         }
                    }
                    yield return new WaitForSeconds(0.15f);
               }
            }

            yield return new WaitForSeconds(1.5f);
        }
	}

	IEnumerator CircleBullet(float _during)
	{
		info.nState = 2;
		// Basic-burst bullets still in flight are recalled before the ring pattern starts.
		Bullets.AllFree();
		GetComponent<Animator>().SetBool("att2", true);
		SoundManager.Instance.Play("sfx_boss_03_one_tanmak_01");
		// The three child coroutines run in parallel, and this pattern returns after one frame.
		// Circle1 lasts 12 × 0.2875 = 3.45 s, the same span as Rotate, and Circle1 is what ends
		// the pattern.
		StartCoroutine(Circle1());
		StartCoroutine(Rotate(3.45f));
		StartCoroutine(Shoot(1.15f));
		yield return null;
	}

	IEnumerator ProtectAtt(float _during)
	{
		GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Mantisman_Ment2"), 1.5f);
		info.nState = 2;
		GetComponent<Animator>().SetBool("att2", true);
		yield return new WaitForSeconds(1.15f);
		info.nState = 0;
		GetComponent<Animator>().SetBool("att2", false);
		SoundManager.Instance.Play("sfx_boss_03_limit_01");
		// CreateShield runs on its own coroutine, so the pattern ends at once while the shield
		// pieces and bullets stay alive.
		StartCoroutine(CreateShield());
		procCurrPattern = null;
	}

	IEnumerator WaveAtt(float _during)
	{
		info.nState = 2;
		p3_1.AllFree();
		float slice = 6f;
		// Each of the 4 rounds has a 0.45 s windup. Five blades then leave "Weapon (1)" around
		// vDir turned +15°, with offsets -15, -9, -3, 3 and 9 (sdeg + 6j), so they span +0° to
		// +24°. After 0.6 s, five more leave "Weapon" around vDir turned -15°, spanning -30° to
		// -6°.
		for (int i=0; i<4; i++)
		{
			GetComponent<Animator>().SetBool("att3", true); 
			yield return new WaitForSeconds(0.45f);
			float sdeg = -15f;
			for (int j = 0; j < 5; j++)
			{
				// vDir is read again for every blade, so each fan follows the target's current
				// direction.
				Vector2 dir = info.vDir.normalized;
				Vector2 rdir = Quaternion.Euler(0f, 0f, 15f) * dir;
				float deg = sdeg + slice * j;

				GameObject p = p3_1.Alloc();
				if (p)
				{
					p.GetComponent<BulletCtrl>().Owner = gameObject;
					p.GetComponent<BulletCtrl>().Pool = p3_1;
					p.transform.position = transform.Find("Weapon (1)").position;
					p.GetComponent<LinearMovable>().velocity = Quaternion.Euler(0f, 0f, deg) * rdir * 5.04f;
				}
			}

			yield return new WaitForSeconds(0.6f);
			for (int j = 0; j < 5; j++)
			{
				Vector2 dir = info.vDir.normalized;
				Vector2 ldir = Quaternion.Euler(0f, 0f, -15f) * dir;
				float deg = sdeg + slice * j;
				GameObject p = p3_1.Alloc();
				if (p)
				{
					p.GetComponent<BulletCtrl>().Owner = gameObject;
					p.GetComponent<BulletCtrl>().Pool = p3_1;
					p.transform.position = transform.Find("Weapon").position;
					p.GetComponent<LinearMovable>().velocity = Quaternion.Euler(0f, 0f, deg) * ldir * 5.04f;
				}
			}

			info.nState = 0;
			GetComponent<Animator>().SetBool("att3", false);
		}
		procCurrPattern = null;
	}

	IEnumerator BounceBall(float _during)
	{
		info.nState = 2;
		GetComponent<Animator>().SetBool("att3", true);
		yield return new WaitForSeconds(0.45f);
		p4_1.AllFree();
		SoundManager.Instance.Play("sfx_skill_wind_cutter_01");
		for(int i=0; i<4; i++)
		{
          GameObject p = p4_1.Alloc();         
          if (p)
          {
               p.GetComponent<Mantisman_BoundBallCtrl>().Owner = gameObject;
               p.GetComponent<Mantisman_BoundBallCtrl>().Pool = p4_1;
               p.transform.position = transform.position;
               // The four balls leave at 0, 90, 180 and 270 degrees from vDir.
               p.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0f, 0f, 90f * i) * info.vDir) * 10f;
               p.GetComponent<LinearRotatable>().angularVelocity = 1800f;
               p.GetComponent<Mantisman_BoundBallCtrl>().Init();
          }
		}

		info.nState = 0;
		GetComponent<Animator>().SetBool("att3", false);
		procCurrPattern = null;
	}

	IEnumerator Circle1()
	{
		float tslice = 0.2875f;
		float slice = 36f;
		float r = 2f;
		float deg = 0f;
		// Precomputes 10 points on a circle of radius 2, spaced 36 degrees apart.
		Vector2[] poss = new Vector2[10];
		// The center is captured once, so every ring comes from where the boss stood when the
		// pattern began.
		Vector3 center = transform.position;
		
		for(int i=0; i<10; i++)
		{
			poss[i] = new Vector2(r * Mathf.Cos(slice * i * Mathf.Deg2Rad), r * Mathf.Sin(slice * i * Mathf.Deg2Rad));
		}

		info.bHumming = false;
		for(int i=0; i<12; i++)
		{
			for(int j=0; j<10; j++)
			{
				// Rotates each base point by deg with the 2D rotation matrix, and fires outward
				// along deg + 36j. On the second ring deg is 10.5, so point j = 1 fires at 46.5
				// degrees.
				float cosf = Mathf.Cos(deg * Mathf.Deg2Rad);
				float sinf = Mathf.Sin(deg * Mathf.Deg2Rad);
				Vector3 pos = new Vector3((cosf * poss[j].x - sinf * poss[j].y),
					(sinf * poss[j].x + cosf * poss[j].y),
					0f);
				Vector2 dir = (Quaternion.Euler(0f, 0f, deg + slice * j) * Vector2.right).normalized;

				GameObject p = p1_2.Alloc(); 
				if(p)
				{
					p.GetComponent<BulletCtrl>().Owner = gameObject;
					p.GetComponent<BulletCtrl>().Pool = p1_2;
					p.transform.position = center + pos;
					p.transform.rotation = Quaternion.Euler(0f, 0f, deg + slice * j);
					p.GetComponent<LinearMovable>().velocity = dir * 6.05f;
				}
			}
			yield return new WaitForSeconds(tslice);
			// Each ring is turned 10.5 degrees from the last one, which makes the spiral.
			deg += 10.5f;
		}

		info.bHumming = true;
		info.nState = 0;
		GetComponent<Animator>().SetBool("att2", false);
		procCurrPattern = null;
	}

	IEnumerator Rotate(float _during)
	{
		float timer = 0f;
		float deg = 0f;
		while(timer < _during)
		{
			yield return null;
			timer += Time.deltaTime;
			// Spins at 1.15 turns per second, about 3.97 turns over 3.45 s. The last angle is kept
			// when the loop ends.
			deg += (Time.deltaTime * 1.15f) * 360f;
			transform.rotation = Quaternion.Euler(0f, 0f, deg);
		}
	}

	IEnumerator Shoot(float _during)
	{
		// Three aimed shots, each _during/3 apart. With 1.15 s that is about 0.383 s.
		float tslice	= _during / 3f;
		for (int i = 0; i < 3; i++)
		{
			Vector2 dir = info.vDir.normalized;
			float deg = dir.y < 0 ? 360f - Vector2.Angle(Vector2.right, dir)
								  : Vector2.Angle(Vector2.right, dir);
			GameObject p = p1_1.Alloc();
			if(p)
			{
				p.GetComponent<BulletCtrl>().Pool = p1_1;
				p.GetComponent<BulletCtrl>().Owner = gameObject;
				p.transform.position = transform.position;
				p.transform.rotation = Quaternion.Euler(0f, 0f, deg);
				p.GetComponent<LinearMovable>().velocity = dir * 6.05f;
			}
			yield return new WaitForSeconds(tslice);
		}
	}

	IEnumerator CreateShield()
	{
		float slice = 36f;
		float r = 3f;
		float deg = slice / 2f;
		Vector2[] poss = new Vector2[10];
		// The player's position is captured once, so the ring forms around where the player stood
		// when it was cast.
		Vector3 center = Target.transform.position;

		p2_1.AllFree();
		p2_2.AllFree();

		for (int i = 0; i < 10; i++)
		{
			poss[i] = new Vector2(r * Mathf.Cos(slice * i * Mathf.Deg2Rad), r * Mathf.Sin(slice * i * Mathf.Deg2Rad));
			// The bullet ring uses the shield points turned by 18 degrees (deg = slice/2) and
			// scaled by 1.25 to a radius of 3.75. For i = 0 this gives about (3.57, 1.16).
			float cosf = Mathf.Cos(deg * Mathf.Deg2Rad) * 1.25f;
			float sinf = Mathf.Sin(deg * Mathf.Deg2Rad) * 1.25f;
			Vector3 ppos = (Vector3)poss[i];
			Vector3 pos = new Vector3((cosf * poss[i].x - sinf * poss[i].y),
				(sinf * poss[i].x + cosf * poss[i].y),
				0f);
			Vector2 dir = (Quaternion.Euler(0f, 0f, slice * i) * Vector2.right).normalized;

			GameObject o = p2_1.Alloc();
			if(o)
			{
				// Each shield piece is turned to face -dir, which points it inward toward the
				// center.
				Vector2 realdir = -dir;
				float rrealdeg = realdir.y < 0 ? 360f - Vector2.Angle(Vector2.right, realdir)
											   : Vector2.Angle(Vector2.right, realdir);
				o.GetComponent<Mantisman_ShieldCtrl>().Owner = gameObject;
				o.GetComponent<Mantisman_ShieldCtrl>().Pool = p2_1;
				o.transform.position = center + ppos;
				o.transform.rotation = Quaternion.Euler(0f, 0f, rrealdeg);
				o.GetComponent<Mantisman_ShieldCtrl>().Init();
			}
			GameObject p = p2_2.Alloc();
			if (p)
			{
				// Each bullet aims at the target's current position and drifts there slowly, at
				// speed 1.
				Vector2 tempDir = ((Vector2)(Target.transform.position - (center + pos))).normalized;
				float deg2 = tempDir.y < 0 ? 360f - Vector2.Angle(Vector2.right, tempDir)
										   : Vector2.Angle(Vector2.right, tempDir);
				p.GetComponent<BulletCtrl>().Owner = gameObject;
				p.GetComponent<BulletCtrl>().Pool = p2_2;
				p.transform.position = center + pos;
				p.transform.rotation = Quaternion.Euler(0f, 0f, deg2);
				p.GetComponent<LinearMovable>().velocity = tempDir * 1f;
			}
		}

		// The bullets are recalled after 5 s. Shield pieces free themselves after 2 s in
		// Mantisman_ShieldCtrl.
		yield return new WaitForSeconds(5f);
		p2_2.AllFree();
	}
}
