/*
 * Drives a monster projectile that flies out toward a target and back to its launch point along a
 * curve, spinning as it goes, then returns to the pool. Init must be called once the bullet sits
 * at its launch position, since that position becomes both the start and the end of the path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedOrcWrrBulletCtrl : MonsterBulletBaseCtrl {
    Coroutine procShock;
    Vector3 target = Vector3.zero;

    public override void ActionBeforeDispose() {
        Pool.Free(gameObject);
    }
    
    public void Init(Vector3 _target) {
        target = _target;
        procShock = StartCoroutine(Shock());
    }
    
    IEnumerator Shock() {
        Vector3 p1 = transform.position;
        // Both middle control points are the target rotated 5 degrees either way about the world
        // origin, and p4 equals p1, so the curve bends out near the target and comes back.
        Vector3 p2 = Quaternion.Euler(0, 0, 5) * target;
        Vector3 p3 = Quaternion.Euler(0, 0, -5) * target;
        Vector3 p4 = transform.position;

        Vector2 d01 = (p2 - p1).normalized;
        Vector2 d12 = (p3 - p2).normalized;
        Vector2 d23 = (p4 - p3).normalized;

        float deg01 = d01.y < 0 ? 360 - Vector2.Angle(Vector2.right, d01) : Vector2.Angle(Vector2.right, d01);
        float deg12 = d12.y < 0 ? 360 - Vector2.Angle(Vector2.right, d12) : Vector2.Angle(Vector2.right, d12);
        float deg23 = d23.y < 0 ? 360 - Vector2.Angle(Vector2.right, d23) : Vector2.Angle(Vector2.right, d23);
        float timer = 0.0f;
        // Flight time is the control polygon length divided by 7.5, e.g. a 15-unit polygon gives a
        // 2 second flight.
        float mtimer = (Vector2.Distance(p1, p2) + Vector2.Distance(p2, p3) + Vector2.Distance(p3, p4)) / 7.5f;
        GetComponent<LinearRotatable>().angularVelocity = 360;
        while (timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            float ratio = timer / mtimer;
            transform.position = AppData.Bazier_4(ratio, p1, p2, p3, p4);
        }
        ActionBeforeDispose();
    }
    
    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {
            // Pet shields neither stop nor dispose this bullet; it keeps flying through them.
            return; // 펫 방어막 트리거.
        }
        if (collision.CompareTag("HitPoint")) {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, null);
        }
        else if (collision.CompareTag("Stone")) {
            StoneBaseCtrl t = collision.gameObject.GetComponent<StoneBaseCtrl>();
            t.CheckStateAndAction();
        }
    }
}
