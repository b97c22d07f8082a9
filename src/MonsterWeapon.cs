/*
 * Damages the player on entering this trigger while the parent monster's MonsterBase is in the
 * Attack state, subtracting the monster's fAtt and playing the player's hit animation. Leaving the
 * trigger during Attack sets the monster back to Idle, so another hit needs the monster to enter
 * Attack again.
 */
using UnityEngine;

public class MonsterWeapon : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            GameObject target = collision.gameObject;
            // The weapon must sit directly under the monster object.
            GameObject monster = transform.parent.gameObject;

            if (target &&  monster &&
                monster.GetComponent<MonsterBase>() &&  monster.GetComponent<MonsterBase>().info.nState == (int)MonsterState.State.Attack)
            {
                PlayerCtrl.PlayerInfo playerInfo = target.GetComponent<PlayerCtrl>().info;
                playerInfo.fHP -= monster.GetComponent<MonsterBase>().info.fAtt;

                target.GetComponent<PlayerCtrl>().HitAnim();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {            
            GameObject monster = transform.parent.gameObject;

            if (monster && monster.GetComponent<MonsterBase>() && monster.GetComponent<MonsterBase>().info.nState == (int)MonsterState.State.Attack)
            {
                monster.GetComponent<MonsterBase>().info.nState = (int)MonsterState.State.Idle;
            }
        }
    }
}
