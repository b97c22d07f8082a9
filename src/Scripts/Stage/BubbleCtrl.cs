/*
 * Animates a bubble with two concurrent loops. SideStep slowly drifts the first child sprite in a
 * random direction that changes every second. Bounce pulses the whole object's x and y scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleCtrl : StageObjBaseCtrl
{
    void Start()
    {
        StartCoroutine(SideStep());
        StartCoroutine(Bounce());
    }

    IEnumerator SideStep()
    {
        GameObject spr = transform.GetChild(0).gameObject;
        float timer = 0f;
        float deg = Random.Range(0f, 360f);
        // The direction is a unit vector at a random angle, so the drift speed below does not
        // depend on the angle.
        Vector2 dir = (Quaternion.Euler(0f, 0f, deg) * Vector2.right).normalized;


        while (true)
        {
            yield return null;

            timer += Time.deltaTime;

            Vector2 spos = spr.transform.position;
            // The drift is 0.1 world units per second and moves only the child, not the bubble
            // itself.
            spos += (dir * 0.1f * Time.deltaTime);
            spr.transform.position = spos;

            // Once more than 1 s has passed, a new random heading is chosen and the timer
            // restarts, so the drift wanders.
            if (timer > 1f)
            {
                deg = Random.Range(0f, 360f);
                dir = (Quaternion.Euler(0f, 0f, deg) * Vector2.right).normalized;
                timer = 0f;
            }
        }
    }

    IEnumerator Bounce()
    {
        float timer = 0f;

        while (true)
        {
            yield return null;

            timer += Time.deltaTime;
            float ratio = 0f;
            // The ratio is between 0 and 0.1 with a 4 s period (180 / 45), so the scale swings
            // between 0.25 and 0.15.
            ratio = Mathf.Abs(Mathf.Sin(timer * 45f * Mathf.Deg2Rad) * 0.1f);

            // Only x and y are rewritten; z keeps its current value.
            Vector3 sc = transform.localScale;
            sc.x = 0.25f - ratio;
            sc.y = 0.25f - ratio;
            transform.localScale = sc;
        }
    }
}
