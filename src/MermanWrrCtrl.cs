/*
 * Drives a monster that walks toward its target and dashes at it from a set range. AutoCharge
 * updates bDetected from distance once a second and starts Charge when the target is 5 to 5.25
 * units away and bCharged is false; CheckWrrState pulses an attack state while detected; the only
 * pattern is homing movement. Charge cuts its path short before Wall or Stone colliders, sweeps
 * the monster along it in 0.25 seconds and ends with a swing. bCharged and bHumming are written by
 * Charge and TargetHomming and read by AutoCharge.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MermanWrrCtrl : MonsterBase
{
    public override void Init()
    {

        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 2f;

        base.Init();

        ComeAnim(new Func<IEnumerator>[] { StateMachine, CheckWrrState, AutoCharge });
    }

    public override void CancelAllState()
    {
        // Stops the current pattern and every recorded coroutine, including the loops passed to
        // ComeAnim if they were recorded there.
        CancelCurrentState();

        foreach (Coroutine c in liUsedCoroutines)
        {
            StopCoroutine(c);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> list = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        list.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 1f));

        info.liSeq.Add(list);
    }

    protected override void ApplyData()
    {

    }

    IEnumerator AutoCharge()
    {
        while(true)
        {
            if(Target != null)
            {
                // Distance is measured in 2D, so z is ignored.
                float dist = Vector2.Distance(Target.transform.position, transform.position);

                info.bDetected = dist <= info.fDetectRange;
                // The band is 0.25 units wide and sampled once a second, so a charge starts only
                // if the target sits in it at a sample: 5.1 starts one, 4.9 or 5.3 do not.
                if (5f <= dist && dist < 5.25f && !info.bCharged)
                { 
                    // A running pattern such as homing is stopped mid-way so Charge can take over
                    // the handle.
                    if (procCurrPattern != null)
                    {
                        StopCoroutine(procCurrPattern);
                        procCurrPattern = null;
                    }

                    if (procCurrPattern == null)
                    {
                        procCurrPattern = StartCoroutine(Charge(2.5f));
                    }
                }
            }

            // Runs each second even with no target, copying bDetected into the att flag.
            GetComponent<Animator>().SetBool("att", info.bDetected);

            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator CheckWrrState()
    {
        while (true)
        {
            if (info.bDetected)
            {
                // While detected, nState is 2 for 0.15 seconds and then 0 for one frame, so
                // MonsterAttackPoint deals damage only on contact inside those windows.
                info.nState = 2;

                GetComponent<Animator>().SetBool("att", true);
                yield return new WaitForSeconds(0.15f);

                info.nState = 0;
                GetComponent<Animator>().SetBool("att", false);
            }

            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0;

        info.nState = 1;
        // Homing marks bHumming and clears bCharged, which lets AutoCharge start a charge again.
        info.bHumming = true;
        info.bCharged = false;

        while (timer < _during)
        {
            transform.position = transform.position + (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);

            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    IEnumerator Charge(float _during)
    {
        info.nState = 1;
        GetComponent<Animator>().SetBool("att2", true);
        // The target position is read after this 0.2 second windup, so the dash aims where the
        // target is now, not where it was when the charge began.
        yield return new WaitForSeconds(0.2f);

        Vector2 target = Target.transform.position;
        Vector2 start = transform.position;

        Vector2 dir = (target - start).normalized;
        float dist = Vector2.Distance(target, start);

        // Collects every 2D collider along the straight line from start to target.
        List<RaycastHit2D> hits = new List<RaycastHit2D>(Physics2D.RaycastAll(start, dir, dist));

        if (hits.Count > 0)
        {
            // Keeps only Wall and Stone hits, ordered by the distance from start to each
            // collider's transform, not to the hit point.
            List<RaycastHit2D> nowall = hits.Where((h) =>
            {
                return h.collider.CompareTag("Wall") || h.collider.CompareTag("Stone");
            }).OrderBy((h) =>
            {
                return Vector2.Distance(h.collider.gameObject.transform.position, start);
            }).ToList();

            if (nowall != null && nowall.Count > 0)
            {
                // Stops at 80% of the first kept hit's distance: a hit 4 units out ends the dash
                // 3.2 units along dir.
                dist = nowall[0].distance * 0.8f;
                target = start + dir * dist;
            }
        }

        // A further 0.5 seconds, so 0.7 seconds pass between trigger and dash.
        yield return new WaitForSeconds(0.5f);

        float timer = 0;
        // The dash always lasts 0.25 seconds, so longer dashes move faster; 4 units means 16 units
        // per second.
        float mtimer = 0.25f;

        transform.Find("ShaSha").gameObject.SetActive(true);
        transform.Find("ShaSha").gameObject.GetComponent<ParticleSystem>().Play();

        info.bHumming = false;
        info.bCharged = true;

        SoundManager.Instance.Play("sfx_mon_dash_01");
        while (timer < mtimer)
        {
            // Yields before moving, so timer / mtimer can pass 1 on the last step; Vector2.Lerp
            // clamps t to 1, so the monster never overshoots target.
            yield return null;
            timer += Time.deltaTime;
            Vector3 where = Vector2.Lerp(start, target, timer / mtimer);
            dir = (target - start).normalized;
            // Vector2.Angle returns 0 to 180, so downward directions are mapped to 180 to 360; dir
            // (0, -1) gives 360 - 90 = 270 degrees.
            float deg = 0;
            if (dir.y < 0)
                deg = 360 - Vector2.Angle(Vector2.right, dir);
            else
                deg = Vector2.Angle(Vector2.right, dir);

            transform.position = new Vector3(where.x, where.y, 0);
            transform.rotation = Quaternion.Euler(0, 0, deg);
        }

        // Snaps exactly onto target with z 0 once the loop ends.
        transform.position = new Vector3(target.x, target.y, 0);

        transform.Find("ShaSha").gameObject.GetComponent<ParticleSystem>().Stop();
        transform.Find("ShaSha").gameObject.SetActive(false);

        GetComponent<Animator>().SetBool("att2", false);
        GetComponent<Animator>().SetBool("att", true);

        // A 0.15 second strike in nState 2, after which the homing flags and nState 1 are
        // restored.
        info.nState = 2;
        SoundManager.Instance.Play("sfx_mon_cut_01");
        yield return new WaitForSeconds(0.15f);
        GetComponent<Animator>().SetBool("att", false);
        info.bHumming = true;
        info.bCharged = false;
        info.nState = 1;

        procCurrPattern = null;
    }
}
