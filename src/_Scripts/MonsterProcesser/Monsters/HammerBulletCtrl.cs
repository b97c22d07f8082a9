/*
 * Pooled hammer fragment that, one second after Init, switches its linear velocity to a random
 * direction at speed 6, and frees itself on touching a pet shield or when a struck hit point
 * invokes the dispose callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HammerBulletCtrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    public void Init()
    {
        StartCoroutine(Boom());
    }

    IEnumerator Boom()
    {
        yield return new WaitForSeconds(1f);
        // Rotates the unit x axis by a random angle, e.g. 90 gives a velocity of (0, 6).
        GetComponent<LinearMovable>().velocity = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)) * Vector2.right * 6f;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            ActionBeforeDispose();
        }
        if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose);
        }
    }
}
