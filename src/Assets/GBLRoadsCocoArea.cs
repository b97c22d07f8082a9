/*
 * Trigger on a strike's Area that takes the owning monster's attack off a Player's HP and plays
 * their hit animation, unless AppData.bClearProc is set. Wall contacts pass the outer check but
 * change nothing.
 */
using UnityEngine;

public class GBLRoadsCocoArea : MonoBehaviour {


    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") || collision.CompareTag("Wall"))
        {
            GameObject player = collision.gameObject;

            if (collision.CompareTag("Player"))
            {


                if (!AppData.bClearProc)
                {
                    PlayerCtrl.PlayerInfo playerinfo = player.GetComponent<PlayerCtrl>().info;
                    // The parent must hold a GBLRoadsCoco whose owner carries a MonsterBase.
                    playerinfo.fHP -= transform.parent.gameObject.GetComponent<GBLRoadsCoco>().owner.GetComponent<MonsterBase>().info.fAtt;
                    player.GetComponent<PlayerCtrl>().HitAnim();
                }
            }
        }
    }
}
