/*
 * Pushes a player back on entering the trigger and then holds them in place while they stay
 * inside. Only colliders tagged HitPoint count, and only when their HitPoint Owner is tagged
 * Player. Entry applies a force opposite to the movement direction and records a spot 1.5 units
 * behind; each stay callback then pins the player to that spot through the shared vPrev.
 */
using UnityEngine;

/// <summary>
/// 루온전용 타일 : 트리거 범위에 들어서면 강한 힘으로 튕겨나간다.
/// </summary>
public class LoonCrashTile : MonoBehaviour
{
    private Vector2 vPrev = Vector2.zero;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            var hitpoint = collision.gameObject;
            var owner = hitpoint.GetComponent<HitPoint>().Owner;
            if (owner)
            {
                if (owner.CompareTag("Player"))
                {
                    // A zero move direction stays zero after normalizing, giving no force and a
                    // vPrev equal to the current position.
                    Vector2 dir = owner.GetComponent<PlayerCtrl>().info.vMoveDir.normalized;
                    owner.GetComponent<Rigidbody2D>().AddForce(-dir * 500.0f);
                    // For example, a player at (4, 0) moving right gets vPrev (2.5, 0).
                    vPrev = (Vector2)owner.transform.position - dir * 1.5f;
                }
            }
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            var hitpoint = collision.gameObject;
            var owner = hitpoint.GetComponent<HitPoint>().Owner;
            if (owner)
            {
                if (owner.CompareTag("Player"))
                {
                    // Overrides the position each physics step for as long as the contact lasts.
                    owner.transform.position = vPrev;
                }
            }
        }
    }
}
