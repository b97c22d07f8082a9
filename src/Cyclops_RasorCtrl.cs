/*
 * Runs a laser beam. Init restarts a coroutine that first plays a wind-up: either an Animator
 * attack with a fixed 20-unit beam, or a sprite blink when there is no Animator. The coroutine
 * then raycasts every frame from the head and stretches head and beam to reach the first tagged
 * hit. The collider is off during the wind-up and is enabled once the endless tracking loop
 * begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cyclops_RasorCtrl : MonoBehaviour
{
    public GameObject head;
    public GameObject rasor;
    /// <summary>
    /// Unscaled beam length, used as the divisor for the x scale; it must be nonzero.
    /// </summary>
    public float pardist;

    private Vector2 vDir = Vector2.right;
    private Coroutine procRasor;

    public void Init()
    {
        GetComponent<BoxCollider2D>().enabled = false;
        // Stopping the previous run keeps two loops from rescaling the same beam when Init is
        // called again.
        if(procRasor != null) StopCoroutine(procRasor);
        procRasor = StartCoroutine(this.Rasor());
    }

    private IEnumerator Rasor()
    {
        if(GetComponent<Animator>() != null) {
            float dist = 20f;
            float ratio = dist / pardist;
            Vector3 r_ls = rasor.transform.localScale;
            Vector3 h_ls = head.transform.localScale;
            r_ls.x = ratio;
            h_ls.x = ratio;
            rasor.transform.localScale = r_ls;
            head.transform.localScale = h_ls;

            GetComponent<Animator>().SetBool("att", true);
            yield return new WaitForSeconds(1f);
            GetComponent<Animator>().SetBool("att", false);
            transform.Find("spr").gameObject.SetActive(false);
            transform.Find("spr (1)").gameObject.SetActive(true);
        }else {
            SpriteRenderer spr = this.gameObject.GetComponentInChildren<SpriteRenderer>();
            float timer = 0f;
            float mtimer = 1f;
            float deg = 0f;
            while(timer < mtimer) {
                yield return null;
                timer += Time.deltaTime;
                // |sin| repeats every 180 degrees, so 720 degrees per second blinks four times in
                // the one-second wind-up.
                deg += Time.deltaTime * 720f;
                spr.color = new Color(1f, 1f, 1f, Mathf.Abs((Mathf.Sin(deg * Mathf.Deg2Rad))));
            }
            spr.color = Color.white;
        }

        for (; ; ) {
            GetComponent<BoxCollider2D>().enabled = true;
            vDir = head.transform.right;
            List<RaycastHit2D> hits = new List<RaycastHit2D>(Physics2D.RaycastAll(head.transform.position, vDir, 100f));
            // When no entry matches, Find returns a default hit whose bool test is false, which
            // leaves the last scale in place.
            RaycastHit2D hit = hits.Find(col => col.collider.CompareTag("Wall") || col.collider.CompareTag("Stone") || col.collider.CompareTag("Player"));
            
            if (hit) {
                float dist = hit.distance;
                // Example: a wall at 10 units with pardist 4 gives an x scale of 2.5.
                float ratio = dist / pardist;
                Vector3 r_ls = rasor.transform.localScale;
                Vector3 h_ls = head.transform.localScale;
                r_ls.x = ratio;
                h_ls.x = ratio;
                rasor.transform.localScale = r_ls;
                head.transform.localScale = h_ls;
            }
            yield return null;
        }
    }
}
