/*
 * Each Init plays the attached ParticleSystem for one cycle and then stops it. Calling Init
 * mid-cycle restarts the wait from zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class WeaponGlow : MonoBehaviour
{
    private ParticleSystem spr;

    private Coroutine procAnim;

    // Use this for initialization
    void Start()
    {
        if (spr == null)
        {
            spr = this.gameObject.GetComponent<ParticleSystem>();
        }
    }

    public void Init()
    {
        if (spr == null)
        {
            spr = this.gameObject.GetComponent<ParticleSystem>();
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
        spr.Play();

        // The wait is scaled by playback speed: a duration of 2 s at playbackSpeed 0.5 gives 4 s.
        yield return new WaitForSeconds(spr.duration / spr.playbackSpeed);

        spr.Stop();

        procAnim = null;
    }

    void OnDisable()
    {
        // procAnim is not cleared here, so a later Init takes the stop-and-restart branch, which
        // still starts a fresh cycle.
        if (procAnim != null)
        {
            StopCoroutine(procAnim);
        }
    }
}
