/*
 * Drives a laser beam pinned to its Owner. Init hides the beam and starts two coroutines. Check
 * stretches the beam each frame toward the first wall or stone along its facing. Spark blinks the
 * beam for about a second and then hands off to Zing or Weee, depending on the flag set in Init.
 * Both grow the beam over 1.5 s while following the owner, then turn it slowly and return it to
 * the pool once the turn ends. Contacts never free the beam, because ActionBeforeDispose is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeholderRasorCtrl : MonsterBulletBaseCtrl
{
    Coroutine procZing;
    /// <summary>
    /// When true, Spark starts Weee instead of Zing, and Check uses the shorter 1.5 idle length.
    /// </summary>
    bool bSee = false;

    public override void ActionBeforeDispose()
    {
    }

    public void Init(bool _seer = false, bool _rotate = true)
    {
        // An x scale of 0 hides the beam until it grows. The collider stays off so the blinking
        // phase deals no damage.
        transform.localScale = new Vector3(0, 0.5f, 1);
        GetComponent<BoxCollider2D>().enabled = false;
        StartCoroutine(Check());
        bSee = _seer;

        StartCoroutine(Spark(_rotate));
    }

    IEnumerator Spark(bool _rotate)
    {
        float deg = 0f;
        float speed = 360f;
        float mdeg = 360f;

        SpriteRenderer spr = gameObject.GetComponentInChildren<SpriteRenderer>();

        // At 360 degrees per second this loop lasts about one second. Alpha is |sin| of the angle,
        // so it peaks at 90 and 270 degrees, giving two flashes.
        while (deg < mdeg)
        {
            yield return null;
            deg += Time.deltaTime * speed;

            spr.color = new Color(1.0f, 1.0f, 1.0f, 0.0f + (Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad))));
        }

        spr.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        SoundManager.Instance.Play("sfx_mon_laser_01");

        if (!bSee)
        {
            procZing = StartCoroutine(Zing(_rotate));
        }
        else
        {
            procZing = StartCoroutine(Weee(_rotate));
        }
    }

    IEnumerator Zing(bool _rotate)
    {
        GetComponent<BoxCollider2D>().enabled = true;
        float timer = 0f;
        float mtimer = 1.5f;

        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            transform.position = Owner.transform.position;

            transform.localScale = new Vector3(20.5f * (timer / mtimer), 0.5f, 1);
        }


        Vector2 dir = transform.right;
        // Vector2.Angle returns only 0 to 180, so a downward direction is mirrored to get 0 to
        // 360. Example: (0, -1) gives 90, then 270.
        float ori = dir.y < 0 ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);

        float deg = ori + 90.0f;
        float curdeg = ori;

        // Sweeps 90 degrees at 10 degrees per second, about 9 s. Without _rotate the beam still
        // waits out that time but does not turn.
        while (curdeg < deg)
        {
            yield return null;
            curdeg += Time.deltaTime * 10;
            transform.position = Owner.transform.position;

            if (_rotate)
                transform.rotation = Quaternion.Euler(0, 0, curdeg);
        }

        Pool.Free(gameObject);
    }

    IEnumerator Weee(bool _rotate)
    {
        GetComponent<BoxCollider2D>().enabled = true;

        float timer = 0f;
        float mtimer = 1.5f;

        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            transform.position = Owner.transform.position;

            transform.localScale = new Vector3(20.5f * (timer / mtimer), 0.5f, 1);
        }

        Vector2 dir = transform.right;
        float ori = dir.y < 0 ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);

        // A 9999 degree sweep at 10 degrees per second keeps the beam alive for roughly 1000 s
        // before it is freed.
        float deg = ori + 9999.0f;
        float curdeg = ori;

        while (curdeg < deg)
        {
            yield return null;
            curdeg += Time.deltaTime * 10;
            transform.position = Owner.transform.position;

            if (_rotate)
                transform.rotation = Quaternion.Euler(0, 0, curdeg);
        }

        Pool.Free(gameObject);
    }

    IEnumerator Check()
    {
        Vector2 vDir = Vector2.right;

        while (true)
        {
            vDir = transform.right;
            List<RaycastHit2D> hits = new List<RaycastHit2D>(Physics2D.RaycastAll(transform.position, vDir, 100f));
            // Uses the first entry in the hit array whose collider is tagged Wall or Stone.
            RaycastHit2D hit = hits.Find(col => col.collider.CompareTag("Wall") || col.collider.CompareTag("Stone"));

            if (hit)
            {
                float dist = hit.distance;
                // The x scale is the hit distance divided by 5.9, e.g. a wall 11.8 units away
                // gives a scale of 2.
                float scale = dist / 5.9f;

                Vector3 vScale = transform.localScale;
                vScale.x = scale;
                transform.localScale = vScale;
            }
            else
            {
                // With no wall or stone within 100 units, the beam snaps to the owner and takes a
                // short fixed length.
                transform.position = Owner.transform.position;
                transform.localScale = new Vector3(bSee ? 1.5f : 2.5f, 0.5f, 1);
            }
            yield return null;
        }

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            // The method is empty, so a shield does not stop the beam.
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose);
        }
        else if (collision.CompareTag("Stone"))
        {
            var stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            // The stone reacts, but the beam passes through; there is no disposal check here.
            stone.CheckStateAndAction();
        }
    }
}
