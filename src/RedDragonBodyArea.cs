/*
 * Keeps the player out of a body area: on entry the player is pushed back opposite their movement,
 * and while the overlap lasts they are pinned to a point recorded just behind them.
 */
using UnityEngine;

public class RedDragonBodyArea : MonoBehaviour
{
    /// <summary>
    /// Shared by every contact; the most recent entry overwrites it.
    /// </summary>
    Vector2 vPrev = Vector2.zero;
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            GameObject gparent = collision.gameObject;
            GameObject GPlayer = gparent.GetComponent<HitPoint>().Owner;
            if (GPlayer)
            {
                if (GPlayer.CompareTag("Player"))
                {
                    Vector2 vDir = GPlayer.GetComponent<PlayerCtrl>().info.vMoveDir.normalized;
                    GPlayer.GetComponent<Rigidbody2D>().AddForce(-vDir * 500);
                    // The point is 2.5 units back along the player's movement, and OnTriggerStay2D
                    // pins the player there every physics step while they overlap.
                    vPrev = (Vector2)GPlayer.transform.position - vDir * 2.5f;
                }
            }
        }
    }
    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            GameObject gparent = collision.gameObject;
            GameObject GPlayer = gparent.GetComponent<HitPoint>().Owner;
            if (GPlayer)
            {
                if (GPlayer.CompareTag("Player"))
                {
                    GPlayer.transform.position = vPrev;
                }
            }
        }
    }
}
