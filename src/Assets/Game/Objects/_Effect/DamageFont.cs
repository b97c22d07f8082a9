/*
 * Shows a floating damage number that rises above its parent, faces the main camera, pops in and
 * fades, then returns itself to an object pool. Fire and SAFire pick size and colors and call
 * Play, which stops any running pair of coroutines and starts two. Billboard follows the parent
 * until stopped. Anim runs the scale and color steps, and at its end stops Billboard and frees the
 * object to the pool it was given.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DamageFont : MonoBehaviour {
    public Text txtDamage;
    public Color colNormal = Color.white;
    public Color colCritical = Color.yellow;
    Coroutine procBill;
    Coroutine procAnim;

    public void Fire(float _damage, bool _critical, ObjectPool _pool) {
        Color col = _critical ? colCritical : colNormal;
        // A critical hit uses scale 1.5 and the critical color, a normal one scale 1 and the
        // normal color; start and end colors match, so the fade step changes nothing.
        Play(_damage, _critical ? 1.5f : 1.0f, col, col, _pool);
    }

    public void SAFire(float _damage, Color _start, Color _end, ObjectPool _pool) {
        Play(_damage, 0.75f, _start, _end, _pool);
    }

    void Play(float _damage, float _size, Color _start, Color _end, ObjectPool _pool) {
        if (procBill != null) {
            StopCoroutine(procBill);
        }
        if (procAnim != null) {
            StopCoroutine(procAnim);
        }
        // "0.#" keeps at most one decimal: 12.34 shows as 12.3 and 12.0 as 12.
        txtDamage.text = _damage.ToString("0.#");
        txtDamage.color = _start;
        procBill = StartCoroutine(Billboard());
        procAnim = StartCoroutine(Anim(_size, _start, _end, _pool));
    }

    IEnumerator Billboard() {
        GameObject Owner = transform.parent.gameObject;
        Camera cam = Camera.main;
        float height = 0.5f;
        while (true) {
            if (cam) {
                transform.rotation = cam.transform.rotation;
            }
            transform.position = Owner.transform.position + new Vector3(0, height, 0);
            // The offset grows by one unit per second from 0.5, so after 1 second the text is 1.5
            // above the parent.
            height += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator Anim(float _size, Color _start, Color _end, ObjectPool _pool) {
        float timer = 0.0f;
        float mtimer = 0.1f;

        Vector3 start = new Vector3(0, 0, 1);
        // With size 1.5 the text grows from 0 to 2.25 in 0.1 s, shrinks to 1.5 in 0.1 s, then
        // changes color over 0.5 s.
        Vector3 end = new Vector3(_size * 1.5f, _size * 1.5f, 1);
        Vector3 mid = new Vector3(_size, _size, 1);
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
        timer = 0.0f;
        mtimer = 0.5f;
        while (timer < mtimer) {
            txtDamage.color = Color.Lerp(_start, _end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        txtDamage.color = _end;
        StopCoroutine(procBill);
        procBill = null;
        procAnim = null;
        _pool.Free(gameObject);
    }
}
