/*
 * Monster projectile that damages hit points on contact; bHitMode decides whether touching a pet
 * shield, stone or wall sends it back to the pool.
 */
using UnityEngine;

public class RockBulletCtrl : MonsterBulletBaseCtrl {
    /// <summary>
    /// When false, the bullet outlives shield, stone and wall contacts; hitting a hit point never
    /// disposes it in either mode.
    /// </summary>
    public bool bHitMode = false;
    public override void ActionBeforeDispose() {
        Pool.Free(gameObject);
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {
            if (bHitMode) {
                ActionBeforeDispose(); // 펫 필드 충돌시 풀로 귀환
            }
        }
        else if (collision.CompareTag("HitPoint")) {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, null);
        }
        else if (collision.CompareTag("Stone")) {
            StoneBaseCtrl t = collision.gameObject.GetComponent<StoneBaseCtrl>();
            t.CheckStateAndAction();
            if (bHitMode) {
                ActionBeforeDispose();
            }
        }
        else if (collision.CompareTag("Wall")) {
            if (bHitMode) {
                ActionBeforeDispose();
            }
        }
    }
}
