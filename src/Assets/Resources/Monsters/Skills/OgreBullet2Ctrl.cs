/*
 * Wave-moving monster projectile. Init hands motion from LinearMovable to the Move coroutine,
 * which steers the bullet along a sine curve. Disposal stops that coroutine and returns the bullet
 * to the pool, and contacts pool it as shields, walls, allowing stones or the ProcessHit callback
 * decide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OgreBullet2Ctrl : MonsterBulletBaseCtrl {

    Coroutine procMove;

    public override void ActionBeforeDispose() {

        if (procMove != null) {
            StopCoroutine(procMove);
        }

        Pool.Free(gameObject);
    }

    public void Init() {
        procMove = StartCoroutine(Move());
    }

    /// <summary>
    /// Reads the velocity LinearMovable holds when Init runs, so that velocity must be set first.
    /// It then zeroes it so only this loop moves the bullet, and the path starts at the owner's
    /// position, not the bullet's.
    /// </summary>
    IEnumerator Move() {

        Vector2 velocity = GetComponent<LinearMovable>().velocity;
        Vector2 dir = velocity.normalized;
        Vector3 start = Owner.transform.position;
        float speed = velocity.magnitude;
        float timer = 0;

        float deg = dir.y < 0 ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
        float rad = deg * Mathf.Deg2Rad;

        float s = Mathf.Sin(rad);
        float c = Mathf.Cos(rad);

        GetComponent<LinearMovable>().velocity = Vector2.zero;

        while (true) {
            yield return null;

            // timer is the distance travelled along the heading. The side offset st has amplitude
            // 1.5 and repeats every 3.6 units, where timer times 100 reaches 360 degrees.
            timer += Time.deltaTime * speed;

            float st = 1.5f * Mathf.Sin(timer * Mathf.Deg2Rad * 100);
            // Rotates the local point (timer, st) by the heading; heading right (c=1, s=0) gives x
            // = timer and y = st.
            float x = c * timer - s * st;
            float y = s * timer + c * st;

            transform.position = start + new Vector3(x, y, 0);
        }
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {
            ActionBeforeDispose();
        }

        else if (collision.CompareTag("HitPoint")) {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose);
        }

        else if (collision.CompareTag("Stone")) {
            StoneBaseCtrl script = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (script.CheckBulletDispose()) {
                ActionBeforeDispose();
            }
            script.CheckStateAndAction();
        }

        else if (collision.CompareTag("Wall")) {
            ActionBeforeDispose();
        }

    }
}
