/*
 * Growing magic projectile. Init sets unit scale and starts Big, which rescales it every frame
 * until disposal stops the coroutine and returns it to the pool. Shields, walls, stones that allow
 * it and the ProcessHit callback after a hit all end it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedOrcMgcBulletCtrl : MonsterBulletBaseCtrl {

    Coroutine procBig;

    public override void ActionBeforeDispose() {
        if (procBig != null) {
            StopCoroutine(procBig);
        }

        Pool.Free(gameObject);
    }

    public void Init() {
        transform.localScale = Vector3.one;
        procBig = StartCoroutine(Big());
    }

    IEnumerator Big() {
        // Growth starts from 0.5, so the first frame drops the scale from Init's 1 to about 0.5.
        // It then gains 2.5 per second, reaching 3.0 after one second.
        float timer = 1.0f * 0.5f;
        while (true) {
            yield return null;
            timer += Time.deltaTime * 2.5f;
            transform.localScale = new Vector3(timer, timer, 0);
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
