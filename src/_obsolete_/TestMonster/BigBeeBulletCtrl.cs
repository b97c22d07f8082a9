/*
 * Runs a homing bullet. Init starts Homming, which re-aims velocity and rotation at the target
 * every frame. Within 0.5 units it stops the bullet and runs Timer, which blinks the sprite and
 * leaves the bullet in place. The bullet returns to the pool only through the trigger handler: on
 * a shield, a wall, a stone that reports disposal, or the HitPoint callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BigBeeBulletCtrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    public void Init(GameObject _target)
    {
        StartCoroutine(Homming(_target));
    }

    IEnumerator Homming(GameObject _target)
    {
        while (true)
        {
            yield return null;
            // Recomputed every frame, so a moving target is followed at a constant speed of 5.04.
            Vector2 dir = _target.transform.position - transform.position;

            float dist = Vector2.Distance(_target.transform.position, transform.position);
            float deg = Vector2.Angle(Vector2.right, dir);

            dir.Normalize();

            // Vector2.Angle covers only 0 to 180, so downward directions are mirrored into 180 to
            // 360.
            if (dir.y < 0)
                deg = 360 - deg;

            GetComponent<LinearMovable>().velocity = dir * 5.04f;
            transform.rotation = Quaternion.Euler(0, 0, deg);

            // Checked after the new velocity is set, so the stop overrides it on the arrival
            // frame. The break ends homing for good.
            if (dist < 0.5f)
            {
                GetComponent<LinearMovable>().velocity = Vector2.zero;
                StartCoroutine(Timer());
                break;
            }
        }
    }

    IEnumerator Timer()
    {
        Color col = GetComponentInChildren<SpriteRenderer>().color;

        // i % 2 gives alpha 0, 1, 0 at 0.25, 0.5 and 0.75 s. Full alpha is then restored, so the
        // sprite vanishes twice.
        for (int i = 0; i < 3; ++i)
        {
            yield return new WaitForSeconds(0.25f);
            
            col.a = i % 2 * 1.0f;
            GetComponentInChildren<SpriteRenderer>().color = col;
        }
        col.a = 1.0f;
        GetComponentInChildren<SpriteRenderer>().color = col;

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
}
