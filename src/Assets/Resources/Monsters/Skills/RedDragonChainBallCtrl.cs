/*
 * Chain ball whose disposal does nothing, so shields, walls, stones and the ProcessHit callback
 * leave it active. A contact's only lasting effects are damage to hit points and the stone's own
 * reaction.
 */
using UnityEngine;

public class RedDragonChainBallCtrl : MonsterBulletBaseCtrl {

    public override void ActionBeforeDispose() {
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.CompareTag("PetsShield")) {
            ActionBeforeDispose();
        }

        else if (collision.CompareTag("HitPoint")) {
            collision.gameObject.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose);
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
