/*
 * Short-lived troll attack effect whose collider is live only for a brief window after Init, then
 * it frees itself. Contacts with a pet shield, a hit point or a wall end it; stones end it only
 * when they say so.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrollEffect1Ctrl : MonsterBulletBaseCtrl {
    public override void ActionBeforeDispose() {
        Pool.Free(gameObject);
    }

    public void Init() {
        StartCoroutine(Timer());
    }

    IEnumerator Timer() {
        // The collider stays off for 1.01 seconds so nothing is hit before the strike lands, then
        // stays on for 0.1 seconds.
        GetComponent<PolygonCollider2D>().enabled = false;
        yield return new WaitForSeconds(1.01f);
        GetComponent<PolygonCollider2D>().enabled = true;
        yield return new WaitForSeconds(0.1f);
        ActionBeforeDispose();
    }
    
    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("HitPoint")) {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose);
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone")) {
            StoneBaseCtrl t = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (t.CheckBulletDispose()) {
                ActionBeforeDispose();
            }
            t.CheckStateAndAction();
        }
        else if (collision.CompareTag("Wall")) {
            ActionBeforeDispose();
        }
    }
}
