/*
 * Drives a spike trap in an endless cycle. It waits fTimer, activates and fades in the spikes, and
 * holds them for 1 s. It then fades them out, deactivates them and waits fTimer again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroundThron : StageObjBaseCtrl
{
    public GameObject thron;
    public float fTimer = 1f;

    void Start()
    {
        thron.SetActive(false);
        StartCoroutine(TrapOn());
    }

    IEnumerator TrapOn()
    {
        // The first appearance is delayed by fTimer after Start, when the spikes are hidden.
        yield return new WaitForSeconds(fTimer);

        while (true)
        {
            thron.SetActive(true);

            #region BlinkIn
            float t = 0f;
            float mt = 0.3f;

            while (t < mt)
            {
                float a = 1f * t / mt;
                thron.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, a);

                yield return null;

                // Time runs three times faster here, so the 0.3 fade-in takes about 0.1 s and the
                // 0.5 fade-out about 0.17 s.
                t += Time.deltaTime * 3f;
            }
            #endregion

            yield return new WaitForSeconds(1f);

            #region BlinkOut
            t = 0f;
            mt = 0.5f;

            while (t < mt)
            {
                // Alpha falls from 1 toward 0 as t approaches mt.
                float a = 1f - (1f * t / mt);
                thron.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, a);

                yield return null;

                t += Time.deltaTime * 3f;
            }
            #endregion

            // Deactivating the spikes also turns off any colliders on them until the next cycle.
            thron.SetActive(false);

            yield return new WaitForSeconds(fTimer);
        }
    }
}
