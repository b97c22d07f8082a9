/*
 * Trigger hitbox for the dragon's blast. Pet shields are ignored, player hit points take the
 * Owner's attack value, and stones run CheckStateAndAction.
 */
using UnityEngine;

public class BlackDragon_Blast : MonoBehaviour
{
	public GameObject Owner;

	void OnTriggerEnter2D(Collider2D collision)
	{
		if(collision.CompareTag("PetsShield"))
		{
			// nothing...
		}
		else if(collision.CompareTag("HitPoint"))
		{
			collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
		}
		else if(collision.CompareTag("Stone"))
		{
			StoneBaseCtrl sbc = collision.gameObject.GetComponent<StoneBaseCtrl>();
			sbc.CheckStateAndAction();
		}
	}
}
