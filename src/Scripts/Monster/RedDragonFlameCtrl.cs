/*
 * Handles hits for a flame projectile. Colliders tagged PetsShield are ignored. A Player hit while
 * bClearProc is false subtracts the owner's info.fAtt from the player's fHP and plays the hit
 * animation; Wall and Stone hits do nothing more.
 */
using UnityEngine;

public class RedDragonFlameCtrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
            return;

        if (collision.CompareTag("Player") || collision.CompareTag("Wall") || collision.CompareTag("Stone"))
        {
            GameObject victim = collision.gameObject;

            if( collision.CompareTag("Player") && AppData.bClearProc == false )
            {
                PlayerCtrl.PlayerInfo stat = victim.GetComponent<PlayerCtrl>().info;
                stat.fHP = (float)stat.fHP - (float)Owner.GetComponent<MonsterBase>().info.fAtt;
                victim.GetComponent<PlayerCtrl>().HitAnim();
            }
        }
    }
}
