/*
 * Pet projectile that, on a 2D trigger, damages hit points with a share of the player's attack,
 * lets stones decide whether it is used up, and returns to its owner pool on walls.
 */
using UnityEngine;

// Pet Skill Bullet
public class PetBulletCtrl : MonoBehaviour
{
    public GameObject Player;
    public ObjectPool owner;

    public float fAddRatio;
    public float fRatio = 1f;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            if (Player == null)
            {
                return;
            }

            // Damage is fAtt × fRatio × (1 + fAddRatio); for example 100 × 0.5 × 1.2 = 60.
            // ActionBeforeDispose is handed over so the hit point can return the bullet.
            float fDmg = (float)Player.GetComponent<PlayerCtrl>().info.fAtt * fRatio;
            fDmg *= 1f + fAddRatio;
            collision.GetComponent<HitPoint>().ProcessHit(Player, fDmg, ActionBeforeDispose, false);
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (stone.CheckBulletDispose())
            {
                ActionBeforeDispose();
            }

            stone.CheckStateAndAction();
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
    }

    public void ActionBeforeDispose()
    {
        owner.Free(this.gameObject);
    }
}
