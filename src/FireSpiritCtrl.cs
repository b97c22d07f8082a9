/*
 * A fire-spirit monster whose attack is three fanned BanHo volleys from the Bullets pool. Init
 * sets speed and HP, prepares the pool, calls base.Init and hands StateMachine and CheckMcgState
 * to ComeAnim; MakeMonstersSequence queues TargetHomming then Fire at 2.5 each. While
 * info.bDetected is set, CheckMcgState stops any pattern it did not start and launches Fire or
 * RunAway, noting the launch in procReaction. Every pattern clears procCurrPattern when it
 * finishes, which frees the loop to pick the next reaction.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class FireSpiritCtrl : MonsterBase
{
    /// <summary>
    /// Handle of the last reaction CheckMcgState started; it stays set after that reaction ends,
    /// but a null procCurrPattern still lets the loop run.
    /// </summary>
    private Coroutine procReaction;
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 6;

        StartCoroutine(Bullets.InitAsync(36, 36, MyOriBullets[0], null, null));

        base.Init();
        ComeAnim(StateMachine, CheckMcgState);
    }

    public override void CancelAllState()
    {
        // After the current state is cancelled, each tracked coroutine is stopped and the list
        // emptied.
        CancelCurrentState();
        foreach (var u_obj in liUsedCoroutines)
            StopCoroutine(u_obj);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liPattern = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        liPattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        liPattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(liPattern);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckMcgState()
    {
        while (true)
        {
            // Runs only when detected and the slot is empty or held by something other than the
            // loop's own reaction, so a reaction in progress is never interrupted here.
            if (info.bDetected && (procCurrPattern == null || procCurrPattern != procReaction))
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // The roll is 0 or 1; a blocked branch leaves the slot empty and the next frame
                // rolls again. Both handles are set together so the condition above recognises the
                // reaction.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        if (info.nState == (int)Monster2State.Move)
                        {
                            procCurrPattern = procReaction = StartCoroutine(Fire(2.5f));
                        }
                        break;
                    case 1:
                        if (!info.bRunAway)
                        {
                            procCurrPattern = procReaction = StartCoroutine(RunAway(1.5f));
                        }
                        break;
                }
            }
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        // Moves along info.vDir at fRunSpeed per second for _during seconds, then frees the slot.
        float timer = 0;
        info.nState = (int)Monster2State.Move;
        info.bRunAway = false;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);

            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }
    IEnumerator RunAway(float _during)
    {
        // bRunAway set here blocks a second RunAway from the check loop until this one resets it
        // on finishing.
        if (info.bDetected)
        {
            float timer = 0;
            info.bRunAway = true;
            info.nState = (int)Monster2State.Move;
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // If attacking is not allowed, ends after one frame.
        if (!IsAttackableState())
            yield return null;
        else
        {
            // The att animation plays for 1 s before any shot; the state is then Idle, and in this
            // class only TargetHomming and RunAway set Move again, which the loop's Fire branch
            // requires.
            info.nState = (int)Monster2State.Attack;
            GetComponent<Animator>().SetBool("att", true);

            yield return new WaitForSeconds(1f);

            info.nState = (int)Monster2State.Idle;
            GetComponent<Animator>().SetBool("att", false);

            // The pool is freed before the volleys draw from it.
            Bullets.AllFree();

            SoundManager.Instance.Play("sfx_mon_attack_one_01");

            for (int i = 0; i < 3; i++)
            {
                // Turns the unsigned Vector2.Angle into a 0 to 360 heading: vDir (1,-1) gives 45,
                // mirrored to 315, so the volleys aim at 300, 315 and 330, 1 s apart.
                float sdeg = (info.vDir.y < 0) ? (360f - Vector2.Angle(Vector2.right, info.vDir)) : Vector2.Angle(Vector2.right, info.vDir);
                float deg = sdeg + (-15f + 15f * i);

                // BanHo runs independently, so stopping Fire does not halt volleys already
                // started.
                StartCoroutine(BanHo(6, deg, transform.position));

                yield return new WaitForSeconds(1f);
            }
        }

        procCurrPattern = null;
    }

    IEnumerator BanHo(int _count, float _create_deg, Vector3 _center)
    {
        // Twelve shots for _count 6: arms from heading +20 to +65 and -20 to -65 in 9 degree
        // steps, since each index adds 7.5 plus the growing 1.5 offset.
        float start_deg1 = +0.0f;
        float start_deg2 = -0.0f;

        float create_deg1 = _create_deg + 20;
        float create_deg2 = _create_deg - 20;

        List<GameObject> liWho = new List<GameObject>();

        for (int i = 0; i < _count; i++)
        {
            float create_deg = create_deg1 + start_deg1 + 7.5f * i;
            Vector2 dir = Quaternion.Euler(0, 0, create_deg) * Vector2.right;

            float create_deg2_1 = create_deg2 + start_deg2 - 7.5f * i;
            Vector2 dir2 = Quaternion.Euler(0, 0, create_deg2_1) * Vector2.right;

            // A failed allocation is skipped and left out of liWho.
            GameObject go = Bullets.Alloc();

            if (go)
            {
                // 플레이어 바라보기
                go.GetComponent<BulletCtrl>().Owner = gameObject;
                go.GetComponent<BulletCtrl>().Pool = Bullets;
                go.transform.position = _center;

                go.GetComponent<LinearMovable>().velocity = dir * 7.04f;

                liWho.Add(go);
            }

            GameObject go2 = Bullets.Alloc();
            if (go2)
            {
                go2.GetComponent<BulletCtrl>().Owner = gameObject;
                go2.GetComponent<BulletCtrl>().Pool = Bullets;
                go2.transform.position = _center;

                go2.GetComponent<LinearMovable>().velocity = dir2 * 7.04f;

                liWho.Add(go2);
            }

            start_deg1 += 1.5f;
            start_deg2 -= 1.5f;
        }

        // 갑자기 멈추기
        yield return new WaitForSeconds(0.25f);

        for (int i = 0; i < liWho.Count; i++)
        {
            liWho[i].GetComponent<LinearMovable>().velocity = Vector2.zero;
        }
        
        yield return new WaitForSeconds(0.2f);

        // Read after the 0.45 s pause and normalized, so all regrouped shots move at 5.04 toward
        // the current info.vDir.
        Vector2 dir11 = info.vDir.normalized;

        for (int i = 0; i < liWho.Count; i++)
        {
            liWho[i].GetComponent<LinearMovable>().velocity = dir11 * 5.04f;
        }
    }
}
