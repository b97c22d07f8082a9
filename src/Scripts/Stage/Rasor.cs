/*
 * On player contact, unless clear processing is active, takes 1 HP and plays the hit animation,
 * with no sound.
 */
using UnityEngine;

public class Rasor : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        GameObject go = collision.gameObject;

        if (collision.CompareTag("Player") && !AppData.bClearProc)
        {
            PlayerCtrl.PlayerInfo info = go.GetComponent<PlayerCtrl>().info;
            info.fHP -= 1;
            go.GetComponent<PlayerCtrl>().HitAnim();
        }
    }
}
