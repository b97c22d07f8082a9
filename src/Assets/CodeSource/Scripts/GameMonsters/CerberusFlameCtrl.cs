/*
 * Damages a HitPoint that enters a flame's trigger only while it also touches the owner's
 * breathArea polygon, using the owner's MonsterBase attack value. PetsShield contacts do nothing.
 */
using UnityEngine;

public class CerberusFlameCtrl : MonoBehaviour
{
    public GameObject Owner;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
        }
        else if (collision.CompareTag("HitPoint"))
        {
            if (collision.IsTouching(Owner.transform.Find("breathArea").gameObject.GetComponent<PolygonCollider2D>()))
            {
                collision.GetComponent<HitPoint>().ProcessHit(Owner, (float)Owner.GetComponent<MonsterBase>().info.fAtt);
            }
        }
    }
}
