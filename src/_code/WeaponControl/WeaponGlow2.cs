/*
 * Each Init fades the attached SpriteRenderer's alpha up and back down once over half a second.
 * Calling Init mid-fade restarts it, and the RGB is forced to white throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class WeaponGlow2 : MonoBehaviour
{
    private SpriteRenderer spr;

    private Coroutine procAnim;

    // Use this for initialization
    void Start()
    {
        if (spr == null)
        {
            spr = this.gameObject.GetComponent<SpriteRenderer>();
        }
    }

    public void Init()
    {
        if (spr == null)
        {
            spr = this.gameObject.GetComponent<SpriteRenderer>();
        }

        if (procAnim == null)
        {
            procAnim = StartCoroutine(GlowAnim());
        }
        else
        {
            StopCoroutine(procAnim);
            procAnim = StartCoroutine(GlowAnim());
        }
    }

    IEnumerator GlowAnim()
    {
        var timer = 0f;
        var mtimer = 0.5f;

        var deg = 0f;
        // speed is 360 degrees per second, so deg sweeps from 0 to 180 over mtimer and alpha
        // follows |sin|: 0 at the start, 1 at 0.25 s and near 0 again at 0.5 s.
        var speed = 180f / mtimer;

        spr.color = new Color(1f, 1f, 1f, 0f);

        while (timer < mtimer)
        {
            spr.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
            yield return null;

            timer += Time.deltaTime;
            deg += Time.deltaTime * speed;
        }

        // The last frame can stop short of 180 degrees, so alpha is set to exactly 0 here.
        spr.color = new Color(1f, 1f, 1f, 0f);

        procAnim = null;
    }

    void OnDisable()
    {
        if (procAnim != null)
        {
            StopCoroutine(procAnim);
        }
    }
}
