/*
 * Controls a monster that homes along info.vDir and, once detected while Idle, winds up for one
 * second and then throws a spinning fan of four bullets. Init sets speed and health, runs
 * base.Init, starts filling the bullet pool, and passes StateMachine and CheckWrrState to
 * ComeAnim. Each pattern clears procCurrPattern when it finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class TrollWrrCtrl : MonsterBase
{
	public override void Init() {
		info.fDefaultModeSpeed = 0.85f;
		info.fHP = info.fMaxHP = 2.0f;
		base.Init ();
		StartCoroutine(Bullets.InitAsync(24, 24, MyOriBullets[0]));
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
		anim.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Attack, 2.5f));
		info.liSeq.Add(anim);
	}
	protected override void ApplyData() {}
	private IEnumerator CheckWrrState() {
		while (true) {
			// Attack sets nState to Attack before StartCoroutine returns, so it is not restarted
			// on every frame. If IsAttackableState fails, nState stays Idle and a new Attack
			// starts on the next frame.
			if (info.bDetected && info.nState == (int)eMonsterState.Idle) {
				if (procCurrPattern != null) {
					StopCoroutine (procCurrPattern);
					procCurrPattern = null;
				}
				if(info.nState == (int)eMonsterState.Idle) {
					procCurrPattern = StartCoroutine (Attack (2.5f));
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
	private IEnumerator Attack(float _during) {
		if(!IsAttackableState()) {
			yield return null;
		} else {
			info.nState = (int)eMonsterState.Attack;
			GetComponent<Animator> ().SetBool("att",true);
			yield return new WaitForSeconds(1.0f);
			GetComponent<Animator> ().SetBool("att",false);
			Bullets.AllFree();
			float sdeg = -10;
			float slice = 15;
			Vector2 ori = info.vDir.normalized;
			SoundManager.Instance.Play("sfx_mon_attack_one_01");
			for(int a = 0;a<4;a++) {
				GameObject b = Bullets.Alloc();
				
				// The fan offsets from vDir are -10, 5, 20 and 35 degrees. rot turns each
				// direction into a 0 to 360 heading for the bullet, and each bullet then spins at
				// 360 degrees per second.
				float deg = sdeg + slice * a;
				Vector2 impulse = (Vector2)(Quaternion.Euler(0, 0, deg) * (Vector3)ori);
				float rot = impulse.y < 0 ? 360 - Vector2.Angle(Vector2.right, impulse) : Vector2.Angle(Vector2.right, impulse);

				if(b) {
					b.GetComponent<BulletCtrl>().Owner = gameObject;
					b.GetComponent<BulletCtrl>().Pool = Bullets;
					b.transform.position = transform.position;
					b.transform.rotation = Quaternion.Euler(0, 0, rot);
					b.GetComponent<LinearMovable>().velocity = impulse * 5.04f;
					b.GetComponent<LinearRotatable> ().angularVelocity = 360.0f;
				}
			}
			// Together with the one-second wind-up, one attack keeps the Attack state for about
			// three seconds.
			yield return new WaitForSeconds(2.0f);
			info.nState = (int)eMonsterState.Idle;
		}
		procCurrPattern = null;
	}
}
