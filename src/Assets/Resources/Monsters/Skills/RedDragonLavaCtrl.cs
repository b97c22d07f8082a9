/*
 * Lava pool that fades in over one second and lasts maxtimer seconds more. On disposal it clears
 * the owner's target's lava flag and restores that target's default run speed, then returns to the
 * pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonLavaCtrl : MonsterBulletBaseCtrl {

    Coroutine procT;

    public void Init(float maxtimer) {

        if (procT != null) {
            StopCoroutine(procT);
        }

        procT = StartCoroutine(Anim(maxtimer));
    }

    IEnumerator Anim(float maxtimer) {
        SpriteRenderer spr = GetComponent<SpriteRenderer>();
        Color start = new Color(1, 1, 1, 0), end = Color.white;

        float timer = 0, mtimer = 1.0f;
        spr.color = start;

        while (timer < mtimer) {
            // Alpha rises linearly, so half a second in it is 0.5.
            spr.color = Color.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }

        spr.color = end;
        StartCoroutine(Timer(maxtimer));
    }

    IEnumerator Timer(float maxtimer) {
        yield return new WaitForSeconds(maxtimer);
        ActionBeforeDispose();
    }

    public override void ActionBeforeDispose() {
        // Expects the target to carry PlayerCtrl; when the owner has no target, nothing is reset.
        if (Owner.GetComponent<MonsterBase>().Target) {
            GameObject target = Owner.GetComponent<MonsterBase>().Target;
            target.GetComponent<PlayerCtrl>().info.bInLava = false;
            target.GetComponent<PlayerCtrl>().info.fRunSpeed = target.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
        }

        Pool.Free(gameObject);
    }
}
