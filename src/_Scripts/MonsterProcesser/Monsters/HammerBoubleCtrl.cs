/*
 * Pooled boss projectile that frees itself back to its pool ten seconds after Init, or sooner when
 * it touches a pet shield or skill collider, or when a struck hit point calls back the dispose
 * action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HammerBoubleCtrl : MonsterBulletBaseCtrl
{
    Coroutine procTimer;

    public void Init()
    {
        // Stopping the old timer first keeps a reused bubble from being freed early by a countdown
        // left over from its previous use.
        if (procTimer != null) StopCoroutine(procTimer);
        procTimer = StartCoroutine(Timer());
    }

    IEnumerator Timer()
    {
        yield return new WaitForSeconds(10f);
        procTimer = null;
        ActionBeforeDispose();
    }

    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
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
        else if (collision.CompareTag("Skill"))
        {
            ActionBeforeDispose();
        }
    }
}
