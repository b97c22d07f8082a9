/*
 * A double laser emitter that works like the single one but with two beams in opposite directions.
 * Zeeng runs every frame, casting one ray along the head's right axis and one along its left. Each
 * beam is stretched to the nearest Wall or Stone on its side, ignoring ConnectObj. Rasor repeats a
 * cycle of a joint flicker warning, 2.5 s on and 2 s off, until Zeeng sees ConnectObj deactivated.
 * It then stops Zeeng and deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rasor_type2 : StageObjBaseCtrl
{
    public GameObject head;
    /// <summary>
    /// The loops below index only entries 0 and 1, so this array needs at least two beams, and any
    /// extra entries are ignored.
    /// </summary>
    public GameObject[] rasor;
    /// <summary>
    /// Entry 0 always follows the head's right axis and entry 1 its opposite, both refreshed each
    /// frame.
    /// </summary>
    Vector2[] vDir = { Vector2.right, Vector2.left };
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
        SpriteRenderer[] spr = { rasor[0].GetComponent<SpriteRenderer>(), rasor[1].GetComponent<SpriteRenderer>() };

        // Both colliders are off during the flicker, so neither beam can hurt while warning.
        TurnOff();

        while (deg < mdeg)
        {
            yield return null;

            // At 480 degrees per second the flicker lasts 0.75 s and gives two flashes on both
            // beams together.
            deg += speed * Time.deltaTime;

            for (int i = 0; i < 2; i++)
            {
                spr[i].color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
            }
        }

        // Both beams become fully visible and start colliding at the same moment.
        TurnOn();
    }

    public void TurnOff()
    {
        SpriteRenderer[] spr = { rasor[0].GetComponent<SpriteRenderer>(), rasor[1].GetComponent<SpriteRenderer>() };

        for (int i = 0; i < 2; i++)
        {
            rasor[i].GetComponent<BoxCollider2D>().enabled = false;
            spr[i].color = new Color(1f, 1f, 1f, 0f);
        }
    }

    public void TurnOn()
    {
        SpriteRenderer[] spr = { rasor[0].GetComponent<SpriteRenderer>(), rasor[1].GetComponent<SpriteRenderer>() };

        for (int i = 0; i < 2; i++)
        {
            rasor[i].GetComponent<BoxCollider2D>().enabled = true;
            spr[i].color = new Color(1f, 1f, 1f, 1f);
        }
    }

    IEnumerator Rasor()
    {
        // The guard keeps a single Zeeng running for this emitter.
        if (procZ == null)
        {
            procZ = StartCoroutine(Zeeng());
        }

        // The flag is tested only between cycles, so the current on/off cycle always finishes
        // before the emitter shuts down.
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
            vDir[0] = head.transform.right;
            // Negating the right axis makes the second beam point exactly opposite the first.
            vDir[1] = -head.transform.right;

            // Physics2D.RaycastAll returns hits ordered by distance, so each Find below picks the
            // nearest matching collider on its side.
            List<RaycastHit2D> hits1 = new List<RaycastHit2D>(
                                    Physics2D.RaycastAll(head.transform.position, vDir[0], 100f)
                                        );
            List<RaycastHit2D> hits2 = new List<RaycastHit2D>(
                                    Physics2D.RaycastAll(head.transform.position, vDir[1], 100f)
                                        );


            // ConnectObj is excluded so neither beam stops on the object the emitter is attached
            // to.
            RaycastHit2D hit1 = hits1.Find(col => (col.collider.CompareTag("Wall")
                                            || col.collider.CompareTag("Stone"))
                                            && !col.collider.gameObject.Equals(ConnectObj));
            RaycastHit2D hit2 = hits2.Find(col => (col.collider.CompareTag("Wall")
                                            || col.collider.CompareTag("Stone"))
                                            && !col.collider.gameObject.Equals(ConnectObj));

            // Each side is handled on its own; a side with no match within 100 units keeps its
            // previous length.
            if (hit1)
            {
                float fdist = hit1.distance;
                // The length is the distance divided by 5.9; for example a wall 5.9 units away
                // gives an x scale of 1.
                float fscale = fdist / 5.9f;
                Vector3 gosc = rasor[0].transform.localScale;
                gosc.x = fscale;
                rasor[0].transform.localScale = gosc;
            }

            if (hit2)
            {
                float fdist = hit2.distance;
                float fscale = fdist / 5.9f;
                Vector3 gosc = rasor[1].transform.localScale;
                gosc.x = fscale;
                rasor[1].transform.localScale = gosc;
            }

            // The ConnectObj check below runs after the yield, so shutdown is noticed at the
            // latest one frame after it deactivates.
            yield return null;

            // Once bCheck is set it is never cleared, so the emitter shuts down for good after the
            // cycle ends.
            if (bCheck == false && ConnectObj != null && ConnectObj.activeInHierarchy == false)
            {
                bCheck = true;
            }
        }
    }
}
