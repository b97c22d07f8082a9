/*
 * Controls a monster that runs its homing and spiral-fire patterns, and when it is detected it
 * picks at random between firing and backing away. Init sets speed and health, starts filling the
 * bullet pool, and passes StateMachine and CheckMcgState to ComeAnim. The patterns share
 * procCurrPattern, which each one clears when it ends. CheckMcgState reads info.nState and
 * info.bRunAway every frame to decide whether to interrupt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class TrollMgcCtrl : MonsterBase
{
	public override void Init() {
		info.fDefaultModeSpeed = 0.6f;
		info.fHP = info.fMaxHP = 2.0f;
		StartCoroutine(Bullets.InitAsync(24, 24, MyOriBullets[0]));
		base.Init ();
		ComeAnim(new System.Func<IEnumerator>[2] {StateMachine, CheckMcgState});
	}
	public override void CancelAllState() {
		CancelCurrentState ();
		// The list is emptied after stopping, so a later call does not stop the same handles
		// again.
		foreach (Coroutine procCoroutine in liUsedCoroutines) {
			StopCoroutine (procCoroutine);
		}
		liUsedCoroutines.Clear ();
	}
	protected override void MakeMonstersSequence() {
		List<KeyValuePair<MonsterPattern, ObscuredFloat>> anim = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
		anim.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
		anim.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
		info.liSeq.Add(anim);
	}
	protected override void ApplyData() {}
	private IEnumerator CheckMcgState() {
		while (true) {
			// The chosen pattern sets bRunAway or the Attack state before StartCoroutine returns,
			// so this check blocks a restart on the next frame. Fire leaves nState at None, and in
			// this class only TargetHomming and RunAway set it back to Idle.
			if (info.bDetected && !info.bRunAway && info.nState != (int)eMonsterState.Attack) {
				if (procCurrPattern != null) {
					StopCoroutine (procCurrPattern);
					procCurrPattern = null;
				}
				// The integer Range leaves out 2, so the result is 0 or 1. A 0 outside Idle starts
				// nothing, even though the old pattern has already been stopped.
				switch (Random.Range (0, 2)) {
				case 0:
					if (info.nState == (int)eMonsterState.Idle) {
						procCurrPattern = StartCoroutine (Fire (2.5f));
					}
					break;
				case 1:
					if (!info.bRunAway) {
						procCurrPattern = StartCoroutine (RunAway (1.5f));
					}
					break;
				}
			}
			yield return null;
		}
	}
	private IEnumerator TargetHomming(float _during) {
		float timer = 0;
		info.nState = (int)eMonsterState.Idle;
		info.bRunAway = false;
		while (timer < _during) {
			transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
			timer += Time.deltaTime;
			yield return null;
		}
		procCurrPattern = null;
	}
	private IEnumerator RunAway(float _during) {
		if (info.bDetected) {
			float timer = 0.0f;
			info.bRunAway = true;
			info.nState = (int)eMonsterState.Idle;
			while (timer < _during) {
				transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
				timer += Time.deltaTime;
				yield return null;
			} 
		}
		info.bRunAway = false;
		procCurrPattern = null;
	}
	private IEnumerator Fire(float _during) {
		if(!IsAttackableState()) {
			yield return null;
		} else {
			for(int a = 0;a<2;a++) {
				info.nState = (int)eMonsterState.Attack;
				GetComponent<Animator> ().SetBool ("att", true);
				SoundManager.Instance.Play("sfx_mon_attack_one_01");
				// vDir (0,1) gives a heading of 90, so Spiral starts at 60 and Spiral_Back at 120.
				float deg = info.vDir.y < 0 ? 360 - Vector2.Angle (Vector2.right, info.vDir) : Vector2.Angle (Vector2.right, info.vDir);
				StartCoroutine (Spiral (deg-30));
				yield return new WaitForSeconds (0.2f);
				
				StartCoroutine (Spiral_Back (deg+30));
				info.nState = (int)eMonsterState.None;
				GetComponent<Animator> ().SetBool ("att", false);
			}
		}
		procCurrPattern = null;
	}
	private IEnumerator Spiral(float _create_deg) {
		float start_deg = 0;
		float create_deg = _create_deg;
		for(int i=0;i<6;i++) {
			// The i%10 branch only runs at i=0, so from a base c the angles are c, c+21, c+27,
			// c+33, c+39 and c+45. Spiral_Back mirrors these downward. Two volleys of two spirals
			// use 24 bullets.
			float deg = create_deg + start_deg + 4.5f * i;
			Vector2 dir = (Vector2)(Quaternion.Euler(0, 0, deg) * (Vector3)Vector2.right);
			GameObject bullet = Bullets.Alloc();
			if(bullet) {
				bullet.GetComponent<BulletCtrl>().Owner = gameObject;
				bullet.GetComponent<BulletCtrl>().Pool = Bullets;
				bullet.transform.position = transform.position;
				bullet.GetComponent<LinearMovable> ().velocity = dir * 5.04f;
			}
			start_deg += 1.5f;
			if(i%10==0) {
				create_deg += 15.0f;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	private IEnumerator Spiral_Back(float _create_deg) {
		float start_deg = 0;
		float create_deg = _create_deg;
		for(int i=0;i<6;i++) {
			float deg = create_deg + start_deg - 4.5f * i;
			Vector2 dir = (Vector2)(Quaternion.Euler(0, 0, deg) * (Vector3)Vector2.right);
			GameObject bullet = Bullets.Alloc();
			if(bullet) {
				bullet.GetComponent<BulletCtrl>().Owner = gameObject;
				bullet.GetComponent<BulletCtrl>().Pool = Bullets;
				bullet.transform.position = transform.position;
				bullet.GetComponent<LinearMovable> ().velocity = dir * 5.04f;
			}
			start_deg -= 1.5f;
			if(i%10==0) {
				create_deg -= 15.0f;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
}
