/*
 * Makes a sprite sparkle by pulsing its alpha with unscaled time, so it keeps animating even when
 * the time scale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElemParts : MonoBehaviour
{
    SpriteRenderer spr;
    Coroutine procSpark;
    public float fSpeed = 1.0f;

    void Start()
    {
        if (spr == null) { spr = gameObject.GetComponent<SpriteRenderer>(); }

        // Restarting instead of starting again keeps only one Spark loop on the sprite.
        if (procSpark == null) { procSpark = StartCoroutine(Spark()); }
        else
        {
            StopCoroutine(procSpark);
            procSpark = StartCoroutine(Spark());
        }
    }

    IEnumerator Spark()
    {
        float timer = 0f;

        Color col = spr.color;

        // The inspector value is overwritten with a random speed; the angle 180 * timer reaches
        // 180 after 1 / fSpeed seconds, so 0.25 gives a 4 s pulse.
        fSpeed = Random.Range(0.15f, 0.35f);

        while (true)
        {
            col.a = Mathf.Abs(Mathf.Sin(360f * 0.5f * timer * Mathf.Deg2Rad));
            spr.color = col;

            yield return null;

            timer += (Time.unscaledDeltaTime * fSpeed);
        }
    }
}
