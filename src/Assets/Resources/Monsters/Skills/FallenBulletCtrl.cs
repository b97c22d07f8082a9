/*
 * Monster projectile that handles trigger contacts by tag. A pet shield or wall sends it straight
 * back to its pool, a stone decides through CheckBulletDispose whether it is pooled, and a hit
 * point receives the owner's attack value.
 */
using UnityEngine;

public class FallenBulletCtrl : MonsterBulletBaseCtrl {
    public override void ActionBeforeDispose() {
        Pool.Free(gameObject);
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {
            ActionBeforeDispose();
        }

        else if (collision.CompareTag("HitPoint")) {
            GameObject player = collision.gameObject;
            // The lambda captures the struck object. When ProcessHit invokes it, a PlayerCtrl that
            // is not flagged as in lava gets its InLava coroutine started, and only then is the
            // bullet pooled.
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt,
                () => {
                    if (player.GetComponent<PlayerCtrl>()) { // 용암 체크
                        if (!player.GetComponent<PlayerCtrl>().info.bInLava) {
                            player.GetComponent<PlayerCtrl>().info.bInLava = true;
                            player.GetComponent<PlayerCtrl>().StartCoroutine("InLava");
                            player.GetComponent<PlayerCtrl>().info.bInLava = false;
                        }
                    }
                    ActionBeforeDispose();
                }
            );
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
