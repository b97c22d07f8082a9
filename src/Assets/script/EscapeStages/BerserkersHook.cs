/*
 * Hook weapon on the berserker zombie. When its trigger touches a player's HitPoint, it deals
 * damage and drags the player to the hook's position for 0.28s, then tells the zombie to stop its
 * pattern. The zombie calls Init before each throw to clear targets and any running pull, and
 * procHook tracks the active pull coroutine. Move pulls the zombie toward Wall instead, and
 * OnDisable unfreezes a player who is still held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BerserkersHook : MonoBehaviour
{
    /// <summary>
    /// Parent zombie, captured on a successful hit and used when the pull ends.
    /// </summary>
    GameObject Ber = null;
    public GameObject Player = null;
    public GameObject Wall = null;
    Coroutine procHook = null;

    public void Init()
    {
        Player = null;
        Wall = null;
        if (procHook != null)
        {
            StopCoroutine(procHook);
        }
        procHook = null;
    }

    /// <summary>
    /// 플레이어가 갈고리에 맞을 경우 피해를 주고 갈고리를 회수하는 코루틴 실행
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("HitPoint"))
        {
            // Only hits whose HitPoint owner is tagged Player count, and the hook's parent object
            // is taken as the zombie.
            GameObject Target = collision.gameObject.GetComponent<HitPoint>().Owner;
            if (Target.CompareTag("Player"))
            {
                GameObject Owner = transform.parent.gameObject;
                BerserkerZombieCtrl bzc = Owner.GetComponent<BerserkerZombieCtrl>();
                Ber = Owner;
                Player = Target;
                PlayerCtrl.PlayerInfo info = Target.GetComponent<PlayerCtrl>().info;
                info.fHP -= Owner.GetComponent<MonsterBase>().info.fAtt;
                Target.GetComponent<PlayerCtrl>().HitAnim();
                // If a pull is already running, this hit unfreezes the player and stops it instead
                // of starting another.
                if (procHook != null)
                {
                    Player.GetComponent<PlayerCtrl>().Freeze(false);
                    StopCoroutine(procHook);
                }
                else
                {
                    procHook = StartCoroutine(Hooking());
                }
            }
        }
    }

    /// <summary>
    /// 갈고리 회수(벽) 코루틴
    /// </summary>
    IEnumerator Move()
    {
        float timer = 0;
        float mtimer = 0.28f;
        Vector3 start = Ber.transform.position;
        Vector3 end = Wall.transform.position;
        Vector3 dir = (end - start).normalized;
        float dist = Vector2.Distance(start, end);
        // The zombie travels only 65% of the way to the wall. Example: start (0,0) and wall (10,0)
        // give end (6.5,0), reached over 0.28s by Lerp.
        end = start + dir * dist * 0.65f;
        if (Ber != null)
        {
            while (timer < mtimer)
            {
                yield return null;
                timer += Time.deltaTime;
                Ber.transform.position = Vector3.Lerp(start, end, timer / mtimer);
            }
            Wall = null;
            Ber.GetComponent<BerserkerZombieCtrl>().StopState();
        }
        else
        {
            yield return null;
        }
        procHook = null;
    }

    /// <summary>
    /// 갈고리 회수(플레이어) 코루틴
    /// </summary>
    IEnumerator Hooking()
    {
        float timer = 0;
        float mtimer = 0.28f;
        if (Player != null)
        {
            Player.GetComponent<PlayerCtrl>().Freeze(true);
            while (timer < mtimer)
            {
                // Freeze is reapplied every frame, and the player is snapped to the hook's
                // position after each frame.
                Player.GetComponent<PlayerCtrl>().Freeze(true);
                yield return null;
                timer += Time.deltaTime;
                Player.transform.position = transform.position;
            }
            Player.GetComponent<PlayerCtrl>().Freeze(false);
            // Disabling the collider keeps the same throw from hooking the player again.
            GetComponent<CircleCollider2D>().enabled = false;
            Player = null;
            Ber.GetComponent<BerserkerZombieCtrl>().StopState();
        }
        else
        {
            yield return null;
        }
        procHook = null;
    }

    private void OnDisable()
    {
        if (Player)
        {
            // Releases a player who is still frozen if the hook is disabled mid-pull.
            Player.GetComponent<PlayerCtrl>().Freeze(false);
        }
    }
}
