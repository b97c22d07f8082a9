/*
 * Drives a melee monster that moves along info.vDir and dashes at its Target. Init hands
 * StateMachine, CheckChpState and AutoCharge to ComeAnim. AutoCharge polls the distance and starts
 * Charge when the target is in a narrow band, while CheckChpState pulses the attack animation
 * whenever info.bDetected is set. Each pattern keeps its coroutine in procCurrPattern and clears
 * it when it ends, and info.bCharged marks a dash in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class GoblinChpCtrl : MonsterBase
{
    /// <summary>
    /// Speed and HP are written before base.Init runs, so base.Init works with them; fHP and fMaxHP
    /// both start at 4.
    /// </summary>
    public override void Init()
    {
        this.info.fDefaultModeSpeed = 1.25f;
        this.info.fHP = this.info.fMaxHP = 4f;
        base.Init();

        ComeAnim(StateMachine, CheckChpState, AutoCharge);
    }

    /// <summary>
    /// Stops the current state, then every coroutine listed in liUsedCoroutines, and empties the
    /// list so those handles are not stopped again on a later call.
    /// </summary>
    public override void CancelAllState()
    {
        CancelCurrentState();

        foreach (Coroutine proc in liUsedCoroutines)
            StopCoroutine(proc);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> firstList = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        firstList.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 1.0f));

        info.liSeq.Add(firstList);
    }

    protected override void ApplyData()
    {
    }

    /// <summary>
    /// Polls once per second rather than every frame, so a dash starts only if the target is inside
    /// the band at the moment of a poll.
    /// </summary>
    private IEnumerator AutoCharge()
    {
        while (true)
        {
            if (Target != null)
            {
                float dist = Vector2.Distance(Target.transform.position, transform.position);
                // bDetected is refreshed only while Target exists; otherwise it keeps its last
                // value.
                info.bDetected = dist <= info.fDetectRange;

                // A dash needs a distance of at least 4 and below 4.25: 4.1 triggers it, while 3.9
                // or 4.25 does not.
                if (4f <= dist && dist < 4.25f)
                {
                    // bCharged is true during the dash, so this blocks a second Charge mid-dash;
                    // any running pattern is stopped first so that Charge owns procCurrPattern.
                    if (!info.bCharged)
                    {
                        if (procCurrPattern != null)
                        {
                            StopCoroutine(procCurrPattern);
                            procCurrPattern = null;
                        }

                        if (procCurrPattern == null)
                            procCurrPattern = StartCoroutine(Charge(2.5f));
                    }
                }

                GetComponent<Animator>().SetBool("att", info.bDetected);
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// On each frame with bDetected set, holds state 2 and the att flag for 0.1 s, then sets them
    /// back to 0 and false.
    /// </summary>
    private IEnumerator CheckChpState()
    {
        while (true)
        {
            if (info.bDetected)
            {
                info.nState = 2;
                GetComponent<Animator>().SetBool("att", true);
                yield return new WaitForSeconds(0.1f);
                info.nState = 0;
                GetComponent<Animator>().SetBool("att", false);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Moves at fRunSpeed units per second for _during seconds, scaled by frame time so the
    /// distance covered does not depend on frame rate.
    /// </summary>
    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        info.nState = 1;
        info.bHumming = true;
        // Clearing bCharged lets AutoCharge start another dash.
        info.bCharged = false;
        while (timer < _during)
        {
            transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;

            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    /// <summary>
    /// Retreats only when detected and not in state 2; bRunAway and procCurrPattern are reset on
    /// every exit.
    /// </summary>
    private IEnumerator RunAway(float _during)
    {
        if (info.bDetected && info.nState != 2)
        {
            float timer = 0f;
            info.bRunAway = true;
            info.nState = 1;
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir) * info.fRunSpeed * Time.deltaTime;

                timer += Time.deltaTime;
                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    /// <summary>
    /// Runs in phases: a 0.2 s wind-up with att2, aiming at where Target stands after the wind-up,
    /// a 0.5 s pause, a 0.25 s dash, then a 0.1 s strike before returning to state 1.
    /// </summary>
    private IEnumerator Charge(float _during)
    {
        info.nState = 1;
        GetComponent<Animator>().SetBool("att2", true);
        yield return new WaitForSeconds(0.2f);

        Vector2 target = Target.transform.position;

        Vector2 start = transform.position;
        Vector2 dir = (target - start).normalized;
        float dist = Vector2.Distance(target, start);

        // The nearest Wall or Stone hit on the ray shortens the dash to 80 percent of that hit's
        // distance: with the target 4 units away and a wall at 2.5, dist becomes 2.0.
        List<RaycastHit2D> hits = new List<RaycastHit2D>(Physics2D.RaycastAll(start, dir, dist));
        if (0 < hits.Count)
        {
            List<RaycastHit2D> temp = hits.Where(h => h.collider.CompareTag("Wall") || h.collider.CompareTag("Stone")).OrderBy(h => h.distance).ToList();
            if (temp != null && 0 < temp.Count)
            {
                dist = temp[0].distance * 0.8f;
                target = start + dir * dist;
            }
        }

        yield return new WaitForSeconds(0.5f);

        float timer = 0f;
        // The dash always takes mtimer = 0.25 s, so a longer dash moves faster.
        float mtimer = 0.25f;

        transform.Find("ShaSha").gameObject.SetActive(true);
        transform.Find("ShaSha").gameObject.GetComponent<ParticleSystem>().Play();

        info.bHumming = false;
        info.bCharged = true;
        SoundManager.Instance.Play("sfx_mon_dash_01");
        while (timer < mtimer)
        {
            yield return null;

            timer += Time.deltaTime;

            Vector2 where = Vector2.Lerp(start, target, timer / mtimer);

            dir = (target - start).normalized;

            // Vector2.Angle is unsigned, from 0 to 180, so downward directions become 360 minus
            // the angle: dir (0, -1) gives 90, which becomes 270.
            float deg = dir.y < 0 ? 360f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);

            transform.position = new Vector3(where.x, where.y, 0f);
            transform.rotation = Quaternion.Euler(0f, 0f, deg);
        }
        transform.position = new Vector3(target.x, target.y, 0f);

        transform.Find("ShaSha").gameObject.GetComponent<ParticleSystem>().Stop();
        transform.Find("ShaSha").gameObject.SetActive(false);
        GetComponent<Animator>().SetBool("att2", false);

        GetComponent<Animator>().SetBool("att", true);
        info.nState = 2;
        SoundManager.Instance.Play("sfx_mon_scratch_01");
        yield return new WaitForSeconds(0.1f);
        GetComponent<Animator>().SetBool("att", false);
        // Restoring bHumming and clearing bCharged let AutoCharge start the next dash.
        info.bHumming = true;
        info.bCharged = false;
        info.nState = 1;

        procCurrPattern = null;
    }
}
