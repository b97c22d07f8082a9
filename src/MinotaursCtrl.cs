/*
 * Drives a monster that alternates homing movement with a burst in which bullets fly out in fans,
 * halt, then turn to their fan's central direction. It keeps two pools, the base Bullets and
 * Bullet2s, filled by coroutines after base.Init from the first and second prefabs. Fire frees
 * both pools and then, in two rounds, starts many Ho coroutines, each of which owns one fan.
 * CheckWrrState updates bDetected, nState and att2 from 2D distance each frame. Both pools are
 * freed again before death.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MinotaursCtrl : MonsterBase
{
    /// <summary>
    /// Second pool, used for the 22.5 degree fans.
    /// </summary>
    ObjectPool Bullet2s = new ObjectPool();
    public override void Init()
    {
        info.fDefaultModeSpeed = 1.25f;
        info.fHP = info.fMaxHP = 6f;

        base.Init();

        // InitAsync runs as coroutines, so the pools may still be filling when Init returns; 72
        // and 24 equal what one Fire uses: 2 rounds × 9 fans × 4 bullets, and 2 rounds × 4 fans ×
        // 3 bullets.
        StartCoroutine(Bullets.InitAsync(72, 36, MyOriBullets[0], null, null));
        StartCoroutine(Bullet2s.InitAsync(24, 24, MyOriBullets[1], null, null));

        ComeAnim(new Func<IEnumerator>[] { StateMachine, CheckWrrState });
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        foreach (Coroutine c in liUsedCoroutines)
        {
            StopCoroutine(c);
        }
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        // Frees Bullet2s as well as the base pool.
        Bullets.AllFree();
        Bullet2s.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> list = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        list.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
        list.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f));

        info.liSeq.Add(list);
    }

    protected override void ApplyData()
    {

    }

    IEnumerator CheckWrrState()
    {
        while (true)
        {
            if (Target != null)
            {
                // While Target is null, bDetected keeps its last value.
                info.bDetected = Vector2.Distance(Target.transform.position, transform.position) <= info.fDetectRange;
            }

            if (info.bDetected)
            {
                info.nState = 2;
            }
            else
            {
                info.nState = 0;
            }

            if (procCurrPattern == null)
                GetComponent<Animator>().SetBool("att2", info.bDetected);

            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0;

        info.nState = 1;

        while (timer < _during)
        {
            transform.position = transform.position + (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);

            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = 2;

            GetComponent<Animator>().SetBool("att", true);

            // 0.5 second windup with att set before any bullet appears.
            yield return new WaitForSeconds(0.5f);

            GetComponent<Animator>().SetBool("att", false);

            info.nState = 1;

            Vector3[] createpos = new Vector3[]
            {
                new Vector3(0,1.5f,0),
                new Vector3(0,0.5f,0),
                new Vector3(0,-0.5f,0),
                new Vector3(0,-1.5f,0)
            };

            // Both pools are freed first, so each Fire starts from all 72 and 24 slots.
            Bullets.AllFree();
            Bullet2s.AllFree();

            for (int j = 0; j < 2; j++)
            {
                // center is read per round, so the second round starts from wherever the monster
                // then stands.
                Vector3 center = transform.position;

                SoundManager.Instance.Play("sfx_mon_attack_one_01");

                // The three passes start the same three fans at the same center, so three bullets
                // share each path.
                for (int i = 0; i < 3; i++)
                {
                    StartCoroutine(Ho(4, Quaternion.Euler(0, 0, -45) * info.vDir, center, Bullets));
                    StartCoroutine(Ho(4, info.vDir, center, Bullets));
                    StartCoroutine(Ho(4, Quaternion.Euler(0, 0, 45) * info.vDir, center, Bullets));
                }
                yield return new WaitForSeconds(0.6f);

                SoundManager.Instance.Play("sfx_mon_attack_one_01");

                for (int i = 0; i < 2; i++)
                {
                    // Three-bullet fans around vDir rotated by -22.5 and +22.5 degrees, started
                    // twice.
                    StartCoroutine(Ho(3, Quaternion.Euler(0, 0, -22.5f) * info.vDir, center, Bullet2s));
                    StartCoroutine(Ho(3, Quaternion.Euler(0, 0, 22.5f) * info.vDir, center, Bullet2s));
                }
                
                // Each round takes 1.2 seconds, so both rounds take 2.4 seconds after the windup.
                yield return new WaitForSeconds(0.6f);
            }
        }

        procCurrPattern = null;
    }

    IEnumerator Ho(int _count, Vector2 _startdir, Vector3 _center, ObjectPool _pool)
    {
        List<GameObject> liWho = new List<GameObject>();
        // The spread is 10 degrees per bullet, so slice is always 10; for _count 4 the angles are
        // -20, -10, 0 and 10 degrees from _startdir.
        float hodeg = (float)_count * 10;
        float slice = hodeg / (float)_count;
        float sdeg = -hodeg / 2f;

        for (int i = 0; i < _count; i++)
        {
            float deg = sdeg + slice * i;
            Vector2 dir = Quaternion.Euler(0, 0, deg) * _startdir;

            GameObject bullet = _pool.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = _pool;
                bullet.transform.position = _center;
                bullet.GetComponent<LinearMovable>().velocity = dir * 5.04f;

                // Only bullets that were actually allocated are tracked.
                liWho.Add(bullet);
            }
        }

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < liWho.Count; i++)
        {
            // Unity's bool check skips bullets destroyed in the meantime.
            if (liWho[i])
            {
                liWho[i].GetComponent<LinearMovable>().velocity = Vector2.zero;
            }

        }

        yield return new WaitForSeconds(0.2f);

        for (int i = 0; i < liWho.Count; i++)
        {
            if (liWho[i])
            {
                // After 0.5 seconds of flight and 0.2 seconds stopped, each bullet turns to
                // _startdir at 5.04, so the fan folds into parallel lines.
                liWho[i].GetComponent<LinearMovable>().velocity = _startdir * 5.04f;
            }
        }
    }
}
