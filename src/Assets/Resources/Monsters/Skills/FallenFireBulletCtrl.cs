/*
 * Fire area that copies its owner's position and rotation every frame for three seconds and then
 * returns to its pool. Pet shields do not stop it. ProcessHit runs when a hit point enters and
 * again on every trigger-stay callback, and this class adds no limit on how often.
 */
using UnityEngine;
using System.Collections;

public class FallenFireBulletCtrl : MonsterBulletBaseCtrl {

    Coroutine procFire;

    public override void ActionBeforeDispose() {
        Pool.Free(gameObject);
    }

    public void Init() {
        procFire = StartCoroutine(Fire());
    }

    /// <summary>
    /// Init must run for the fire to expire. The loop reads Owner.transform each frame, so the
    /// owner has to exist for the full three seconds.
    /// </summary>
    IEnumerator Fire() {
        float timer = 0, mtimer = 3;

        while (timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            transform.position = Owner.transform.position;
            transform.rotation = Owner.transform.rotation;
        }

        ActionBeforeDispose();
        procFire = null;
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {
        }

        else if (collision.CompareTag("HitPoint")) {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }

        else if (collision.CompareTag("Stone")) {
            StoneBaseCtrl script = collision.gameObject.GetComponent<StoneBaseCtrl>();
            script.CheckStateAndAction();
        }
    }

    void OnTriggerStay2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {
        }

        else if (collision.CompareTag("HitPoint")) {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }

    }

}
