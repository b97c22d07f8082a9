using System.Collections;
using UnityEngine;

/// <summary>
/// 하이드라 보스의 머리에서 발사되는 서브 스킬 전용 컨트롤러
/// </summary>
public class BalrogHBulletCtrl : MonsterBulletBaseCtrl
{
    Coroutine procTimer;

    public void Init()
    {
        // Restarting stops the previous timer, so a bullet reused from the pool is not returned
        // early by a leftover 5-second timer.
        if (procTimer != null)
            StopCoroutine(procTimer);
        procTimer = StartCoroutine(Timer());
    }

    IEnumerator Timer()
    {
        yield return new WaitForSeconds(5f);
        // Cleared before disposal, so the next Init does not try to stop a coroutine that has
        // already finished.
        procTimer = null;
        ActionBeforeDispose();
    }

    /// <summary>
    /// 모든 작업이 끝나고 오브젝트 풀에 반납
    /// </summary>
    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
    }

    ///<summary>
    ///펫 방패에 부딪히면 반납, 히트 포인트에 부딪히면 히트판정
    ///벽이나 돌에 부딪히면 튕기기 
    ///</summary>    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose, false);
        }
        else if (collision.CompareTag("Wall") || collision.CompareTag("Stone"))
        {
            var backDir = ((collision.gameObject.transform.position - transform.position).normalized);
            Vector2 normalDir = AppData.GetNormal2D_AtoB(collision.transform.position, transform.position);
            Vector2 projectile = Vector2.Reflect(backDir, normalDir);  // 반사각 구하기
            // Vector2.Angle only returns 0 to 180, so a downward vector is mirrored into 180 to
            // 360. For example, (0,-1) gives 90, which becomes 270.
            float projectileAngle = projectile.y < 0 ? 360 - Vector2.Angle(Vector2.right,projectile) : Vector2.Angle(Vector2.right,projectile);
            transform.rotation = Quaternion.Euler(0, 0, projectileAngle);
            GetComponent<LinearMovable>().velocity = projectile * 4.5f;
        }
    }
}
