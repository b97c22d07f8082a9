/*
 * Lingering lava patch. Init starts a three-second timer, after which the patch returns to its
 * pool. Until then it damages each hit point that enters and triggers stones, while pet shields
 * leave it untouched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LavaBulletCtrl : MonsterBulletBaseCtrl {
    public override void ActionBeforeDispose() {
        Pool.Free(gameObject);
    }

    /// <summary>
    /// Without this call the patch never expires.
    /// </summary>
    public void Init() {
        StartCoroutine(Lava());
    }

    IEnumerator Lava() {
        yield return new WaitForSeconds(3);
        ActionBeforeDispose();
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
}
