/*
 * A fire orb launched by BubbleAtt: Init picks one of two bursts at random. Each burst emits 6
 * waves of 6 bullets from cpool, 60° apart and 0.25 s apart, then returns the orb to Pool. Contact
 * with a HitPoint collider deals the owner's fAtt; PetsShield colliders are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BalrogFBulletCtrl : MonsterBulletBaseCtrl
{
    public ObjectPool cpool = null;
    Coroutine procP = null;
    /// <summary>
    /// Stops the running burst so an orb that has been disposed spawns no more bullets, then
    /// returns it to Pool.
    /// </summary>
    public override void ActionBeforeDispose()
    {
        if (procP != null)
        {
            StopCoroutine(procP);
        }
        Pool.Free(gameObject);
    }
    public void Init()
    {
        // Integer Random.Range excludes its maximum, so fr is 0 or 1, each with equal chance.
        float fr = Random.Range(0, 2);
        if (fr == 0)
        {
            procP = (StartCoroutine(P1()));
        }
        else
        {
            procP = (StartCoroutine(P2()));
        }
    }
    IEnumerator P1()
    {
        float slice = 60;
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                float deg = slice * j;
                Vector2 bdir = (Quaternion.Euler(0, 0, deg) * Vector2.right);
                GameObject goBullet = cpool.Alloc();
                if (goBullet)
                {
                    // Child bullets get cpool as their Pool and the orb's Owner, so they return to
                    // Bullet3s and their damage is credited to the boss.
                    goBullet.GetComponent<BulletCtrl>().Pool = cpool;
                    goBullet.GetComponent<BulletCtrl>().Owner = Owner;
                    goBullet.transform.position = transform.position;
                    goBullet.transform.rotation = Quaternion.Euler(0, 0, deg);
                    goBullet.GetComponent<LinearMovable>().velocity = bdir * 3.5f;
                }
            }
            yield return new WaitForSeconds(0.25f);
        }
        Del();
    }
    IEnumerator P2()
    {
        float slice = 60;
        float sdeg = 0;
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                float deg = sdeg + slice * j;
                Vector2 bdir = (Quaternion.Euler(0, 0, deg) * Vector2.right);
                GameObject goBullet = cpool.Alloc();
                if (goBullet)
                {
                    goBullet.GetComponent<BulletCtrl>().Pool = cpool;
                    goBullet.GetComponent<BulletCtrl>().Owner = Owner;
                    goBullet.transform.position = transform.position;
                    goBullet.transform.rotation = Quaternion.Euler(0, 0, deg);
                    goBullet.GetComponent<LinearMovable>().velocity = bdir * 3.5f;
                }
            }
            yield return new WaitForSeconds(0.25f);
            // Each wave turns 10° more than the last (0°, 10°, … 50°), giving a rotating pattern
            // instead of P1's fixed one.
            sdeg += 10f;
        }
        Del();
    }
    void Del()
    {
        ActionBeforeDispose();
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {

        }
        else if (collision.CompareTag("HitPoint"))
        {
            // Damage comes from the Owner's MonsterBase info.fAtt.
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, null, false);
        }
    }
}
