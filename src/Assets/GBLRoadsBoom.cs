/*
 * Warns of and then sets off a timed area blast fired by a monster. Init finds the Area and Boom
 * children, stops the particles and turns off the hit collider, then runs First. First fades the
 * Area sprite in over one second, shakes the camera, then plays the burst and a sound. The
 * collider stays on for the particle duration, and each HitPoint it touches takes the owner's
 * attack through ProcessHit. After a short pause the object hands itself back to Pool.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

public class GBLRoadsBoom : MonsterBulletBaseCtrl
{
    GameObject area;
    GameObject boom;


    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    public void Init()
    {
        area = transform.Find("Area").gameObject;
        boom = transform.Find("Boom").gameObject;
        // Particles are stopped and the collider is off, so nothing can be hit while the warning
        // fades in.
        boom.GetComponent<ParticleSystem>().Stop();
        gameObject.GetComponent<CircleCollider2D>().enabled = false;
        StartCoroutine(First());
    }

    IEnumerator First()
    {
        var timer = 0.0f;
        var mtimer = 1.0f;

        // Alpha rises in a straight line from 0 to 0.2. At timer 0.5 it is 0.1. The last frame can
        // go slightly past 0.2, for example timer 1.01 gives 0.202.
        while (timer < mtimer)
        {
            yield return null;

            timer += Time.deltaTime;

            Color col = area.GetComponent<SpriteRenderer>().color;
            col.a = 0.2f * (timer / mtimer);
            area.GetComponent<SpriteRenderer>().color = col;
        }

        Camera.main.GetComponent<CamCtrl>().Wave(Vector2.left, 0.25f, 0.1f);

        boom.GetComponent<ParticleSystem>().Play();
        gameObject.GetComponent<CircleCollider2D>().enabled = true;
		GetComponent<CustomSoundSource>().Play(0);

		// The collider is on only for the particle system's duration, which makes this the damage
		// window.
		yield return new WaitForSeconds(boom.GetComponent<ParticleSystem>().duration);

        gameObject.GetComponent<CircleCollider2D>().enabled = false;

        yield return new WaitForSeconds(0.1f);

        // Only an instance still active in the hierarchy is handed to Pool.Free.
        if (gameObject.activeInHierarchy)
        {
            ActionBeforeDispose();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            // Damage is the owner's MonsterBase fAtt cast to float, so Owner must carry a
            // MonsterBase.
            collision.GetComponent<HitPoint>().ProcessHit(Owner, (float)Owner.GetComponent<MonsterBase>().info.fAtt, null, false);
        }
    }
}
