/*
 * Runs one pooled ground-target attack as a chain of coroutines, each starting the next. Init
 * shows a target Area at goal and hides the other children. Area fades the area's sprite alpha up
 * to 0.25 over one second. Fire plays the Here particle at start and then launches Boom toward
 * goal. CheckDispose waits for Boom's travel time, swaps Boom for the Bang particle, enables the
 * area collider and finally returns the object to the owner's cocos pool. owner, start, goal and
 * fTimer must be set before Init, because the chain reads them later. RedDragonsCocoArea is the
 * area's trigger and deals the owner's attack value to the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonsCoco : MonoBehaviour
{
    public GameObject owner;
    public Vector2 start;
    public Vector2 goal;
    public Vector2 dir;
    public float fTimer = 0f;

    GameObject area = null;
    GameObject boom = null;
    GameObject bang = null;
    GameObject here = null;

    float fSpeed = 7.02f; //11.7m/s * 0.6 = 7.02m/s, 산술적 규칙 : 차트참조

    public void Init()
    {
        area = transform.Find("Area").gameObject;
        boom = transform.Find("Boom").gameObject;
        here = transform.Find("Here").gameObject;
        bang = area.transform.Find("Bang").gameObject;

        area.SetActive(true);
        area.transform.position = goal;
        here.transform.position = start;

        // The collider stays off until impact, so the player is not hit while the area is only a
        // warning.
        area.GetComponent<CircleCollider2D>().enabled = false;
        bang.SetActive(false);
        here.SetActive(false);

        StartCoroutine(Area());
    }

    IEnumerator Area()
    {
        float timer = 0f;
        float mtimer = 1f;
        Color col = area.GetComponent<SpriteRenderer>().color;

        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;

            // Alpha rises linearly, for example to 0.125 at half a second, and can slightly exceed
            // 0.25 on the last frame.
            col.a = .25f * (timer / mtimer);
            area.GetComponent<SpriteRenderer>().color = col;
        }

        StartCoroutine(Fire());
    }

    IEnumerator CheckDispose()
    {
        // Travel time is distance over speed. For a 14.04-unit path that is 14.04 / 7.02 = 2
        // seconds, the moment Boom reaches goal.
        float fDispose = Vector2.Distance(start, goal) / fSpeed;

        yield return new WaitForSeconds(fDispose);

        boom.SetActive(false);
        bang.SetActive(true);
        bang.GetComponent<ParticleSystem>().Play();
        area.GetComponent<CircleCollider2D>().enabled = true;

        yield return new WaitForSeconds(bang.GetComponent<ParticleSystem>().duration);

        // AfterCoco receives the impact point before the object goes back to the pool.
        owner.GetComponent<RedDragonCtrl>().AfterCoco(goal);
        owner.GetComponent<RedDragonCtrl>().cocos.Free(gameObject);
    }

    IEnumerator Fire()
    {
        here.SetActive(true);
        here.GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(here.GetComponent<ParticleSystem>().duration * 1.5f);

        here.SetActive(false);
        boom.SetActive(true);
        boom.transform.position = start;

        yield return new WaitForSeconds(fTimer);

        //update direction and angle
        dir = (goal - start).normalized;
        // Vector2.Angle is unsigned (0 to 180), so directions below the x axis are mapped to 360
        // minus that angle. For dir (0, -1) this gives 270.
        float deg = (dir.y > 0f) ? Vector2.Angle(Vector2.right, dir) : 360f - Vector2.Angle(Vector2.right, dir);
        boom.transform.rotation = Quaternion.Euler(0f, 0f, deg);
        boom.GetComponent<LinearMovable>().velocity = dir * fSpeed;

        StartCoroutine(CheckDispose());
    }
}

public class RedDragonsCocoArea : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") || collision.CompareTag("Wall"))
        {
            var pc = collision.gameObject;
            if (collision.CompareTag("Player"))
            {
                if (!AppData.bClearProc)
                {
                    var info = pc.GetComponent<PlayerCtrl>().info;
                    // Damage is the owner's MonsterBase attack, found through the parent
                    // RedDragonsCoco, so this collider must stay a direct child of that object.
                    info.fHP -= (float)this.transform.parent.gameObject.GetComponent<RedDragonsCoco>().owner.GetComponent<MonsterBase>().info.fAtt;
                    pc.GetComponent<PlayerCtrl>().HitAnim();

                    if (!AppData.bClearProc)
                    {
                        Camera.main.GetComponent<CamCtrl>().Wave(Vector2.left, .25f, .1f);
                    }
                }
            }
        }
    }
}
