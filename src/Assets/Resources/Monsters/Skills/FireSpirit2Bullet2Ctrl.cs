/*
 * Monster projectile returned to its pool when it meets a pet shield or wall, or when a stone's
 * CheckBulletDispose returns true. It is also pooled through the callback handed to ProcessHit
 * after it strikes a hit point with the owner's attack value.
 */
using UnityEngine;

public class FireSpirit2Bullet2Ctrl : MonsterBulletBaseCtrl {
    public override void ActionBeforeDispose() {
        Pool.Free(gameObject);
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
            // The stone runs its own reaction even when the bullet was just pooled above.
            script.CheckStateAndAction();
        }

        else if (collision.CompareTag("Wall")) {
            ActionBeforeDispose();
        }
    }
}
