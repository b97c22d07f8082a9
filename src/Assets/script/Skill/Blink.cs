/*
 * Moves the player a short way along the move direction, with trail and particle effects. Fire
 * freezes the player and shortens the 5-unit range when a ray meets a collider named Wall or
 * tagged Stone or DontGo. It then fixes the start and end points, disables the player's collider
 * and starts three coroutines. TailAnim fades a trail while the player sprite is hidden. First
 * moves the player and restores the collider. CheckDisposePoint returns this object to the pool
 * after the blink cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Blink : SkillBaseCtrl
{
    Vector2 vStart;
    Vector2 vEnd;
    GameObject Tail;
    GameObject Part_start;

    public float fBlinkTime = 0.01f;

    float fBlinkDist = 5.0f;//블링크거리

    public override void Fire()
    {
        // Reset on every Fire, since the previous blink may have shortened it.
        fBlinkDist = 5.0f;
        Player.GetComponent<PlayerCtrl>().Freeze(true);
        //일단 블링크 누를때부터 사이클에 들어감
        PlayerCtrl.PlayerInfo info_temp = Player.GetComponent<PlayerCtrl>().info;
        info_temp.nMP -= nCost;//MP 줄임

        Player.GetComponent<PlayerCtrl>().info.bAtt = false;


        RaycastHit2D[] results = Physics2D.RaycastAll(Player.transform.position, Player.GetComponent<PlayerCtrl>().info.vMoveDir, fBlinkDist);
        
        foreach(RaycastHit2D ray in results)
        {
            if(ray)
            {
                if(ray.collider.name.Equals("Wall") == true || ray.collider.CompareTag("Stone") || ray.collider.CompareTag("DontGo"))
                {
                    // The blink stops at 80% of the distance to the obstacle, or at half for
                    // DontGo; a wall 3 units away gives 2.4. Only the first matching hit in the
                    // returned order counts.
                    if(ray.collider.CompareTag("DontGo") == true)
                        fBlinkDist = Mathf.Max(0.0f, Vector2.Distance(ray.point, Player.transform.position) * 0.5f);
                    else
                        fBlinkDist = Mathf.Max(0.0f, Vector2.Distance(ray.point, Player.transform.position) * 0.8f);

                    break;
                }
            }
        }

        vStart = Player.transform.position;//시작점을 저장
        vEnd = (Vector2)Player.transform.position + (Player.GetComponent<PlayerCtrl>().info.vMoveDir * fBlinkDist);//목적지

        float rz = 0.0f;
        // Angle from 0 to 360. A y of exactly 0 takes the else branch, so pointing right gives
        // 360, which is the same as 0.
        if (Player.GetComponent<PlayerCtrl>().info.vMoveDir.y > 0)//사용자의 방향키에 따라서 오브젝트의 방향을 결정해준다.
        {
            rz = Vector2.Angle(Player.GetComponent<PlayerCtrl>().info.vMoveDir, Vector2.right);
        }
        else
        {
            rz = 360.0f - Vector2.Angle(Player.GetComponent<PlayerCtrl>().info.vMoveDir, Vector2.right);
        }
        transform.rotation = Quaternion.Euler(0,0,rz);
        //도착위치
        transform.GetChild(0).gameObject.SetActive(false);

        Tail = transform.Find("Tail").gameObject;
        Tail.GetComponent<SpriteRenderer>().color = Color.white;

        Part_start = transform.Find("start").gameObject;
        Part_start.SetActive(false);
       
        Player.GetComponent<PlayerCtrl>().Freeze(true);

        Player.transform.position = vStart;
        Part_start.transform.position = vStart;
        Part_start.SetActive(true);
        Part_start.GetComponent<ParticleSystem>().Play();

        // The collider stays off for the whole move and is re-enabled by First on arrival.
        Player.GetComponent<CircleCollider2D>().enabled = false;

        StartCoroutine(TailAnim());
        StartCoroutine(First());
        StartCoroutine(CheckDisposePoint());//회복시간 체크후 초기화
        SoundManager.Instance.Play("sfx_character_blink_01");
    }
    IEnumerator TailAnim()
    {
        float timer = 0.0f;
        Tail.transform.position = vStart;
        Tail.SetActive(true);

        Player.GetComponent<PlayerCtrl>().OnOffPlayerSprite(false);
        while (timer < fBlinkTime)
        {
            Tail.transform.position = Player.transform.position;
            Tail.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f - (timer /fBlinkTime));


            yield return null;
            timer += Time.deltaTime;
        }

        Tail.SetActive(false);
        Player.GetComponent<PlayerCtrl>().OnOffPlayerSprite(true);
    }
    IEnumerator First()
    {
        float timer = 0.0f;
        float slice_time = fBlinkTime / 2.0f;
        float check_0 = slice_time;

        Vector2 dir = Player.GetComponent<PlayerCtrl>().info.vMoveDir.normalized;

        Vector2 half = Vector3.Lerp(vStart, vEnd, 0.5f);

        // Freeze and bUseSkill are lifted as soon as the move starts, not on arrival.
        Player.GetComponent<PlayerCtrl>().Freeze(false);
        Player.GetComponent<PlayerCtrl>().bUseSkill = false;

        while(timer < check_0)
        {
            Player.transform.position = Vector3.Lerp(vStart, half, timer / check_0);
            yield return null;
            timer += Time.deltaTime;
        }


        float len = fBlinkTime - timer;
        // Both loops lerp from vStart, so the handoff is seamless. At timer = fBlinkTime/2, the
        // first loop gives half and Lerp(vStart, vEnd, 0.5) gives the same point.
        while (timer < fBlinkTime)
        {
            Player.transform.position = Vector3.Lerp(vStart, vEnd, timer/ fBlinkTime);
            yield return null;
            timer += Time.deltaTime;
        }

        // Snaps to the exact end, because the loop exits before placing the player at t = 1.
        transform.position = vEnd;
        Player.transform.position = vEnd;

        Player.GetComponent<CircleCollider2D>().enabled = true;

        timer = 0.0f;
        Part_start.SetActive(false);
        transform.GetChild(0).gameObject.SetActive(true);
        // The arrival particle on child 0 is shown for its duration, then hidden.
        yield return new WaitForSeconds(transform.GetChild(0).gameObject.GetComponent<ParticleSystem>().duration);
        transform.GetChild(0).gameObject.SetActive(false);
    }


    /// <summary>
    /// The object stays allocated from the pool until fBlinkCooltime has passed.
    /// </summary>
    public override IEnumerator CheckDisposePoint()
    {
        yield return new WaitForSeconds((float)Player.GetComponent<PlayerCtrl>().info.fBlinkCooltime);


        SkillDispose();//블링크 회복시간후 해제
    }

    /// <summary>
    /// Frees straight back to Ctrl.pool without calling Release. With no Ctrl, nothing happens.
    /// </summary>
    public override void SkillDispose()
    {
        if (Ctrl != null)
            Ctrl.pool.Free(gameObject);
    }

}
