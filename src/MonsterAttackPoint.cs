/*
 * Applies a monster's contact damage to the player through a trigger on a child of that monster,
 * counting a hit only while the parent's MonsterBase has nState 2.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class MonsterAttackPoint : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            GameObject player = collision.gameObject;
            // The attack point must be a direct child of an object with MonsterBase.
            GameObject mon = transform.parent.gameObject;

            if(mon.GetComponent<MonsterBase>().info.nState == 2)
            {
                PlayerCtrl.PlayerInfo pi = player.GetComponent<PlayerCtrl>().info;
                pi.fHP = pi.fHP - mon.GetComponent<MonsterBase>().info.fAtt;
                player.GetComponent<PlayerCtrl>().HitAnim();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            GameObject mon = transform.parent.gameObject;
            // Leaving the trigger drops nState 2 to 0, so the same swing cannot hit again on
            // re-entry.
            if (mon.GetComponent<MonsterBase>().info.nState == 2)
            {
                mon.GetComponent<MonsterBase>().info.nState = 0;
            }
        }

    }
}
