/*
 * Plays a small hop on a coin and then frees it to its pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinCtrl : MonoBehaviour {
    public ObjectPool pool;
    
    public void Init() {
        StartCoroutine(Anim());
    }

    IEnumerator Anim() {
        float timer = 0.0f;
        // timer counts degrees: at 360 per second, 180 degrees takes 0.5 s, and sin goes 0 to 1 to
        // 0, a one-unit rise and fall.
        float mtimer = 180;
        float speed = 360;
        float fStarty = transform.position.y;
        while (timer < mtimer) {
            yield return null;
            timer += Time.deltaTime * speed;
            Vector2 pos = transform.position;
            pos.y = fStarty + Mathf.Sin(Mathf.Deg2Rad * timer);
            transform.position = pos;
        }
        // Without a pool the coin simply stays where it landed.
        if (pool != null) {
            pool.Free(gameObject);
        }
    }
}
