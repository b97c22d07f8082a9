/*
 * Pulses a sprite's alpha forever while keeping the colour it had at start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightGlow : MonoBehaviour
{
    SpriteRenderer spr;

    private void Start()
    {
        if (spr == null)
            spr = GetComponent<SpriteRenderer>();
        StartCoroutine(Glow());
    }

    IEnumerator Glow()
    {
        float t = 0f;
        Color col = spr.color;

        while (true)
        {
            float a = Mathf.Abs(Mathf.Sin(t * Mathf.Deg2Rad));
            col.a = a;
            spr.color = col;

            yield return null;

            // At 45 degrees per second, |sin| goes from 0 to 1 and back to 0 over 4 seconds.
            t += (Time.deltaTime * 45f);
        }
    }
}
