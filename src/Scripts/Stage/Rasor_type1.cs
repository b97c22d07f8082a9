/*
 * A laser emitter. Zeeng runs every frame: it casts a ray from the head along its right axis and
 * stretches the beam to the nearest Wall or Stone other than ConnectObj. Rasor repeats a cycle of
 * a flickering warning, then 2.5 s on, then 2 s off. Once Zeeng sees ConnectObj deactivated it
 * sets bCheck; Rasor then stops Zeeng at the end of the current cycle and deactivates the emitter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rasor_type1 : StageObjBaseCtrl
{
    public GameObject head;
    public GameObject rasor;
    Vector2 vDir = Vector2.right;
    /// <summary>
    /// Only Zeeng sets this flag, and Rasor reads it once per cycle.
    /// </summary>
    bool bCheck = false;
    Coroutine procZ;

    private void Start()
    {
        StartCoroutine(Rasor());
    }

    IEnumerator Spark()
    {
        float deg = 0f;
        float mdeg = 360f;
        float speed = 480f;
        SpriteRenderer spr = rasor.GetComponent<SpriteRenderer>();

        // The collider stays off during the flicker, so the warning cannot hurt the player.
        TurnOff();

        while (deg < mdeg)
        {
            yield return null;

            // At 480 degrees per second the flicker reaches 360 after 0.75 s, and |sin| produces
            // two flashes.
            deg += speed * Time.deltaTime;

            spr.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
        }

        // After the flicker the beam is fully visible and its collider is enabled.
        TurnOn();
    }

    public void TurnOff()
    {
        SpriteRenderer spr = rasor.GetComponent<SpriteRenderer>();
        rasor.GetComponent<BoxCollider2D>().enabled = false;
        spr.color = new Color(1f, 1f, 1f, 0f);

    }

    public void TurnOn()
    {
        SpriteRenderer spr = rasor.GetComponent<SpriteRenderer>();
        rasor.GetComponent<BoxCollider2D>().enabled = true;
        spr.color = new Color(1f, 1f, 1f, 1f);
    }

    IEnumerator Rasor()
    {
        // The guard keeps a single Zeeng running for this emitter.
        if (procZ == null)
        {
            procZ = StartCoroutine(Zeeng());
        }

        // The flag is tested only at the start of each cycle, so a cycle that has begun always
        // finishes first.
        while (!bCheck)
        {
            yield return StartCoroutine(Spark());

            yield return new WaitForSeconds(2.5f);

            TurnOff();

            yield return new WaitForSeconds(2f);
        }

        if (procZ != null) { StopCoroutine(procZ); }
        this.gameObject.SetActive(false);
    }

    IEnumerator Zeeng()
    {
        while (true)
        {
            vDir = head.transform.right;

            // Physics2D.RaycastAll returns hits in order of increasing distance, so Find below
            // picks the nearest match.
            List<RaycastHit2D> hits = new List<RaycastHit2D>(
                                    Physics2D.RaycastAll(head.transform.position, vDir, 100f)
                                        );

            // ConnectObj is excluded so the beam passes through the object it is attached to.
            RaycastHit2D hit = hits.Find(col => (col.collider.CompareTag("Wall")
                                            || col.collider.CompareTag("Stone"))
                                            && !col.collider.gameObject.Equals(ConnectObj));

            // If nothing matches within 100 units, the beam keeps its previous length.
            if (hit)
            {
                float fdist = hit.distance;
                // The length is the hit distance divided by 5.9; for example 11.8 gives an x scale
                // of 2.
                float fscale = fdist / 5.9f;
                Vector3 gosc = rasor.transform.localScale;
                gosc.x = fscale;
                rasor.transform.localScale = gosc;
            }

            yield return null;

            // This check runs after the yield, so the exit is noticed at the latest one frame
            // after ConnectObj deactivates.
            if (bCheck == false && ConnectObj != null && ConnectObj.activeInHierarchy == false)
            {
                bCheck = true;
            }
        }
    }
}
