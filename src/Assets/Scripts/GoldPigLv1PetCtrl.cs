/*
 * Drives a pet that orbits the player at radius 1, faces the nearest monster and fires
 * three-bullet spreads at it. When no monster is found, the pet uses the player's own heading
 * instead. CheckState refreshes the shared vDir and the facing every frame, while Rotation gates
 * the orbit. Fire reads vDir and takes its bullets from the pool, giving each bullet the pool as
 * its owner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoldPigLv1PetCtrl : PetBase
{
	public override void Init()
	{
        strNextPet = "GoldPigLv2Pet";
		LoadInfoFromDB();
		Player = AppData.FindPlayer();
		// Thirty copies are enough for ten full three-bullet volleys.
		Bullets.Init( 30,  oriBullet );
		StartCoroutine( CheckState() );		
		StartCoroutine( Fire() );
	}

	
	/// <summary>
	/// Alternates five seconds of orbiting with five seconds of standing still. At 90 degrees per
	/// second, one orbit phase carries the pet 450 degrees around the player.
	/// </summary>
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
		    if( vDir.y > 0 ) deg =          Vector2.Angle( Vector2.right, vDir      );
		    else             deg = 360.0f - Vector2.Angle( Vector2.right, vDir      );
            transform.rotation = Quaternion.Euler(0, 0, deg);

		    //  캐릭터에서의 위치
            transform.position = Player.transform.position + Quaternion.Euler(0, 0, wRot) * Vector2.right * 1.0f;

            yield return null;
			// The angle advances after the yield, so each step uses that frame's deltaTime. At 60
			// frames per second one step is 1.5 degrees.
			if( bRotation )
			   wRot				+= 90.0f * Time.deltaTime;
        }
	}



	IEnumerator   Fire()
	{
        WaitForSeconds wait = new WaitForSeconds(2.5f - AppData.GetPetAddNormalAttackRatio(strName));
        while (true)
		{
			if (Target && AppData.eMainMode != AppData.MAIN_MODE.Main_Tutorial)
			{
                float[] angle = new float[3] {-15, 0, 15};
                for (var i = 0; i < 3; i++)
                {
                    GameObject					go = Bullets.Alloc();
                    // If Alloc returns nothing, only that bullet is skipped, and the volley goes
                    // on with fewer shots.
                    if( go )
                    {
                        SoundManager.Instance.Play("sfx_pet_basic_attack_01");
                        go.GetComponent<PetBulletCtrl>().Player = Player;
                        go.GetComponent<PetBulletCtrl>().owner = Bullets;
                        go.transform.position = transform.position;
                        go.transform.rotation = transform.rotation * Quaternion.Euler(0, 0, angle[i]);
                        go.GetComponent<PetBulletCtrl>().fRatio = AppData.GetPetInfo(strName).fNormalRatio;
                        go.GetComponent<PetBulletCtrl>().fAddRatio = AppData.GetPetAddAttackRatio(strName);

                        // The sprite rotation and the velocity are turned by the same offset so
                        // they stay aligned. With vDir (1,0), the 15 degree bullet moves at about
                        // (19.3, 5.2).
                        go.GetComponent<LinearMovable>().velocity = Quaternion.Euler(0, 0, angle[i]) * vDir * 20;
                    }
                }
			}
            yield return wait;
        }		
	}
}
