/*
 * An MP pickup. Player contact restores 3 MP and hides the pickup. After fReSpawnTimer seconds it
 * reappears within ±5 units of its start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MPDrink : StageObjBaseCtrl
{
    Vector2 oriPos;
    public float fReSpawnTimer = 10f;

    void Start()
    {
        oriPos = transform.position;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            SoundManager.Instance.Play("sfx_stage_drink_01");

            GameObject go = collision.gameObject;
            // MP is capped at 10; for example 9 + 3 gives 10.
            go.GetComponent<PlayerCtrl>().info.nMP = Mathf.Min(10, go.GetComponent<PlayerCtrl>().info.nMP + 3);
            GetComponent<SpriteRenderer>().enabled = false;
            // Disabling the collider blocks another pickup until the respawn.
            GetComponent<BoxCollider2D>().enabled = false;
            StartCoroutine(AutoReSpwanProc());
        }
    }

    IEnumerator AutoReSpwanProc()
    {
        yield return new WaitForSeconds(fReSpawnTimer);

        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<BoxCollider2D>().enabled = true;
        // The offset is taken from the stored start, not the last position.
        transform.position = new Vector3(oriPos.x + Random.Range(-5f, 5f), oriPos.y + Random.Range(-5f, 5f), 0f);
    }
}
