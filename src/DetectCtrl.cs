/*
 * Sets the detection flag on this object's parent when a HitPoint trigger enters or leaves this
 * collider. An Enemy parent notices HitPoints owned by a Player, and a Player parent notices those
 * owned by an Enemy. Exit mirrors enter, clearing the same flag.
 */
using UnityEngine;

public class DetectCtrl : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("HitPoint")) {
            // A HitPoint with any other owner tag, or a parent whose tag doesn't match, is
            // ignored.
            if(collision.gameObject.GetComponent<HitPoint>().Owner.CompareTag("Player")) {
                if (transform.parent.gameObject.CompareTag("Enemy")) {
                    GameObject monster = transform.parent.gameObject;
                    // An Enemy-tagged parent without MonsterBase is expected to carry PlayerCtrl
                    // instead.
                    if (monster.GetComponent<MonsterBase>()) { // 그냥 몬스터
                        monster.GetComponent<MonsterBase>().info.bDetected = true;
                    }
                    else { // 플레이어 지배당한 몬스터
                        monster.GetComponent<PlayerCtrl>().info.bDetected = true;
                    }
                }
            }
            else if(collision.gameObject.GetComponent<HitPoint>().Owner.CompareTag("Enemy")) {
                if (transform.parent.gameObject.CompareTag("Player")) {
                    GameObject player = transform.parent.gameObject;
                    player.GetComponent<PlayerCtrl>().info.bDetected = true;
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // The flag is a single bool, not a count, so leaving one HitPoint clears it even if
        // another is still overlapping.
        if(collision.CompareTag("HitPoint")) {
            if (collision.gameObject.GetComponent<HitPoint>().Owner.CompareTag("Player")) {
                if(transform.parent.gameObject.CompareTag("Enemy")) {
                    GameObject monster = transform.parent.gameObject;
                    if(monster.GetComponent<MonsterBase>()) { // 그냥 몬스터
                        monster.GetComponent<MonsterBase>().info.bDetected = false;
                    }
                    else { // 플레이어 지배당한 몬스터
                        monster.GetComponent<PlayerCtrl>().info.bDetected = false;
                    }
                }
            }
            else if(collision.gameObject.GetComponent<HitPoint>().Owner.CompareTag("Enemy")) {
                if (transform.parent.gameObject.CompareTag("Player")) {
                    GameObject player = transform.parent.gameObject;
                    player.GetComponent<PlayerCtrl>().info.bDetected = false;
                }
            }
        }
    }
}
