/*
 * Drives a pet that orbits the player, faces the nearest monster and attacks from two object
 * pools. CheckState sets the pet's facing and the shared vDir every frame. Fire shoots a fast
 * pooled bullet along vDir at a fixed interval while a target exists. FieldFire launches a slower
 * pooled fireball each time the skill cooldown ends. Rotation and FieldFire both write bRotation,
 * which CheckState reads to decide whether the orbit angle advances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireDragonLv3PetCtrl : PetBase
{
	public GameObject	FireBallOri;
	private ObjectPool	FireBalls = new ObjectPool();

	public override void Init()
	{
		
		LoadInfoFromDB();
		Player = AppData.FindPlayer();
		Bullets.Init( 10,  oriBullet );
        FireBalls.Init(3,   FireBallOri );
        StartCoroutine(FieldFire());
		StartCoroutine( CheckState() );		
		StartCoroutine( Fire() );
	}

	
	public override IEnumerator Rotation()
	{
        while (true)
        {
            bRotation = true;
            yield return new WaitForSeconds(5);
            bRotation = false;
            yield return new WaitForSeconds(5);
        }
    }



    public override IEnumerator CheckState()
	{
		float	wRot = 0;
        StartCoroutine(Rotation());
        while (true)
		{
            if(Player == null)
            {
                Player = AppData.FindPlayer();
            }

            //  타겟 찾기(가장 가까운 몬스터)
            Target   = FindMonster_ByDistance();
            if( Target ) vDir       = (Target.transform.position - transform.position).normalized;
            else vDir = Player.GetComponent<PlayerCtrl>().info.vDir;

            //  바라보는 방향의 각도
            float	deg = 0;
		    // Vector2.Angle only returns 0 to 180, so a direction pointing down is mirrored: vDir
		    // (0,-1) gives an angle of 90 and therefore deg 270.
		    if( vDir.y > 0 ) deg =          Vector2.Angle( Vector2.right, vDir      );
		    else             deg = 360.0f - Vector2.Angle( Vector2.right, vDir      );
            transform.rotation = Quaternion.Euler(0, 0, deg);

		    //  캐릭터에서의 위치
            transform.position = Player.transform.position + Quaternion.Euler(0, 0, wRot) * Vector2.right * 1.0f;

            yield return null;
			
			if( bRotation )
			   wRot				+= 90.0f * Time.deltaTime;
        }
	}

	IEnumerator   FieldFire()
    {

        // The cooldown is read once, so the interval stays fixed for the life of this coroutine.
        // Because the wait comes first, no fireball is cast until one full cooldown has passed.
        WaitForSeconds wait = new WaitForSeconds(AppData.GetPetSkillCooltime(strName, true));
        while (true)
        {
            yield return wait;
            if ((int)AppData.eMainMode > -1)
            {
                GameObject go = FireBalls.Alloc();
                if (go)
                {
                    //	스킬 멘트
                    Speak(LocalizedDiscription.GetDiscript(strSkill[Random.Range(0, strSkill.Length)]));

                    // Nothing yields between this and the later assignment, so after a cast
                    // bRotation ends up true. Orbiting then resumes even if Rotation had stopped
                    // it, until Rotation next sets the flag.
                    bRotation = false;
                    //	기본 정보
                    go.transform.position = transform.position;
                    go.transform.rotation = transform.rotation;
                    go.GetComponent<LinearMovable>().velocity = vDir * 5;
                    //	총알 정보
                    go.GetComponent<FireDragon_FireBallCtrl>().Player = Player;
                    // Lets the fireball hand itself back to this pool through ActionBeforeDispose
                    // when it hits a HitPoint or a wall, or a stone whose CheckBulletDispose
                    // returns true.
                    go.GetComponent<FireDragon_FireBallCtrl>().owner = FireBalls;
                    go.GetComponent<FireDragon_FireBallCtrl>().fRatio = AppData.GetPetSkillRatio(strName);
                    bRotation = true;
                }

            }
        }
    }



	IEnumerator   Fire()
	{
	    // Example: an added normal-attack ratio of 0.5 gives one shot every 2 seconds. The value
	    // is fixed when the coroutine starts.
	    WaitForSeconds				wait = new WaitForSeconds(2.5f - AppData.GetPetAddNormalAttackRatio(strName));
        while (true)
		{
			if (Target && AppData.eMainMode != AppData.MAIN_MODE.Main_Tutorial)
			{
				GameObject					go = Bullets.Alloc();
				if( go )
				{
                    SoundManager.Instance.Play("sfx_pet_basic_attack_01");
					go.GetComponent<PetBulletCtrl>().Player = Player;
					go.GetComponent<PetBulletCtrl>().owner = Bullets;
					go.transform.position = transform.position;
					go.transform.rotation = transform.rotation;
                    go.GetComponent<PetBulletCtrl>().fRatio = AppData.GetPetInfo(strName).fNormalRatio;
                    go.GetComponent<PetBulletCtrl>().fAddRatio = AppData.GetPetAddAttackRatio(strName);
                    go.GetComponent<LinearMovable>().velocity = vDir * 20;
				}
			}
            yield return wait;
        }		
	}
}
