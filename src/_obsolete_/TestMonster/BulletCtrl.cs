/*
 * Runs a pooled monster bullet that damages HitPoint targets with the owner's MonsterBase attack
 * value. It returns to the pool on a shield, a wall or a stone that calls for disposal, or when it
 * exits a trigger tagged MainCamera.
 */
using UnityEngine;

public class BulletCtrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose);
        }
        else if (collision.CompareTag("Stone"))
        {
            var stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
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

    /// <summary>
    /// Recycles the bullet once it leaves the collider tagged MainCamera, so off-area bullets do
    /// not stay active.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("MainCamera"))
        {
            ActionBeforeDispose();
        }
    }
}
