/*
 * Controls a monster that homes along info.vDir and, when detected while Idle, fires three rounds
 * of bullet fans from its two wing children. Init sets speed and health, starts filling the bullet
 * pool, and passes StateMachine and CheckWrrState to ComeAnim. Fire and TargetHomming clear
 * procCurrPattern when they end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class WyvernCtrl : MonsterBase
{
	public override void Init() {
		info.fDefaultModeSpeed = 1.25f;
		info.fHP = info.fMaxHP = 6.0f;
		StartCoroutine(Bullets.InitAsync(36, 36, MyOriBullets[0]));
		base.Init ();
		ComeAnim(new System.Func<IEnumerator>[2] {StateMachine, CheckWrrState});
	}
	public override void CancelAllState() {
		CancelCurrentState ();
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
	private IEnumerator CheckWrrState() {
		while (true) {
			// Fire sets nState to Attack before its first yield, which stops this loop from
			// restarting it. A Fire that cannot attack leaves the state at Idle and is tried again
			// on the next frame.
			if (info.bDetected && info.nState == (int)eMonsterState.Idle) {
				if (procCurrPattern != null) {
					StopCoroutine (procCurrPattern);
					procCurrPattern = null;
				}
				if(info.nState == (int)eMonsterState.Idle) {
					procCurrPattern = StartCoroutine (Fire (2.5f));
				}
			}
			yield return null;
		}
	}
	private IEnumerator TargetHomming(float _during) {
		float timer = 0;
		info.nState = (int)eMonsterState.Idle;
		while (timer < _during) {
			transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
			timer += Time.deltaTime;
			yield return null;
		}
		procCurrPattern = null;
	}
	private IEnumerator Fire(float _during) {		
		if(!IsAttackableState()) {
			yield return null;
		} else {
			info.nState = (int)eMonsterState.Attack;
			GetComponent<Animator> ().SetBool("att",true);
			yield return new WaitForSeconds(1.0f);
			GetComponent<Animator> ().SetBool("att",false);		
			SoundManager.Instance.Play("sfx_mon_attack_dia_02");
			for(int a = 0;a<3;a++) {
				// The direction and the wing positions are read at each round, so every round aims
				// along vDir as it is at that moment.
				StartCoroutine(Ho(info.vDir,transform.Find("wing").position));
				StartCoroutine(Ho(info.vDir,transform.Find("wing2").position));
				yield return new WaitForSeconds(1.5f);
			}
			
			// With CheckWrrState's 2.5 one attack runs a 1 s wind-up, then 3 rounds of 1.5 s, then
			// 2.5 s before Idle, about 8 s in all.
			yield return new WaitForSeconds(_during);
			info.nState = (int)eMonsterState.Idle;
		}
		procCurrPattern = null;
	}
	
	IEnumerator Ho(Vector2 _dir,Vector3 _center)
	{		
		float slice = 22.5f;
		float sdeg = -90;
		// There is no yield inside the loop, so all six bullets leave in one frame at -90, -67.5,
		// -45, -22.5, 0 and 22.5 degrees from _dir. Two calls per round over three rounds use 36
		// bullets.
		for(int a = 0;a<6;a++) {			
			float deg = sdeg + slice * a;
			Vector2 impulse = (Vector2)(Quaternion.Euler(0, 0, deg) * (Vector3)_dir);
			float rot = impulse.y < 0 ? 360 - Vector2.Angle(Vector2.right, impulse) : Vector2.Angle(Vector2.right, impulse);
			GameObject b = Bullets.Alloc();
			if(b) {
				b.GetComponent<BulletCtrl>().Owner = gameObject;
				b.GetComponent<BulletCtrl>().Pool = Bullets;
				b.transform.position = _center;
				b.transform.rotation = Quaternion.Euler(0, 0, rot);
				b.GetComponent<LinearMovable>().velocity = impulse * 5.04f;
			}
		}
		yield return null;
	}
}
