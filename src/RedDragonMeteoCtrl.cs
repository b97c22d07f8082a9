/*
 * Trigger handlers for a pooled monster projectile and for a tail hazard. RedDragonMeteoChildCtrl
 * sits on a collider under the projectile and reacts by the tag it touches: it frees the
 * RedDragonMeteoCtrl object back to its pool, forwards damage to a HitPoint, or defers to a stone.
 * RedDragonMeteoCtrl.Init restarts a coroutine that shrinks the "road" child's x scale from 3 to 0
 * over a quarter second and then sends the "par" child downward at a random speed. The two tail
 * classes subtract the player's full max HP on contact unless the player is dodging, and the area
 * version only acts while RedDragonCtrl.bTail is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonMeteoChildCtrl : MonoBehaviour
{
    public GameObject Meteo;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The owner is read up front but used only in the HitPoint branch, where its MonsterBase
        // attack value is the damage. Del is passed as a callback, so the hit point decides when
        // the projectile is freed.
        GameObject owner = Meteo.GetComponent<RedDragonMeteoCtrl>().Owner;
        if (collision.CompareTag("PetsShield"))
        {
            Meteo.GetComponent<RedDragonMeteoCtrl>().Del();
        }
        else if (collision.CompareTag("HitPoint"))
        {
            if (!AppData.bClearProc)
            {
                collision.GetComponent<HitPoint>().ProcessHit
                    (owner, (float)owner.GetComponent<MonsterBase>().info.fAtt, Meteo.GetComponent<RedDragonMeteoCtrl>().Del, false);
            }
        }
        else if (collision.CompareTag("Wall"))
        {
            Meteo.GetComponent<RedDragonMeteoCtrl>().Del();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl sc = collision.gameObject.GetComponent<StoneBaseCtrl>();
            // The stone decides whether it absorbs the projectile. CheckStateAndAction runs either
            // way, after any Del.
            if (sc.CheckBulletDispose())
            {
                Meteo.GetComponent<RedDragonMeteoCtrl>().Del();
            }
            sc.CheckStateAndAction();
        }
    }
}

public class RedDragonMeteoCtrl : MonsterBulletBaseCtrl
{
    Coroutine procMe;

    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    public void Init()
    {
        // Stopping a running Check before starting a new one lets the object be initialised again
        // without two coroutines driving the same children.
        if (procMe != null)
        {
            StopCoroutine(procMe);
            procMe = null;
        }

        if (procMe == null)
        {
            procMe = StartCoroutine(Check());
        }
    }

    IEnumerator Check()
    {
        GameObject road = transform.Find("road").gameObject;
        GameObject par = transform.Find("par").gameObject;
        float timer = 0f;
        float mtimer = .25f;

        road.transform.localScale = new Vector3(3f, 2f, 1f);
        par.transform.localPosition = Vector3.zero;

        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;

            // Worked example: at timer 0.125 the x scale is 3 - 0.125/0.25 = 2.5. The last frame
            // can push timer past 0.25, so the scale is pinned to 0 after the loop.
            road.transform.localScale = new Vector3(3f - (timer / mtimer), 2f, 1f);
        }
        road.transform.localScale = new Vector3(0f, 2f, 1f);

        if (par)
        {
            // The launch speed is drawn uniformly between 9.36 and 15.12 units per second along
            // -y.
            par.GetComponent<LinearMovable>().velocity = Vector2.down * UnityEngine.Random.Range(9.36f, 15.12f);
        }
    }

    public void Del()
    {
        Pool.Free(gameObject);
    }
}

public class RedDragonTailAreaCtrl : MonoBehaviour
{
    public GameObject Dragon;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && Dragon.GetComponent<RedDragonCtrl>().bTail)
        {
            if (!AppData.bClearProc)
            {
                var pc = collision.gameObject;
                if (pc.GetComponent<PlayerCtrl>().info.nState != PlayerState.Dodge)
                {
                    var info = pc.GetComponent<PlayerCtrl>().info;
                    info.fHP -= (float)pc.GetComponent<PlayerCtrl>().info.fMaxHP; //tail damage : max ~ die
                    pc.GetComponent<PlayerCtrl>().HitAnim();
                }
            }
        }
    }
}

public class RedDragonTailCtrl : MonoBehaviour
{
    public GameObject Area;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Damage needs the player to already touch the Area polygon when it enters this collider,
        // so the two colliders together define the hit zone.
        if (collision.CompareTag("Player") && collision.IsTouching(Area.GetComponent<PolygonCollider2D>()))
        {
            var pc = collision.gameObject;
            if (pc.GetComponent<PlayerCtrl>().info.nState != PlayerState.Dodge)
            {
                var info = pc.GetComponent<PlayerCtrl>().info;
                info.fHP -= (float)pc.GetComponent<PlayerCtrl>().info.fMaxHP;
                pc.GetComponent<PlayerCtrl>().HitAnim();
            }
        }
    }
}
