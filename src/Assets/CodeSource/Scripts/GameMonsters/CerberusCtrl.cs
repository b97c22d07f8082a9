/*
 * Runs a boss that never moves and fires from three heads. Awake fills seven object pools from
 * MyOriBullets. Init sets the boss stats, starts FreezeTransform, and passes StateMachine,
 * CheckCerberusState and NormalAttack to ComeAnim. ApplyData links six Korean pattern names to
 * coroutines, and MakeMonstersSequence parses the loaded sequence text into (pattern, time) pairs
 * in info.liSeq. Each pattern sets info.nState to 2, spawns pooled shots, then sets it back to 1
 * and clears procCurrPattern. NormalAttack fires only while procCurrPattern is null or bCross is
 * set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class CerberusCtrl : MonsterBase
{
	/// <summary>
	/// Spawn points for each head's shots. Each head aims along the direction from its head object
	/// to its fire point.
	/// </summary>
	public GameObject RightFirePos;
	public GameObject LeftFirePos;
	public GameObject CenterFirePos;

	public GameObject RightHead;
	public GameObject LeftHead;
	public GameObject CenterHead;

	public Vector2 vCerberusDir = Vector2.down;
	/// <summary>
	/// These are only starting values: CheckCerberusState overwrites all three every frame.
	/// CerberusHandAreaCtrl reads vCenterHeadDir to rotate its hand.
	/// </summary>
	public Vector2 vRightHeadDir = Vector2.right;
	public Vector2 vLeftHeadDir = Vector2.left;
	public Vector2 vCenterHeadDir = Vector2.down;


	/// <summary>
	/// Separate pools for NormalAttack shots, HandAtt markers and hands, BoneAtt bones, and BoomAtt
	/// orbs and their bursts. The inherited Bullets pool is shared by BigWave, Spiral and Line.
	/// </summary>
	ObjectPool NBullets = new ObjectPool();
	ObjectPool Foots = new ObjectPool();
	ObjectPool Hand = new ObjectPool();
	ObjectPool Bones = new ObjectPool();
	ObjectPool Centers = new ObjectPool();
	ObjectPool Fires = new ObjectPool();
	/// <summary>
	/// True only while BoneAtt drops its bones, so NormalAttack keeps firing even though a pattern
	/// is running.
	/// </summary>
	bool bCross = false;

	// Use this for initialization

	private void Awake()
	{
		// MyOriBullets needs seven prefabs, indexes 0 to 6, one per pool in the order of these
		// calls.
		StartCoroutine(Bullets.InitAsync(300, 30, MyOriBullets[0]));
		StartCoroutine(NBullets.InitAsync(72, 36, MyOriBullets[1]));
		StartCoroutine(Foots.InitAsync(50, 25, MyOriBullets[2]));
		StartCoroutine(Hand.InitAsync(50, 25, MyOriBullets[3]));
		StartCoroutine(Bones.InitAsync(80, 20, MyOriBullets[4]));
		StartCoroutine(Centers.InitAsync(3, 3, MyOriBullets[5]));
		StartCoroutine(Fires.InitAsync(60, 30, MyOriBullets[6]));
	}

	void Start () {
        info.bHumming = false;
        transform.rotation = Quaternion.Euler(0f, 0f, 0f);
    }

    public override void Init()
    {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
		info.fHP = info.fMaxHP = 100f;
		info.fDetectRange = 4f;
        info.bHumming = false;
        transform.rotation = Quaternion.Euler(0f, 0f, 0f);

        base.Init();

		// Runs for the boss's whole life and puts it back at vInitPos with zero rotation every
		// frame, so nothing else can move or turn it.
		StartCoroutine(FreezeTransform());
		ComeAnim(StateMachine, CheckCerberusState, NormalAttack);

		SoundManager.Instance.Play("sfx_boss_08_voice_01");
    }

	public override void CancelAllState()
    {
		CancelCurrentState();

		// Stops each coroutine recorded in liUsedCoroutines, then empties the list so later
		// cancels don't reuse stale handles.
		foreach (Coroutine cr in liUsedCoroutines)
 		{
 			StopCoroutine(cr);
 		}

 		liUsedCoroutines.Clear();
	}

	public override void ActionBeforeDie()
	{
		Bullets.AllFree();
		Foots.AllFree();
		Hand.AllFree();
		Bones.AllFree();
		Centers.AllFree();
		Fires.AllFree();
	}

	protected override void MakeMonstersSequence()
	{
		for (int i = 0; i < LoadData.liSeq.Count; i++)
		{
			// Each row is a comma-separated list of tokens such as "(뼈다귀:2.5)". A trailing comma
			// gives an empty token, which the length check skips.
			List<string> ActionList = new List<string>(LoadData.liSeq[i].Split(','));
			
			List<KeyValuePair<MonsterPattern, ObscuredFloat>> dicPatternSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
			for (int j = 0; j < ActionList.Count; j++)
			{
				if (ActionList[j].Length > 0)
				{
					string[] val = ActionList[j].Split(':');  // ex) "다중공격:1.2"
					// For "(뼈다귀:2.5)", val is "(뼈다귀" and "2.5)". Dropping the first character
					// gives the name 뼈다귀, and the next line reads up to ')' to get 2.5.
					string PatternName = val[0].Substring(1, val[0].Length - 1); // 괄호를 빼낸 함수 명 
					// InvariantCulture keeps '.' as the decimal point on any device locale. A
					// token with no ':' or no ')' throws here rather than being skipped.
					float timer = float.Parse((val[1].Substring(0, val[1].IndexOf(')'))), System.Globalization.CultureInfo.InvariantCulture);  // ':' 다음값(몬스터행동수행시간을 파싱해서 timer에 저장) 

					if (dicKorPatterns.ContainsKey(PatternName))
					{
						dicPatternSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[PatternName], timer));
					}
					else
					{
						// An unknown name still takes its slot and timer, bound to NonePattern, so
						// step positions stay aligned with the text.
						dicPatternSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), timer));
					}
				}
			}
			info.liSeq.Add(dicPatternSeq);
		}
	}

	protected override void ApplyData()
	{
	    if (LoadData.liPattern_Kor.Count >= 0)
	    {
			// A sequence token can select only these six names, and they must be registered before
			// MakeMonstersSequence looks them up.
			dicKorPatterns.Add("뼈다귀", new MonsterPattern(BoneAtt));
			dicKorPatterns.Add("브레스공격", new MonsterPattern(BreathAtt));
			dicKorPatterns.Add("이중공격", new MonsterPattern(BoomAtt));
			dicKorPatterns.Add("옆면공격", new MonsterPattern(SideAtt));
			dicKorPatterns.Add("발도장", new MonsterPattern(HandAtt));
			dicKorPatterns.Add("파형공격", new MonsterPattern(BigWave));

			MakeMonstersSequence();
		}
	}

	IEnumerator CheckCerberusState()
	{
		while (true)
		{
			// Rebuilt every frame from where each head and its fire point sit now, so every volley
			// follows the current aim.
			vRightHeadDir = (RightFirePos.transform.position - RightHead.transform.position).normalized;
			vLeftHeadDir = (LeftFirePos.transform.position - LeftHead.transform.position).normalized;
			vCenterHeadDir = (CenterFirePos.transform.position - CenterHead.transform.position).normalized;

			yield return null;
		}
	}

    void IdleMode()
    {
		int count = GetComponent<Animator>().parameterCount;

        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = 0;
        info.fRunSpeed = info.fDefaultModeSpeed;
        info.bHumming = false;

		// Clears att1 through attN, where N is the animator's total parameter count, so this
		// depends on the attack bools being named that way.
		for (int i = 0; i < count; i++)
		{
			GetComponent<Animator>().SetBool(string.Format("att{0}", i+1), false);
		}
    }

    IEnumerator FreezeTransform()
    {
		while (true)
		{
            info.bHumming = false;

			transform.position = vInitPos;
			transform.rotation = Quaternion.Euler(0f, 0f, 0f);

			yield return null;
		}
    }

	IEnumerator NormalAttack()
	{
		while (true)
		{
			// The wait comes first, so the first volley fires four seconds after the loop starts.
			yield return new WaitForSeconds(4f);

			// Fires when no pattern is running, or during BoneAtt while bCross is true. Otherwise
			// the else branch yields one frame and the loop waits four more seconds.
			if (procCurrPattern == null || (procCurrPattern != null && bCross))
			{
				// slice is 22.5°, so i = 0..7 gives offsets -90, -67.5 … 67.5 around each head's
				// aim. That is 8 shots per head and 24 per volley, at 6.1 units/s.
				float slice = 360f / 16f;
				for (int i = 0; i < 8; i++)
				{
					float deg = -90f + slice * i;

					GameObject clone = NBullets.Alloc();
					// Alloc can return nothing when no pooled object is free; that shot is then
					// skipped.
					if (clone)
					{
						clone.GetComponent<BulletCtrl>().Pool = NBullets;
						clone.GetComponent<BulletCtrl>().Owner = gameObject;
						clone.transform.position = RightFirePos.transform.position;
						clone.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0f, 0f, deg) * vRightHeadDir) * 6.1f;
					}

					clone = NBullets.Alloc();
					if (clone)
					{
						clone.GetComponent<BulletCtrl>().Pool = NBullets;
						clone.GetComponent<BulletCtrl>().Owner = gameObject;
						clone.transform.position = LeftFirePos.transform.position;
						clone.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0f, 0f, deg) * vLeftHeadDir) * 6.1f;
					}

					clone = NBullets.Alloc();
					if (clone)
					{
						clone.GetComponent<BulletCtrl>().Pool = NBullets;
						clone.GetComponent<BulletCtrl>().Owner = gameObject;
						clone.transform.position = CenterFirePos.transform.position;
						clone.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0f, 0f, deg) * vCenterHeadDir) * 6.1f;
					}
				}
			}
            else if(procCurrPattern != null && !bCross)
            {
                yield return null;
			}
		}
	}

	IEnumerator BoneAtt(float _during)
	{
		info.nState = 2;
        GetComponent<Animator>().SetBool("att2", true);

        yield return new WaitForSeconds(1.15f);

        GetComponent<Animator>().SetBool("att2", false);

        bCross = true;
		// Frees every bone left from an earlier rain before the new one.
		Bones.AllFree();

		SoundManager.Instance.Play("sfx_boss_08_foot_startsign_01");

		// Drops one bone every 0.1 s, Bones.Count in all. Each starts at a random x from -16 to 16
		// and y from 7 to 7.5, falls at 7.92 units/s and spins 360°/s.
		for (int i = 0; i < Bones.Count; i++)
		{
			GameObject bone = Bones.Alloc();
			if (bone)
			{
				bone.GetComponent<BulletCtrl>().Owner = gameObject;
				bone.GetComponent<BulletCtrl>().Pool = Bones;

				bone.transform.position = new Vector3(Random.Range(-16f, 16f), Random.Range(7f, 7.5f), 0f);
				bone.GetComponent<LinearMovable>().velocity = Vector2.down * 7.92f;
				bone.GetComponent<LinearRotatable>().angularVelocity = 360f;
			}
			
			yield return new WaitForSeconds(0.1f);
		}

		bCross = false;
		info.nState = 1;
        // Clearing procCurrPattern marks the pattern as done; NormalAttack checks it before each
        // volley.
        procCurrPattern = null;
    }

	IEnumerator BreathAtt(float _during)
	{
		// The boss needs a child named breathArea. CerberusFlameCtrl also damages only targets
		// touching this object's PolygonCollider2D.
		GameObject area = transform.Find("breathArea").gameObject;

		yield return new WaitForSeconds(1.3f);

		// After a 1.3 s pause the area blinks three times, 0.07 s on and 0.07 s off (0.42 s in
		// all). It then stays on for the breath.
		for (int i = 0; i < 3; i++)
		{
			yield return new WaitForSeconds(0.07f);
			area.SetActive(true);
			yield return new WaitForSeconds(0.07f);
			area.SetActive(false);
		}

        area.SetActive(true);

		info.nState = 2;
        GetComponent<Animator>().SetBool("att2", true);

		SoundManager.Instance.Play("sfx_boss_08_breath_01");

		// Each head needs a child named Cerberus_Flame. Particles start 1.05 s after the flames
		// appear, and everything shuts off 3.55 s later, about 6.3 s for the whole pattern.
		GameObject f1 = CenterHead.transform.Find("Cerberus_Flame").gameObject;
		GameObject f2 = LeftHead.transform.Find("Cerberus_Flame").gameObject;
		GameObject f3 = RightHead.transform.Find("Cerberus_Flame").gameObject;
		f1.SetActive(true); f2.SetActive(true); f3.SetActive(true);
		yield return new WaitForSeconds(1.05f);
		f1.GetComponentInChildren<ParticleSystem>().Play(); f2.GetComponentInChildren<ParticleSystem>().Play(); f3.GetComponentInChildren<ParticleSystem>().Play();

		yield return new WaitForSeconds(3.55f);
        GetComponent<Animator>().SetBool("att2", false);
		f1.SetActive(false); f2.SetActive(false); f3.SetActive(false);
		area.SetActive(false);

		info.nState = 1;
        procCurrPattern = null;
    }

	IEnumerator BoomAtt(float _during)
	{
		info.nState = 2;
        GetComponent<Animator>().SetBool("att2", true);

        yield return new WaitForSeconds(1.05f);

        GetComponent<Animator>().SetBool("att2", false);

		Centers.AllFree();
		Fires.AllFree();

		SoundManager.Instance.Play("sfx_boss_08_beads_01");

		// Fires three orbs, one from each fire point, falling at 3 units/s. Each orb gets its own
		// Boom coroutine, which bursts it 1.5 s later.
		GameObject center = Centers.Alloc();
		if (center)
		{
			center.GetComponent<BulletCtrl>().Owner = gameObject;
			center.GetComponent<BulletCtrl>().Pool = Centers;

			center.transform.position = LeftFirePos.transform.position;
			center.GetComponent<LinearMovable>().velocity = Vector2.down * 3f;

			StartCoroutine(Boom(center));
		}

		center = Centers.Alloc();
		if (center)
		{
			center.GetComponent<BulletCtrl>().Owner = gameObject;
			center.GetComponent<BulletCtrl>().Pool = Centers;

			center.transform.position = RightFirePos.transform.position;
			center.GetComponent<LinearMovable>().velocity = Vector2.down * 3f;

			StartCoroutine(Boom(center));
		}

		center = Centers.Alloc();
		if (center)
		{
			center.GetComponent<BulletCtrl>().Owner = gameObject;
			center.GetComponent<BulletCtrl>().Pool = Centers;

			center.transform.position = CenterFirePos.transform.position;
			center.GetComponent<LinearMovable>().velocity = Vector2.down * 3f;

			StartCoroutine(Boom(center));
		}

		// This wait matches Boom's 1.5 s delay, so the pattern ends about when the bursts fire.
		// The Boom coroutines keep running on their own.
		yield return new WaitForSeconds(1.5f);

		info.nState = 1;
        procCurrPattern = null;
    }

	IEnumerator SideAtt(float _during)
	{
		info.nState = 2;
        GetComponent<Animator>().SetBool("att3", true);

		yield return new WaitForSeconds(1.1f);

		Bullets.AllFree();

		SoundManager.Instance.Play("sfx_boss_08_wave&side_01");

		// Five waves 0.15 s apart, each starting one spiral from each side edge at x ±16. Each
		// spiral fires 30 shots over 3 s, so shots keep coming well after this pattern ends, 300
		// in all.
		for (int i = 0; i < 5; i++)
		{
			// On the right, Vector2.right turned -90° points down, and -6° steps sweep through
			// left to almost straight up, so the shots fan inward. The left call mirrors this with
			// +6° steps from down through right.
			StartCoroutine(Spiral(30, -90f, -180f, Vector2.right, new Vector3(16f, 0f, 0f)));
			StartCoroutine(Spiral(30, 90f, 180f, Vector2.left, new Vector3(-16f, 0f, 0f)));
			yield return new WaitForSeconds(0.15f);
		}

        GetComponent<Animator>().SetBool("att3", false);

		info.nState = 1;
        procCurrPattern = null;
    }

	IEnumerator HandAtt(float _during)
	{
		SoundManager.Instance.Play("sfx_boss_08_bone_01");

		info.nState = 2;

		// Clears both pools, then pairs one hand with one foot marker every 0.1 s: 50 markers over
		// 5 s.
		Hand.AllFree();
		Foots.AllFree();

		for (int i = 0; i < 50; i++)
		{	
			GameObject hand = Hand.Alloc();
			GameObject foot = Foots.Alloc();

			if (foot)
			{
				foot.GetComponent<CerberusHandAreaCtrl>().Pool = Foots;
				foot.GetComponent<CerberusHandAreaCtrl>().Owner = gameObject;
				foot.GetComponent<CerberusHandAreaCtrl>().hand = hand;

				// Target must already hold the player here. Each marker lands at a random offset
				// of up to 8 left or right and 7 up or down from it, and its Init runs the strike.
				foot.transform.position = Target.transform.position + new Vector3(Random.Range(-8f, 8f), Random.Range(-7f, 7f), 0f);
				foot.GetComponent<CerberusHandAreaCtrl>().Init();
			}

			yield return new WaitForSeconds(0.1f);
		}

		info.nState = 1;
        procCurrPattern = null;
    }

	IEnumerator BigWave(float _during)
	{
		info.nState = 2;
        GetComponent<Animator>().SetBool("att2", true);

		yield return new WaitForSeconds(1.05f);

		Bullets.AllFree();

		// slice is 9°, so j = 0..19 spans -90° to 81° around straight down, a half-circle fan.
		// Eight fans 0.25 s apart give 160 shots at 4.54 units/s.
		int count = 20;
		float fMax = 180f;
		float slice = fMax / count;
		Vector3 center = CenterFirePos.transform.position;

		SoundManager.Instance.Play("sfx_boss_08_wave&side_01");

		for (int i = 0; i < 8; i++)
		{	
			for (int j = 0; j < count; j++)
			{
				float bdeg = -(fMax / 2) + (slice * j);
				Vector2 bdir = Quaternion.Euler(0f, 0f, bdeg) * Vector2.down;

				GameObject bullet = Bullets.Alloc();
				if (bullet)
				{
					bullet.GetComponent<BulletCtrl>().Owner = gameObject;
					bullet.GetComponent<BulletCtrl>().Pool = Bullets;

					bullet.transform.position = center;
					bullet.GetComponent<LinearMovable>().velocity = bdir * 4.54f;
				}
			}

			yield return new WaitForSeconds(0.25f);
		}

        GetComponent<Animator>().SetBool("att2", false);
		info.nState = 1;
        procCurrPattern = null;
    }

	void Line1(GameObject _fpos, Vector2 _dir, float _slice, float _speed)
	{
		Line(1, _fpos, _dir, _slice, _speed);
	}

	void Line2(GameObject _fpos, Vector2 _dir, float _slice, float _speed)
	{
		Line(2, _fpos, _dir, _slice, _speed);
	}

	void Line3(GameObject _fpos, Vector2 _dir, float _slice, float _speed)
	{
		Line(3, _fpos, _dir, _slice, _speed);
	}

	void Line(int _line, GameObject _fpos, Vector2 _dir, float _slice, float _speed)
	{
		for (int i = 0; i < _line; i++)
		{
			// Offsets start at -slice and step by slice. With 15°, Line3 fires at -15, 0 and 15,
			// Line2 at -15 and 0, and Line1 at -15 only.
			float deg = -_slice + (_slice * i);
			Vector2 dir = Quaternion.Euler(0f, 0f, deg) * _dir;
			
			GameObject clone = Bullets.Alloc();
			if (clone)
			{
				clone.GetComponent<BulletCtrl>().Pool = Bullets;
				clone.GetComponent<BulletCtrl>().Owner = gameObject;
				clone.transform.position = _fpos.transform.position;
				clone.GetComponent<LinearMovable>().velocity = dir * _speed;
			}
		}
	}

	IEnumerator Spiral(int _count, float _startdeg, float _maxdeg, Vector2 _dir, Vector3 _center)
	{
		// Angle step between shots. SideAtt's 30 shots over ±180° give steps of ±6°.
		float slice = _maxdeg / _count;

		for (int i = 0; i < _count; i++)
		{
			float deg = _startdeg + (slice * i);
			Vector2 bdir = Quaternion.Euler(0f, 0f, deg) * _dir;

			GameObject bullet = Bullets.Alloc();
			if (bullet)
			{
				bullet.GetComponent<BulletCtrl>().Owner = gameObject;
				bullet.GetComponent<BulletCtrl>().Pool = Bullets;

				bullet.transform.position = _center;
				bullet.GetComponent<LinearMovable>().velocity = bdir * 7.3f;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	IEnumerator Boom(GameObject _center)
	{	
		yield return new WaitForSeconds(1.5f);

		// Twenty shots 18° apart cover the full circle, starting to the right, from where the orb
		// is at the moment of the burst.
		float slice = 18f;

		for (int i = 0; i < 20; i++)
		{
			float bdeg = slice * i;
			Vector2 bdir = Quaternion.Euler(0f, 0f, bdeg) * Vector2.right;

			GameObject bullet = Fires.Alloc();
			if (bullet)
			{
				bullet.GetComponent<BulletCtrl>().Owner = gameObject;
				bullet.GetComponent<BulletCtrl>().Pool = Fires;

				bullet.transform.position = _center.transform.position;
				bullet.GetComponent<LinearMovable>().velocity = bdir * 5.04f;
			}
		}
	}
}
