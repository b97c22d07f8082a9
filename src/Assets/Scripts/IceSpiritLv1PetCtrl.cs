/*
 * Drives a pet that orbits the player, shoots single bullets at the nearest monster and
 * periodically raises a shield on the player. CheckState aims and places the pet and keeps the
 * Shield object's active state matched to bShield every frame. ShieldFire sets bShield when its
 * cooldown ends. If something else deactivates the Shield object, CheckState clears bShield so a
 * later cooldown can raise the shield again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class IceSpiritLv1PetCtrl : PetBase
{
 	/// <summary>
 	/// Whether the shield is currently up. ShieldFire sets it, and CheckState clears it once the
 	/// Shield object is no longer active.
 	/// </summary>
 	public bool         bShield				= false;
	public GameObject	Shield;

	
	public override void Init()
	{
        strNextPet = "IceSpiritLv2Pet";
		LoadInfoFromDB();
		Player = AppData.FindPlayer();
		Bullets.Init( 10,  oriBullet );
		StartCoroutine( CheckState() );
		StartCoroutine( ShieldFire() );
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
		    if( vDir.y > 0 ) deg =          Vector2.Angle( Vector2.right, vDir      );
		    else             deg = 360.0f - Vector2.Angle( Vector2.right, vDir      );
            transform.rotation = Quaternion.Euler(0, 0, deg);

            //  캐릭터에서의 위치
            transform.position = Player.transform.position + Quaternion.Euler(0, 0, wRot) * Vector2.right * 1.0f;

            // This check must come before the SetActive call below. Otherwise a shield deactivated
            // elsewhere would be switched straight back on while bShield is still true.
            if( bShield && !Shield.activeInHierarchy )
				bShield				= false;

			if( bShield )
				Shield.transform.position =  Player.transform.position;
            
            // Runs every frame, so the Shield object always ends the frame in the state bShield
            // describes.
            Shield.SetActive      ( bShield );
            
            yield return null;
			if( bRotation )
			   wRot				+= 90.0f * Time.deltaTime;
        }
	}


	IEnumerator   ShieldFire()
	{
        WaitForSeconds wait = new WaitForSeconds(AppData.GetPetSkillCooltime(strName, true));
        while (true)
        {
            // The cooldown elapses whether or not a shield is up. If one is still active at that
            // moment, the cast waits a full further cooldown.
            yield return wait;
            if ( (int)AppData.eMainMode > -1 && !bShield)
            {
                //	스킬 멘트
                Speak(LocalizedDiscription.GetDiscript(strSkill[Random.Range(0, strSkill.Length)]));
                SoundManager.Instance.Play("sfx_pet_icespirit_shield_01");
                bShield = true;
                //	보호막 정보 사용
                Shield.GetComponent<PetsShieldCtrl>().nCount = 0;
                // This level resets nCount to 0 and sets nMaxCount to 1, while the Lv2 and Lv3
                // pets use 2 and 3.
                Shield.GetComponent<PetsShieldCtrl>().nMaxCount = 1;
                Shield.SetActive(bShield);
            }
        }
    }
	
	
	IEnumerator   Fire()
	{
	    // The interval is fixed at start: 2.5 seconds minus the added normal-attack ratio, for
	    // example 2.0 for a ratio of 0.5.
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
