/*
 * A damage-only projectile: its dispose hook is empty, and HitPoint colliders it touches take
 * Owner's fAtt; PetsShield colliders are ignored.
 */
using UnityEngine;

public class BalrogFlameSwordCtrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {

        }
        else if (collision.CompareTag("HitPoint"))
        {

            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, null, false);
        }
    }
}
