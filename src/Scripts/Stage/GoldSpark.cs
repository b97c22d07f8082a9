using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pulses the alpha of the "glow" child with a random period that is chosen again each time Init
/// runs.
/// </summary>
public class GoldSpark : MonoBehaviour
{
    SpriteRenderer glow;
    Coroutine procSpark;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        glow = transform.Find("glow").gameObject.GetComponent<SpriteRenderer>();

        // Init is public and can run again, so the previous Spark is stopped first to avoid two
        // loops.
        if (procSpark != null) { StopCoroutine(procSpark); }

        procSpark = StartCoroutine(Spark());
    }

    IEnumerator Spark()
    {
        float mtimer = Random.Range(1.25f, 2.5f);
        // Speed is set so that one pulse (0 to 180 degrees) takes mtimer seconds; for example 2 s
        // gives 90 degrees per second.
        float speed = 180f / mtimer;
        float deg = 0f;

        while (true)
        {
            glow.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));

            yield return null;

            deg += speed * Time.deltaTime;
        }
    }
}
