using UnityEngine;

/// <summary>
/// Fireball that hits for the player's attack times fRatio and returns itself to owner.
/// </summary>
public class FireDragon_FireBallCtrl : MonoBehaviour
{
	public GameObject		Player;
	public ObjectPool		owner;
	public float			fRatio   = 1.0f;

    public ParticleSystem Fire;
    // Update is called once per frame
    void Update()
    {

        //오브젝트 각도 구하기.
        float _rotationZ = this.transform.rotation.eulerAngles.z;
        //	파티클의 각도는 좌우 반전되어 나타나므로 180도 더해준 다음 계산
        float	_diff = 180.0f - _rotationZ;
        // main is a handle onto the particle system, so setting startRotation on this local copy
        // applies to Fire.
        ParticleSystem.MainModule main_option = this.Fire.GetComponent<ParticleSystem>().main;

        // Rotation z of 90 gives a diff of 90, which is π/2 in radians.
        main_option.startRotation = new ParticleSystem.MinMaxCurve(Mathf.Deg2Rad * _diff);
    }
    void    OnTriggerEnter2D( Collider2D collision )
	{
		if( collision.CompareTag( "HitPoint" ) )
        {
			// With no player the hit is ignored and the fireball keeps flying.
			if( Player == null ) return;
			
			// fAtt 100 with fRatio 1.5 deals 150.
			float				fDamage = (float)Player.GetComponent<PlayerCtrl>().info.fAtt;
            fDamage *= fRatio;
			   
			// Disposal is left to ProcessHit through the callback.
			collision.GetComponent<HitPoint>().ProcessHit( Player, fDamage, ActionBeforeDispose );
        }
		else if( collision.CompareTag( "Stone" ) )
        {
	        StoneBaseCtrl		ctrl = collision.gameObject.GetComponent<StoneBaseCtrl>();

	        // The stone updates its state whether or not the fireball is spent.
	        if( ctrl.CheckBulletDispose() )
            	ActionBeforeDispose();
			
	      	//  현재 돌의 내구도를 이용하여 부서진 돌 이미지를 배경에 깔아줍니다.
	        ctrl.CheckStateAndAction();
        }
		else if( collision.CompareTag( "Wall" ) )
        	ActionBeforeDispose();
	}
	
	
	public void			ActionBeforeDispose()
	{
		owner.Free( gameObject );
	}
}
