/*
 * Thorn placed by the boss's FieldAttack. Init hides the Thron child and disables the collider.
 * First then fades the Check child's sprite alpha from 0 to 1 over 0.5 s (0.5 at 0.25 s), waits
 * 0.15 s, and only then shows the thorn and enables the collider. A later touch with Player or
 * Wall takes the owner's fAtt from the player's HP and frees the thorn to the owner's throns pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreeThron : MonoBehaviour {
    public GameObject owner;
    GameObject first;
    GameObject thron;
    public void Init() {
        first = transform.Find("Check").gameObject;
        thron = transform.Find("Thron").gameObject;
        thron.SetActive(false);
        gameObject.GetComponent<CircleCollider2D>().enabled = false;
        StartCoroutine(First());
    }
    IEnumerator First() {
        float timer = 0;
        float mtimer = 0.5f;
        while (timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            Color col = first.GetComponent<SpriteRenderer>().color;
            col.a = timer / mtimer;
            first.GetComponent<SpriteRenderer>().color = col;
        }
        yield return new WaitForSeconds(0.15f);
        thron.SetActive(true);
        gameObject.GetComponent<CircleCollider2D>().enabled = true;
        yield return new WaitForSeconds(0.15f);
    }
    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Player") || collision.CompareTag("Wall")) {
            GameObject hit = collision.gameObject;
            if (collision.CompareTag("Player")) {
                PlayerCtrl.PlayerInfo info = hit.GetComponent<PlayerCtrl>().info;
                info.fHP -= owner.GetComponent<MonsterBase>().info.fAtt;
                hit.GetComponent<PlayerCtrl>().HitAnim();
            }
            owner.GetComponent<BossTreeCtrl>().throns.Free(gameObject);
        }
    }
}
