/*
 * Sizes and scores the beam of a parent WaterSpirit. Init restarts the Check coroutine. Each
 * frame, Check casts a 100-unit ray along the parent's right axis, takes the first Wall, Stone or
 * Enemy hit, and stretches the beam and its particle speed to that distance. The trigger handler
 * reads Ctrl, the damage stats and the ailments from the parent WaterSpirit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaterPump : MonoBehaviour
{
    private Coroutine procC;
    public void Init()
    {
        // Stopping the earlier run means a repeated Init does not leave two Check loops resizing
        // the same beam.
        if (procC != null)
        {
            StopCoroutine(procC);
        }
        procC = StartCoroutine(Check());
    }
    IEnumerator Check()
    {
        while (true)
        {
            yield return null;
            List<RaycastHit2D> hits = new List<RaycastHit2D>(Physics2D.RaycastAll(transform.position, transform.parent.right, 100));
            // Find returns the first matching entry in RaycastAll's order. When nothing matches it
            // returns a default hit with no collider, which tests false below and leaves the scale
            // unchanged.
            RaycastHit2D hit = hits.Find(obj => obj.collider.gameObject.CompareTag("Wall") || obj.collider.gameObject.CompareTag("Stone") || obj.collider.gameObject.CompareTag("Enemy"));

            if (hit)
            {
                // The scale is distance/15, so a wall 30 units away gives an x scale of 2 and one
                // 7.5 units away gives 0.5.
                float x = hit.distance / 15;
                transform.localScale = new Vector3(x, 1, 1);
                transform.GetChild(0).gameObject.GetComponent<ParticleSystem>().startSpeed = hit.distance;
            }
        }
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            SkillCtrl scp = transform.parent.gameObject.GetComponent<WaterSpirit>().Ctrl;
            float dm = AppData.GetPlayerSkillDm(scp.Player, transform.parent.gameObject.GetComponent<WaterSpirit>());
            bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, scp.Player);
            if (bCritical)
            {
                dm *= 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(scp.Player, dm, null, bCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(scp.Player
                                                                    , transform.parent.gameObject.GetComponent<WaterSpirit>().eStatusAilmentsType
                                                                    , transform.parent.gameObject.GetComponent<WaterSpirit>().nStep);
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl scp = collision.gameObject.GetComponent<StoneBaseCtrl>();
            scp.CheckStateAndAction();
        }
    }
}
