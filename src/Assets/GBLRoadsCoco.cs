/*
 * Runs one projectile strike from start to goal. owner, start, goal and fTimer must be set before
 * Init. Init places the Area marker at goal and the Here effect at start. Area then fades the
 * marker in over one second and chains to Fire. Fire plays the Here charge effect, shows the
 * projectile at start, waits fTimer and launches it. CheckDispose waits the computed travel time,
 * then hides the projectile, enables the Bang blast and the Area collider, and frees the object
 * into the owner's GoblinRoadCtrl cocos pool once the blast's particles finish.
 */
using UnityEngine;
using System.Collections;

public class GBLRoadsCoco : MonoBehaviour
{
    public GameObject owner;

    public Vector2 start;
    public Vector2 goal;
    public Vector2 dir;

    GameObject area;
    GameObject boom;
    GameObject bang;
    GameObject here;

    /// <summary>
    /// Speed in units per second. Fire uses it for the projectile velocity, and CheckDispose uses
    /// it for the travel time.
    /// </summary>
    float fSpeed = 7.02f;
    public float fTimer;
    public void Init()
    {
        area = transform.Find("Area").gameObject;
        boom = transform.Find("Boom").gameObject;
        here = transform.Find("Here").gameObject;
        bang = area.transform.Find("Bang").gameObject;

        area.SetActive(true);
        area.transform.position = goal;
        here.transform.position = start;
        area.GetComponent<CircleCollider2D>().enabled = false;
        bang.SetActive(false);
        here.SetActive(false);


        StartCoroutine(Area());
    }

    IEnumerator Area()
    {
        var timer = 0.0f;
        var mtimer = 1.0f;

        // The colour is read once before the loop. Only its alpha is rewritten, rising from 0 to
        // 0.25.
        Color col = area.GetComponent<SpriteRenderer>().color;

        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;

            col.a = 0.25f * (timer / mtimer);
            area.GetComponent<SpriteRenderer>().color = col;
        }

        StartCoroutine(Fire());
    }

    IEnumerator CheckDispose()
    {
        // Arrival time is distance divided by speed. For example, points 14.04 units apart give 2
        // seconds. If start equals goal, the wait is zero.
        float fDispose = Vector2.Distance(start, goal) / fSpeed;

        yield return new WaitForSeconds(fDispose );

        
        // The blast fires on this timer, not on any contact check, so the projectile is simply
        // hidden when the time runs out.
        boom.SetActive(false);

        bang.SetActive(true);
        bang.GetComponent<ParticleSystem>().Play();
        area.GetComponent<CircleCollider2D>().enabled = true;
        // The camera shake is skipped while AppData.bClearProc is set.
        if(!AppData.bClearProc)
        {
            Camera.main.GetComponent<CamCtrl>().Wave(Vector2.left, 0.25f, 0.1f);
        }
		GetComponent<CustomSoundSource>().Play(1);

		yield return new WaitForSeconds(bang.GetComponent<ParticleSystem>().duration);

        // The Area collider is still enabled at this point. Init turns it off again when the
        // object is reused.
        owner.GetComponent<GoblinRoadCtrl>().cocos.Free(gameObject);
    }

    IEnumerator Fire()
    {
        here.SetActive(true);
        here.GetComponent<ParticleSystem>().Play();
        SoundManager.Instance.Play("sfx_boss_01_cocoball_01");

        // Waits one and a half times the Here effect's duration before the projectile appears.
        yield return new WaitForSeconds(here.GetComponent<ParticleSystem>().duration * 1.5f);

        here.SetActive(false);

        boom.SetActive(true);
        boom.GetComponent<Transform>().position = start;

        yield return new WaitForSeconds(fTimer);

        dir = (goal - start).normalized;
        // Vector2.Angle only returns 0 to 180 degrees, so a downward direction is mirrored into
        // 180 to 360. For example, dir (0,-1) gives 360 - 90 = 270.
        var deg = dir.y > 0.0f ? Vector2.Angle(Vector2.right, dir) : (360.0f - Vector2.Angle(Vector2.right, dir));
        boom.transform.rotation = Quaternion.Euler(0, 0, deg);

        // dir is normalized, so LinearMovable moves the projectile at exactly fSpeed along the
        // line to goal.
        boom.GetComponent<LinearMovable>().velocity = dir * fSpeed;

        SoundManager.Instance.Play("sfx_skill_fire_explosion_01");

        StartCoroutine(CheckDispose());
    }
}
