using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a pooled boss bullet that returns to its pool after 3 seconds, on touching a PetsShield, or
/// through ProcessHit's callback when it hits a HitPoint. On touching a Wall or Stone it turns
/// toward its target, speeds up to 7.5 and switches to its second sprite.
/// </summary>
public class RedDragonBulletCtrl : MonsterBulletBaseCtrl
{
    public Sprite[] spr;

    GameObject Target;
    Coroutine procMove;

    public override void ActionBeforeDispose()
    {
        if (procMove != null)
            StopCoroutine(procMove);
        Pool.Free(gameObject);
    }
    /// <summary>
    /// spr needs at least two sprites: index 0 for the normal flight and index 1 after a wall
    /// bounce.
    /// </summary>
    public void Init(GameObject _target)
    {
        Target = _target;
        procMove = StartCoroutine(Move());
        GetComponentInChildren<SpriteRenderer>().sprite = spr[0];
    }
    IEnumerator Move()
    {
        yield return new WaitForSeconds(3f);

        ActionBeforeDispose();
        procMove = null;
    }
    void Del()
    {
        ActionBeforeDispose();
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            ActionBeforeDispose();
        }
        if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, (float)Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose);
        }
        else if (collision.CompareTag("Wall") || collision.CompareTag("Stone"))
        {
            Vector2 vDir = (Target.transform.position - transform.position).normalized;
            // Vector2.Angle returns 0 to 180, so downward directions are mirrored to 360 minus the
            // angle to give a full heading for the sprite rotation.
            float degrees = vDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vDir) : Vector2.Angle(Vector2.right, vDir);
            transform.rotation = Quaternion.Euler(0, 0, degrees);
            GetComponent<LinearMovable>().velocity = vDir * 7.5f;
            GetComponentInChildren<SpriteRenderer>().sprite = spr[1];
        }
    }
}
