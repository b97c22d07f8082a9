/*
 * Runs a pooled ground explosion. A warning area fades in over 0.75 seconds, then a particle burst
 * plays. The area hides 0.1 seconds later, and the object returns to its pool about 0.6 seconds
 * after the burst starts. Any HitPoint touching it takes the owner's info.fAtt as damage.
 */
using System.Collections;
using UnityEngine;

public class RedDragonBoomCtrl : MonsterBulletBaseCtrl
{
    Coroutine procBoom;

    /// <summary>
    /// Stops the running sequence first, so it cannot free the same object a second time after an
    /// early dispose.
    /// </summary>
    public override void ActionBeforeDispose()
    {
        if (procBoom != null)
            StopCoroutine(procBoom);
        Pool.Free(gameObject);
    }
    public void Init()
    {
        procBoom = StartCoroutine(Boom());
    }
    IEnumerator Boom()
    {
        GameObject area = transform.Find("area").gameObject;
        GameObject boom = transform.Find("Boom_par").gameObject;

        SpriteRenderer sprArea = area.GetComponent<SpriteRenderer>();
        sprArea.color = new Color(1f, 1f, 1f, 0f);
        boom.SetActive(false);
        float timer = 0f, mtimer = 0.75f;
        while(timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            // The alpha rises linearly with elapsed time, for example to about 0.5 at 0.375
            // seconds.
            sprArea.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, timer / mtimer);
        }

        boom.SetActive(true);
        boom.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.1f);
        sprArea.color = new Color(1f, 1f, 1f, 0f);
        yield return new WaitForSeconds(0.4f);

        boom.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        procBoom = null;
        Pool.Free(gameObject);
    }
    void Del()
    {
        ActionBeforeDispose();
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("PetsShield"))
        {
        }
        if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, (float)Owner.GetComponent<MonsterBase>().info.fAtt);
        }
    }
}
