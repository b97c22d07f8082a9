/*
 * Jitters two child sprites together every frame by a small random offset, so they keep the same
 * spacing while drifting. Calling Init again restarts the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonBulletPositionCtrl : MonoBehaviour
{
    Coroutine procAnim;
    public void Init()
    {
        if (procAnim != null)
            StopCoroutine(procAnim);
        procAnim = StartCoroutine(Anim());
    }
    IEnumerator Anim()
    {
        GameObject spr = transform.Find("spr").gameObject;
        GameObject spr2 = transform.Find("spr (1)").gameObject;

        while (true)
        {
            float deg = Random.Range(0, 360.0f);
            float c = Mathf.Cos(deg * Mathf.Deg2Rad);
            float s = Mathf.Sin(deg * Mathf.Deg2Rad);
            // Each axis moves at most 1 unit per second, scaled by deltaTime and by the cosine or
            // sine of a random angle. The offsets add up from frame to frame and are never reset
            // here.
            float x = Random.Range(-1.0f, 1.0f) * Time.deltaTime;
            float y = Random.Range(-1.0f, 1.0f) * Time.deltaTime;
            Vector3 move = new Vector3(c * x, s * y, 0);
            spr.transform.localPosition += move;
            spr2.transform.localPosition += move;

            yield return null;
        }
    }
}
