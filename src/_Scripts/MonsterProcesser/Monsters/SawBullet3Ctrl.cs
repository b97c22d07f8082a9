/*
 * Pooled saw projectile that, one second after Init, calls SecondAttack on the SawCtrl of the
 * object passed in, deals the owner's attack value to any hit point it strikes, and returns to its
 * pool on hitting a wall or stone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SawBullet3Ctrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    public void Init(GameObject _me)
    {
        StartCoroutine(Att(_me));
    }

    IEnumerator Att(GameObject _me)
    {
        yield return new WaitForSeconds(1f);
        // The saw is found on the object given to Init, not on Owner, so that argument decides
        // which monster continues the attack.
        _me.GetComponent<SawCtrl>().SecondAttack();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.CompareTag("PetsShield"))
        {
        }
        if (collision.gameObject.CompareTag("HitPoint"))
        {
            collision.gameObject.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }
        else if (collision.collider.CompareTag("Wall") || collision.collider.CompareTag("Stone"))
        {
            ActionBeforeDispose();
        }
    }
}
