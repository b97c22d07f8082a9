/*
 * Homing monster projectile. Init restarts the Tracking coroutine, which for eight seconds steers
 * its LinearMovable between a fixed start direction and the current direction to Target. Shields,
 * walls, allowing stones and the ProcessHit callback return it to its pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonHBulletCtrl : MonsterBulletBaseCtrl {

    public GameObject Target;
    public Vector2 vStartDir;

    Coroutine procT;

    public void Init() {

        if (procT != null) {
            StopCoroutine(procT);
        }

        procT = StartCoroutine(Tracking());
    }

    IEnumerator Tracking() {
        float timer = 0;
        float mtimer = 8.0f;
        // Picked once per flight, so each bullet bends toward the target by its own fixed share.
        float ratio = Random.Range(0.3f, 0.7f);
        Vector2 dir = vStartDir;
        Vector2 tdir = (Target.transform.position - transform.position).normalized;
        ParticleSystem par = GetComponentInChildren<ParticleSystem>();

        // After eight seconds the loop ends and the last velocity stays in place.
        while (timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;

            tdir = (Target.transform.position - transform.position).normalized;
            // Blends from vStartDir rather than the previous dir, so the heading never passes the
            // ratio. For example, vStartDir (1,0), a target direction of (0,1) and ratio 0.5 give
            // (0.5,0.5), which is normalized and scaled to 2.69.
            dir = Vector2.Lerp(vStartDir, tdir, ratio);
            GetComponent<LinearMovable>().velocity = dir.normalized * 2.69f;

        }
    }

    public override void ActionBeforeDispose() {
        Pool.Free(gameObject);
    }
    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {
            ActionBeforeDispose();
        }

        else if (collision.CompareTag("HitPoint")) {
            collision.gameObject.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose);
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
