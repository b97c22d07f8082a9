/*
 * Monster projectile that damages every hit point it touches and returns to the pool only once it
 * gets close to the centre of a wall or stone.
 */
using UnityEngine;

public class SkullOrv : MonsterBulletBaseCtrl {
    public override void ActionBeforeDispose() {
        Pool.Free(gameObject);
    }
    
    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("HitPoint")) {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, null);
        }
        if (collision.CompareTag("Wall") || collision.CompareTag("Stone")) {
            // A plain edge contact is not enough: disposal needs centres within 0.2 units.
            if (Vector2.Distance(transform.position, collision.transform.position) <= 0.2f) {
                ActionBeforeDispose();
            }
        }
    }
}
