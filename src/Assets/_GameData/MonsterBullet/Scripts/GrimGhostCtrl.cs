/// <summary>
/// 소유자 위치를 향해 이동하는 탄환.
/// 소유자에게 닿으면 사라짐
/// </summary>
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled bullet that homes in on its Owner and keeps facing the Owner; it frees itself to the pool
/// when it touches an enemy that has a GrimReaperCtrl.
/// </summary>
public class GrimGhostCtrl : MonsterBulletBaseCtrl
{
    /// <summary>
    /// Handle to the running Chaser coroutine, kept so that Init and ActionBeforeDispose can stop
    /// it before a restart or before pooling.
    /// </summary>
    private Coroutine procChaser;
    private Vector3 vOri = Vector3.zero;

    public override void ActionBeforeDispose()
    {
        if(procChaser != null)
        {
            StopCoroutine(procChaser);
        }
        procChaser = null;

        Pool.Free(gameObject);
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public void Init()
    {
        // Call Init after the bullet is placed, because this position becomes the fixed start of
        // the Lerp path.
        vOri = transform.position;
        if (procChaser != null)
        {
            StopCoroutine(procChaser);
        }        
        procChaser = StartCoroutine(Chaser());
    }

    /// <summary>
    /// 소유자 위치로 이동
    /// </summary>
    /// <returns></returns>
    IEnumerator Chaser()
    {
        float timer = 0;
        float dist = Vector2.Distance(Owner.transform.position, transform.position);
        // The flight time is the starting distance at 3.5 units per second. For example, a
        // distance of 7 gives 2 seconds. After that, Lerp clamps t to 1 and the bullet stays on
        // the Owner.
        float mtimer = dist / 3.5f;
        while (true)
        {
            yield return null;


            timer += Time.deltaTime;            
            Vector2 dir = (Owner.transform.position - transform.position).normalized;
            // Vector2.Angle only returns 0 to 180, so downward directions are flipped to 360 minus
            // the angle. For example, (0,-1) gives 270.
            float deg = dir.y < 0 ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);

            // The path starts from the fixed vOri but ends at the Owner's current position, so the
            // path shifts when the Owner moves.
            transform.position = Vector3.Lerp(vOri, Owner.transform.position, timer / mtimer);
            transform.rotation = Quaternion.Euler(0, 0, deg);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            return;
        }
        else if (collision.CompareTag("HitPoint"))
        {
            // Hits deal a fixed 1 damage.
            collision.GetComponent<HitPoint>().ProcessHit(Owner, 1f, null, false);
        }
        else if (collision.CompareTag("Enemy"))
        {
            GrimReaperCtrl gc = collision.gameObject.GetComponent<GrimReaperCtrl>();
            if (gc)
            {
                ActionBeforeDispose();
            }
        }
    }
}
