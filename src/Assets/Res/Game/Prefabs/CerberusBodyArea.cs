/*
 * Pushes the player's HitPoint owner back when it enters this area, then pins the player to a
 * recorded spot for as long as the overlap lasts. vPrev is written on enter and read on each stay.
 */
using UnityEngine;

public class CerberusBodyArea : MonoBehaviour {
    private Vector2 vPrev = Vector2.zero;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("HitPoint"))
        {
            var hp = collision.gameObject;
            var pl = hp.GetComponent<HitPoint>().Owner;
            if(pl && pl.CompareTag("Player"))
            {
                var dir = pl.GetComponent<PlayerCtrl>().info.vMoveDir.normalized;
                // The force opposes the player's normalized move direction. A zero move direction
                // normalizes to zero, which gives no push and sets vPrev to the player's current
                // position.
                pl.GetComponent<Rigidbody2D>().AddForce(-dir * 500);
                vPrev = (Vector2)pl.transform.position - (dir * 2f); // 밀려나는거 좀 제한하자.
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            var hp = collision.gameObject;
            var pl = hp.GetComponent<HitPoint>().Owner;
            if (pl && pl.CompareTag("Player"))
            {
                // The player is snapped back each stay step, so the most recent entry decides
                // where they are held.
                pl.transform.position = vPrev;
            }
        }
    }

}
