/*
 * Stone golem arm projectile: it damages hit points, and on reaching a stone or wall asks its
 * owner to run the Boom coroutine at the impact point.
 */
using UnityEngine;

public class StoneGolemArmBulletCtrl : MonsterBulletBaseCtrl {
    Coroutine procBoom = null;
    public override void ActionBeforeDispose() {
        Pool.Free(gameObject);
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {
            return; // 펫 방어막 트리거.
        }
        if (collision.CompareTag("HitPoint")) {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, null);
        }
        else if (collision.CompareTag("Wall") || collision.CompareTag("Stone")) {
            if (collision.CompareTag("Stone")) {
                StoneBaseCtrl t = collision.gameObject.GetComponent<StoneBaseCtrl>();
                // The stone decides whether the bullet ends here, but it is notified and the Boom
                // still starts either way.
                if (t.CheckBulletDispose()) {
                    ActionBeforeDispose();
                }
                t.CheckStateAndAction();

                if (Owner != null) {
                    // Boom is started by name with the position as its argument, so renaming that
                    // coroutine on StoneGolemCtrl breaks this call without a compile error.
                    Owner.GetComponent<StoneGolemCtrl>().StartCoroutine("Boom", transform.position);
                }
            }
            else if (collision.CompareTag("Wall")) {
                ActionBeforeDispose();
                if (Owner != null) {
                    Owner.GetComponent<StoneGolemCtrl>().StartCoroutine("Boom", transform.position);
                }
            }
        }
    }
}
