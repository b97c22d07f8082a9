using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An HP pickup. On player contact it heals a random amount that depends on the potion upgrade
/// step, then hides and turns off its collider. After fReSpawnTimer seconds it reappears at a
/// random spot near where it started.
/// </summary>
public class HPDrink : StageObjBaseCtrl
{
    Vector2 oriPos;
    /// <summary>
    /// Both tables have 11 entries, so nUpgradeHPPotionStep must be between 0 and 10.
    /// </summary>
    int[] nMins = { 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6 };
    int[] nMaxs = { 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10 };
    public float fReSpawnTimer = 10f;

    void Start()
    {
        // The start position is the fixed centre for every respawn, so repeated respawns do not
        // wander away.
        oriPos = transform.position;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            SoundManager.Instance.Play("sfx_stage_drink_01");

            GameObject go = collision.gameObject;

            int nMin = nMins[AppData.nUpgradeHPPotionStep];
            int nMax = nMaxs[AppData.nUpgradeHPPotionStep];
            // Random.Range on ints excludes its maximum, so the result is nMin-1 to nMax-1; adding
            // 1 gives nMin to nMax inclusive, for example 1 to 5 at step 0.
            int nrnd = Random.Range(nMin - 1, nMax) + 1;

            // Healing is capped at fMaxHP.
            go.GetComponent<PlayerCtrl>().info.fHP = Mathf.Min(go.GetComponent<PlayerCtrl>().info.fMaxHP, go.GetComponent<PlayerCtrl>().info.fHP + nrnd);
            // Hiding the sprite and disabling the collider stops a second pickup until the
            // respawn.
            GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<BoxCollider2D>().enabled = false;
            StartCoroutine(AutoReSpwanProc());
        }
    }

    IEnumerator AutoReSpwanProc()
    {
        yield return new WaitForSeconds(fReSpawnTimer);

        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<BoxCollider2D>().enabled = true;
        // The new position is within ±5 units on each axis of the original spot.
        transform.position = new Vector3(oriPos.x + Random.Range(-5f, 5f), oriPos.y + Random.Range(-5f, 5f), 0f);
    }
}
