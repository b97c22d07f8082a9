using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fades the first child SpriteRenderer from transparent white to opaque white over half a second.
/// Calling Init again restarts the fade.
/// </summary>
public class RedDragonBulletColorCtrl : MonoBehaviour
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
        SpriteRenderer spr = GetComponentInChildren<SpriteRenderer>();
        Color start = new Color(1, 1, 1, 0);
        Color end = Color.white;
        float timer = 0f, mtimer = 0.5f;
        spr.color = start;

        while (timer < mtimer)
        {
            spr.color = Color.Lerp(start, end, timer/mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        // Sets the exact end colour, since the loop can end with timer/mtimer just under 1.
        spr.color = end;
    }

}
