/*
 * Pops a critical-hit label above its parent: it faces the camera and follows the parent while its
 * scale overshoots and settles, then the object hides itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CriticalFontCtrl : MonoBehaviour {
    Coroutine procBill;
    Coroutine procAnim;
    
    /// <summary>
    /// Fire restarts both coroutines, so a repeat call replays the animation from zero; the object
    /// must already be active or StartCoroutine fails.
    /// </summary>
    public void Fire() {
        if (procBill != null) {
            StopCoroutine(procBill);
        }
        if (procAnim != null) {
            StopCoroutine(procAnim);
        }
        procBill = StartCoroutine(Billboard());
        procAnim = StartCoroutine(Anim());
    }

    IEnumerator Billboard() {
        // The label must have a parent; it is placed 0.5 units above it every frame.
        GameObject Owner = transform.parent.gameObject;
        Camera cam = Camera.main;
        while (true) {
            transform.rotation = cam.transform.rotation;
            transform.position = Owner.transform.position + new Vector3(0, 0.5f, 0);
            yield return null;
        }
    }

    IEnumerator Anim() {
        float timer = 0.0f;
        float mtimer = 0.1f;

        // Scale goes from 0 to 2.15 in 0.1 s, then back down to 1.5 in another 0.1 s.
        Vector3 start = new Vector3(0, 0, 1);
        Vector3 mid = new Vector3(1.5f, 1.5f, 1);
        Vector3 end = new Vector3(2.15f, 2.15f, 1);
        while (timer < mtimer) {
            transform.localScale = Vector3.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0.0f;
        while (timer < mtimer) {
            transform.localScale = Vector3.Lerp(end, mid, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        transform.localScale = mid;
        // Deactivating also stops the endless Billboard coroutine.
        gameObject.SetActive(false);
    }
}
