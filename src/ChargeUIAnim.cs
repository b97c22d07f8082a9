/*
 * Plays a one-second charge gauge: Fire restarts a coroutine that shows Gauge, grows its x scale
 * from 0 to fDist and then hides it, and Init stops any run and hides the gauge.
 */
using System.Collections;
using UnityEngine;

public class ChargeUIAnim : MonoBehaviour
{
    public GameObject Gauge;
    public float fDist = 1.0f;
    Coroutine procAnim;

    public void Init()
    {
        if (procAnim != null)
        {
            StopCoroutine(procAnim);
            procAnim = null;
        }
        Gauge.SetActive(false);
    }

    public void Fire()
    {
        if (procAnim != null)
        {
            StopCoroutine(procAnim);
        }
        procAnim = StartCoroutine(Anim());
    }

    IEnumerator Anim()
    {
        float timer = 0.0f;
        float mtimer = 1.0f;
        Vector3 scale = Gauge.transform.localScale;

        Gauge.SetActive(true);
        while (timer < mtimer)
        {
            // Time is added after the yield, so the first frame shows scale 0 and the last frame
            // drawn stays below fDist.
            scale.x = Mathf.Lerp(0, fDist, timer / mtimer);
            Gauge.transform.localScale = scale;
            yield return null;
            timer += Time.deltaTime;
        }
        Gauge.SetActive(false);
        procAnim = null;
    }

    void OnDisable()
    {
        procAnim = null;
    }
}
