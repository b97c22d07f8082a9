/// <summary>
/// 그림고스트 자식 프리팹.
/// 벽이나 돌에 닿으면 임의 방향으로 튕기고, 일정 시간 후 사라짐
/// </summary>
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled bullet moved by LinearMovable that bounces in a random direction after a wall, stone or
/// HitPoint contact, and frees itself 5 seconds after Init.
/// </summary>
public class GrimGhostParCtrl : MonsterBulletBaseCtrl
{
    private Coroutine procHide;

    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    public void Init()
    {
        if (procHide != null)
        {
            StopCoroutine(procHide);
        }
        // Calling Init again restarts the full 5-second lifetime.
        procHide = StartCoroutine(Hide());
    }
    IEnumerator Hide()
    {
        yield return new WaitForSeconds(5.0f);
        ActionBeforeDispose();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            return;
        }
        else if (collision.CompareTag("HitPoint"))
        {
            // Damage comes from the Owner's MonsterBase info.fAtt, and the callback passed in
            // gives a new random velocity.
            collision.GetComponent<HitPoint>().ProcessHit(Owner, (float)Owner.GetComponent<MonsterBase>().info.fAtt, ()=> 
            {
                GetComponent<LinearMovable>().velocity = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector2.right * 4.5f;
            }, false);            
        }
        else if(collision.CompareTag("Wall") || collision.CompareTag("Stone"))
        {
            // A random angle from 0 to 360 rotates Vector2.right, so the new speed is always 4.5
            // whatever it was before.
            GetComponent<LinearMovable>().velocity = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector2.right * 4.5f;            
        }
    }
}
