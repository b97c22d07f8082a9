/*
 * Makes a pet that circles the player at a radius of one unit, faces and shoots at the Target
 * returned by FindMonster_ByDistance, and now and then launches a slower fireball from a pool.
 * CheckState writes Target and vDir each frame, and Fire and FieldFire read them when they aim.
 * Rotation flips bRotation, which decides whether the orbit angle moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireDragonLv1PetCtrl : PetBase
{
	public GameObject FireBallOri;
	private ObjectPool FireBalls = new ObjectPool();
	public override void Init()
	{
		strNextPet = "FireDragonLv2Pet";
		LoadInfoFromDB();
		Player = AppData.FindPlayer ();
		
		Bullets.Init(10, oriBullet);
		FireBalls.Init(3, FireBallOri);
		// Order matters here: StartCoroutine runs CheckState up to its first yield, so Target and
		// vDir are already set when Fire makes its first check.
		StartCoroutine(FieldFire());
		StartCoroutine(CheckState());
		StartCoroutine(Fire());
	}

	public override IEnumerator Rotation() {
		while(true) {
			bRotation = true;
			yield return new WaitForSeconds(5.0f);
			bRotation = false;
			yield return new WaitForSeconds(5.0f);
		}
	}
	
	public override IEnumerator CheckState() {
		float wRot = 0;
		StartCoroutine(Rotation());
		while(true) {
			if(Player == null) {
				Player = AppData.FindPlayer();
			}
			
			Target = FindMonster_ByDistance();
			
			if(Target) {
				vDir = (Vector2)(Target.transform.position - transform.position).normalized;
			} else {
				vDir = Player.GetComponent<PlayerCtrl>().info.vDir;
			}
			
			
			
			float deg = 0;
			// Vector2.Angle only gives 0 to 180, so headings with y <= 0 become 360 minus it; e.g.
			// (0,-1) gives 360-90 = 270, and (1,0) gives 360, the same as 0.
			if(vDir.y > 0) {
				deg = Vector2.Angle(Vector2.right, vDir);
			} else {
				deg = 360 - Vector2.Angle(Vector2.right, vDir);
			}
			transform.rotation = Quaternion.Euler(0, 0, deg);
			
			// wRot grows by 90 degrees per second only while bRotation is set, so one lap takes
			// four seconds of turning.
			transform.position = Player.transform.position + (Quaternion.Euler(0, 0, wRot) * (Vector3)Vector2.right) * 1.0f;
			yield return null;
			if(bRotation) {
				wRot += 90.0f * Time.deltaTime;
			}
			
		}
	}
	
	IEnumerator FieldFire() {
		WaitForSeconds wait = new WaitForSeconds(AppData.GetPetSkillCooltime(strName, true));
		while(true) {
			yield return wait;
			if(AppData.eMainMode>=AppData.MAIN_MODE.Main_StageMode) {
				GameObject FireBall = FireBalls.Alloc();
				if(FireBall) {
					Speak(LocalizedDiscription.GetDiscript(strSkill[Random.Range(0, strSkill.Length)]));
					bRotation = false;
					FireBall.transform.position = transform.position;
					FireBall.transform.rotation = transform.rotation;
					FireBall.GetComponent<LinearMovable>().velocity = vDir * 5.0f;
					FireBall.GetComponent<FireDragon_FireBallCtrl>().Player = Player;
					FireBall.GetComponent<FireDragon_FireBallCtrl>().owner = FireBalls;
					FireBall.GetComponent<FireDragon_FireBallCtrl>().fRatio = AppData.GetPetSkillRatio(strName); 
					bRotation = true;
				}
			}
		}
	}
	
	private IEnumerator Fire()
	{
		// The interval is fixed when the coroutine starts; e.g. an added ratio of 0.5 gives one
		// shot every 2 seconds.
		WaitForSeconds wait = new WaitForSeconds(2.5f - AppData.GetPetAddNormalAttackRatio(strName));
		while(true)
		{
			if(Target && AppData.eMainMode != AppData.MAIN_MODE.Main_Tutorial)
			{
				GameObject bullet = Bullets.Alloc();
				if(bullet) {
					SoundManager.Instance.Play("sfx_pet_basic_attack_01");
					bullet.GetComponent<PetBulletCtrl>().Player = Player;
					bullet.GetComponent<PetBulletCtrl>().owner = Bullets;
					bullet.transform.position = transform.position;
					bullet.transform.rotation = transform.rotation;
					bullet.GetComponent<PetBulletCtrl>().fRatio = AppData.GetPetInfo(strName).fNormalRatio;
					bullet.GetComponent<PetBulletCtrl>().fAddRatio= AppData.GetPetAddAttackRatio(strName);
					bullet.GetComponent<LinearMovable> ().velocity = vDir * 20.0f;
				}
				
			}
			yield return wait;
		}
	}
}
