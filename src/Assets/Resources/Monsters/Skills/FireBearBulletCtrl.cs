/*
 * Bouncing monster projectile. Each shield, player hit point, stone or wall contact calls Check,
 * which reflects its flight and counts the bounce. After the fifth bounce, the next contact
 * returns it to its pool.
 */
using UnityEngine;

public class FireBearBulletCtrl : MonsterBulletBaseCtrl {

    /// <summary>
    /// Bounces taken so far. It is reset to zero when the bullet is pooled, so a reused instance
    /// starts at zero.
    /// </summary>
    int nBound;

    /// <summary>
    /// Pools only once the count exceeds four; earlier calls do nothing.
    /// </summary>
    public override void ActionBeforeDispose() {
        if (nBound > 4) {
            nBound = 0;
            Pool.Free(gameObject);
        }
    }

    public void Check(Vector3 _who) {
        if (nBound > 4) {
            ActionBeforeDispose();
        }

        else {
            // The incoming direction is taken as pointing from the bullet toward the world origin,
            // then mirrored about the normal AppData gives. For example, a normal of (1,0) turns
            // (-1,-1) into (1,-1).
            Vector2 dir = (Vector3.zero - transform.position).normalized;
            Vector2 n = AppData.GetNormal2D_AtoB(transform.position, _who);
            dir = Vector2.Reflect(dir, n);

            // Vector2.Angle only returns 0 to 180, so downward directions use 360 minus it; (0,-1)
            // gives 270 degrees.
            float deg = dir.y < 0 ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
            transform.rotation = Quaternion.Euler(0, 0, deg);
            GetComponent<LinearMovable>().velocity = dir * 5.04f;
            nBound++;
        }
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {
            Check(collision.transform.position);
        }

        else if (collision.CompareTag("HitPoint")) {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);

            // Only player-owned hit points bounce the bullet; other hit points take damage and let
            // it fly on.
            if (collision.GetComponent<HitPoint>().Owner.CompareTag("Player")) {
                Check(collision.transform.position);
            }
        }

        else if (collision.CompareTag("Stone")) {
            StoneBaseCtrl script = collision.gameObject.GetComponent<StoneBaseCtrl>();
            script.CheckStateAndAction();
            Check(collision.transform.position);
        }

        else if (collision.CompareTag("Wall")) {
            Check(collision.transform.position);
        }

    }
}
