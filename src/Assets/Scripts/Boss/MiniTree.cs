/*
 * Mini tree spawned by the boss's MiniMini pattern. For five seconds it turns toward the object
 * tagged Player and creeps 1.5 units per second toward it with its collider off. It then enables
 * its collider and DieParticle, and 0.7 s later asks the owning boss for a bullet burst at its
 * position and returns itself to the boss's minis pool. Touching Player or Wall once the collider
 * is on subtracts the owner's fAtt from the player's HP and also frees it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniTree : MonoBehaviour {
    public GameObject owner;
    public void Init() {
        GetComponent<CircleCollider2D>().enabled = false;
        transform.Find("DieParticle").gameObject.SetActive(false);
        StartCoroutine(Targeting());
    }
    IEnumerator Targeting() {
        float timer = 0;
        float mtimer = 5;
        float tump = 0.7f;
        GameObject Target = GameObject.FindGameObjectWithTag("Player");
        while (timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            // After half the time (2.5 s) the launch velocity given by the boss is zeroed, leaving
            // only the homing step below.
            if (timer > mtimer / 2) {
                gameObject.GetComponent<LinearMovable>().velocity = Vector2.zero;
            }
            Vector3 dir = (Target.transform.position - transform.position).normalized;
            float ang = 0;
            if (dir.y > 0) {
                ang = Vector2.Angle(Vector2.right, dir);
            }
            else {
                ang = 360 - Vector2.Angle(Vector2.right, dir);
            }
            transform.rotation = Quaternion.Euler(0, 0, ang);
            transform.position += dir * 1.5f * Time.deltaTime;
        }
        GetComponent<CircleCollider2D>().enabled = true;
        transform.Find("DieParticle").gameObject.SetActive(true);
        yield return new WaitForSeconds(tump);
        owner.GetComponent<BossTreeCtrl>().MiniBoom(gameObject.transform.position);
        owner.GetComponent<BossTreeCtrl>().minis.Free(gameObject);
    }
    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Player") || collision.CompareTag("Wall")) {
            GameObject hit = collision.gameObject;
            if (collision.CompareTag("Player")) {
                PlayerCtrl.PlayerInfo info = hit.GetComponent<PlayerCtrl>().info;
                info.fHP -= owner.GetComponent<MonsterBase>().info.fAtt;
                hit.GetComponent<PlayerCtrl>().HitAnim();
            }
            transform.Find("DieParticle").gameObject.SetActive(true);
            owner.GetComponent<BossTreeCtrl>().minis.Free(gameObject);
        }
    }
}
