/*
 * Picks a target for the parent's AutoPlayerInRoby when a RobyMob enters or stays in this trigger.
 * A ray toward the mob looks for RobyStone colliders in between. With none, the mob becomes
 * Target; otherwise Target is cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class RobyDetect : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("RobyMob"))
        {
            GameObject mob = collision.gameObject;
            AutoPlayerInRoby scrPlayer = transform.parent.gameObject.GetComponent<AutoPlayerInRoby>();

            float fDist = Vector2.Distance(transform.position, mob.transform.position);
            Vector2 vDir = (mob.transform.position - transform.position).normalized;

            // The ray runs exactly the mob's distance, so only stones between the detector and the
            // mob count.
            List<RaycastHit2D> results = new List<RaycastHit2D>(Physics2D.RaycastAll(transform.position, vDir, fDist));
            List<RaycastHit2D> result_2 = results.FindAll(delegate (RaycastHit2D col)
            {
                return col.collider.CompareTag("RobyStone");
            });

            // Any stone on the line clears Target, even one that held another mob.
            if (result_2.Count == 0)//막힌게 없으면
            {
                scrPlayer.Target = mob;
            }
            else
            {
                scrPlayer.Target = null;
            }

        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("RobyMob"))
        {
            GameObject mob = collision.gameObject;
            AutoPlayerInRoby scrPlayer = transform.parent.gameObject.GetComponent<AutoPlayerInRoby>();

            float fDist = Vector2.Distance(transform.position, mob.transform.position);
            Vector2 vDir = (mob.transform.position - transform.position).normalized;

            // Stay never replaces a target that is already set, while Enter overwrites it.
            if (scrPlayer.Target != null)
                    return;


            List<RaycastHit2D> results = new List<RaycastHit2D>(Physics2D.RaycastAll(transform.position, vDir, fDist));
            List<RaycastHit2D> result_2 = results.FindAll(delegate (RaycastHit2D col)
            {
                return col.collider.CompareTag("RobyStone");
            });

            if (result_2.Count == 0 && scrPlayer.Target == null)//막힌게 없으면
            {
                scrPlayer.Target = mob;
            }
            else
            {
                scrPlayer.Target = null;
            }

             
        }
    }

}
