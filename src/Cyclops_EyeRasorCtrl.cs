/*
 * Applies laser contact damage: a Player touching this trigger loses 1 HP and plays its hit
 * animation.
 */
using UnityEngine;

public class Cyclops_EyeRasorCtrl : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // PetsShield is tested first and does nothing; Wall and Stone contacts also change
        // nothing.
        if (collision.CompareTag("PetsShield")) {

        }
        else if (collision.CompareTag("Player") || collision.CompareTag("Wall") || collision.CompareTag("Stone")) {
            GameObject collision_go = collision.gameObject;
            if (collision.CompareTag("Player")) {
                collision_go.GetComponent<PlayerCtrl>().info.fHP -= 1f;
                collision_go.GetComponent<PlayerCtrl>().HitAnim();
            }
        }
    }
}
