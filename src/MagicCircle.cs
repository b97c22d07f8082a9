/*
 * Fades a sprite in, optionally holds it, then fades it out, restarting from transparent whenever
 * Fire is called again during a run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicCircle : MonoBehaviour
{
    public float fMaxTimer_1 = 0.1f;
    public float fMaxTimer_2 = 0.5f;
    public float fStopTime;
    /// <summary>
    /// Handle of the running fade; cleared at the end of Anim so a finished run is not stopped.
    /// </summary>
    Coroutine procAnim;

    public void Fire()
    {
        if (procAnim != null)
        {
            StopCoroutine(procAnim);
            procAnim = null;
        }
        
        if (procAnim == null)
            procAnim = StartCoroutine(Anim());
    }

    IEnumerator Anim()
    {
        SpriteRenderer spr = GetComponent<SpriteRenderer>();

        Color start = new Color(1f, 1f, 1f, 0f);
        Color end = new Color(1f, 1f, 1f, 1f);

        float timer_1 = 0;
        float timer_2 = 0;

        while(timer_1 < fMaxTimer_1)
        {
            spr.color = Color.Lerp(start, end, timer_1 / fMaxTimer_1);
            yield return null;
            timer_1 += Time.deltaTime;
        }

        // With the default timers and no hold, the full cycle takes about 0.6 seconds.
        if (fStopTime > 0)
            yield return new WaitForSeconds(fStopTime);

        while(timer_2 < fMaxTimer_2)
        {
            spr.color = Color.Lerp(end, start, timer_2 / fMaxTimer_2);
            yield return null;
            timer_2 += Time.deltaTime;
        }

        // Forces full transparency because the last lerp step stops short of t = 1.
        spr.color = start;
        procAnim = null;
    }
}
