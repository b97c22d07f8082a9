/*
 * A single strike object under a ThunderCalling parent. Spark hides its sprite for 0.1 seconds and
 * then shows it again. Each trigger contact with a hit point deals the parent skill's damage and
 * status.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Thunder : MonoBehaviour
{    
    public void Spark()
    {
        StartCoroutine(SparkProc());
    }

    IEnumerator SparkProc()
    {
        Color col = GetComponent<SpriteRenderer>().color;
        col.a = 0f;
        GetComponent<SpriteRenderer>().color = col;

        yield return new WaitForSeconds(0.1f);

        col.a = 1f;
        GetComponent<SpriteRenderer>().color = col;

    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {

            // Requires the parent to carry ThunderCalling with its Ctrl set.
            SkillCtrl ctrl = this.transform.parent.gameObject.GetComponent<ThunderCalling>().Ctrl;
            float fDamage = AppData.GetPlayerSkillDm(ctrl.Player, this.transform.parent.gameObject.GetComponent<ThunderCalling>());
            bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, ctrl.Player);

            if (bCritical)
                fDamage *= 1.5f;

            // No dispose callback is passed, so the strike stays active and can hit again after
            // being moved.
            collision.GetComponent<HitPoint>().ProcessHit(ctrl.Player, fDamage, null, bCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(ctrl.Player, this.transform.parent.gameObject.GetComponent<ThunderCalling>().eStatusAilmentsType, this.transform.parent.gameObject.GetComponent<ThunderCalling>().nStep);
        }        
    }
}
