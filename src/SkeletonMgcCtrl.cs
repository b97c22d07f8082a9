/*
 * Drives a monster that, once it has detected its target, alternates between backing away and
 * firing a spinning ring of 24 bullets that drifts along its facing. Init sets stats, fills the
 * bullet pool and hands CheckMgcState to ComeAnim with StateMachine. The patterns share
 * info.nState, info.bRunAway and procCurrPattern. Each pattern clears procCurrPattern when it
 * ends, and ATTACK or bRunAway keeps the checker from cutting it short. Fire spawns the bullets,
 * then BulletMove animates them for 20 seconds.
 */
using System.Collections;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class SkeletonMgcCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 6f;

        StartCoroutine(Bullets.InitAsync(48, 48, MyOriBullets[0]));

        base.Init();

        ComeAnim(StateMachine, CheckMgcState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine it in liUsedCoroutines)
            StopCoroutine(it);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        var sub = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>>();
        sub.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        sub.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
        info.liSeq.Add(sub);

    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckMgcState()
    {
        while (true)
        {
            // A running Fire (ATTACK) or RunAway (bRunAway) is left alone. Any other pattern, such
            // as TargetHomming, is stopped before the roll.
            if (info.bDetected && info.nState != (int)STATE.ATTACK && !info.bRunAway)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                
                // Integer Random.Range excludes its upper bound, so this is a 50/50 pick of 0 or
                // 1. Case 0 fires only from MOVING; otherwise nothing starts and the roll repeats
                // next frame.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        if (info.nState == (int)STATE.MOVING)
                            procCurrPattern = StartCoroutine(Fire(2.5f));
                        break;
                    case 1:
                        if (!info.bRunAway)
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        break;
                }
            }

            yield return null;
        }

    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        info.nState = (int)STATE.MOVING;
        info.bRunAway = false;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);

            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    /// <summary>
    /// Moves along -vDir for _during seconds with bRunAway raised so the checker stays out. It
    /// clears bRunAway on every exit, even when nothing moved.
    /// </summary>
    IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0f;

            info.bRunAway = true;
            info.nState = (int)STATE.MOVING;
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * (float)info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null; // notice not attackable
            procCurrPattern = null;
            yield break;
        }

        // ATTACK covers the 1 s wind-up plus _during, which is about 3.5 s with 2.5f.
        info.nState = (int)STATE.ATTACK;

        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(1f);
        GetComponent<Animator>().SetBool("att", false);
        SoundManager.Instance.Play("sfx_mon_attack_one_02");

        // With one = 3, one_h = 1.5 and one_t = 0.5, the offsets are four axis points at radius 3,
        // four diagonals at (±1.5, ±1.5), and sixteen points in pairs such as (2.5, 0.5) and (2.0,
        // 0.5), 24 in all.
        float one = 3.0f;
        float one_h = one / 2;
        float one_t = 0.25f * 4 / 2;
        Bullets.AllFree();

        Vector3[] shape = new Vector3[] {
        new Vector3(one, 0.0f, 0.0f), new Vector3(0.0f, one, 0.0f),
        new Vector3(-one, 0.0f, 0.0f), new Vector3(0.0f, -one, 0.0f),
        new Vector3(one_h, one_h, 0.0f), new Vector3(-one_h, one_h, 0.0f),
        new Vector3(-one_h, -one_h, 0.0f), new Vector3(one_h, -one_h, 0.0f),
        new Vector3(one_h + one_t*2, one_t, 0.0f), new Vector3(one_h + one_t*1, one_t, 0.0f),
        new Vector3(one_t, one_h + one_t*2, 0.0f), new Vector3(one_t, one_h + one_t*1, 0.0f),
        new Vector3(-(one_h + one_t*2), one_t, 0.0f), new Vector3(-(one_h + one_t*1), one_t, 0.0f),
        new Vector3(-one_t, one_h + one_t*2, 0.0f), new Vector3(-one_t, one_h + one_t*1, 0.0f),
        new Vector3(-(one_h + one_t*2), -one_t, 0.0f), new Vector3(-(one_h + one_t*1), -one_t, 0.0f),
        new Vector3(-one_t, -(one_h + one_t*2), 0.0f), new Vector3(-one_t, -(one_h + one_t*1), 0.0f),
        new Vector3(one_h + one_t*2, -one_t, 0.0f), new Vector3(one_h + one_t*1, -one_t, 0.0f),
        new Vector3(one_t, -(one_h + one_t*2), 0.0f), new Vector3(one_t, -(one_h + one_t*1), 0.0f),
        };
        // Facing angle in [0, 360). Vector2.Angle gives 0 to 180, so a downward vDir maps to 360
        // minus it; (0, -1) gives 270.
        float ori = (info.vDir.y < 0) ? 360.0f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);
        float s = Mathf.Sin(ori * Mathf.Deg2Rad);
        float c = Mathf.Cos(ori * Mathf.Deg2Rad);
        Vector3 center = gameObject.transform.position;
        Vector2 dir = info.vDir;
        for (int i = 0; i < shape.Length; i++)
        {
            // 2D rotation of each offset by ori; with ori = 90, (3, 0) becomes (0, 3).
            float dx = c * shape[i].x - s * shape[i].y;
            float dy = s * shape[i].x + c * shape[i].y;
            Vector3 add = new Vector3(dx, dy, 0.0f);

            GameObject obj = Bullets.Alloc();
            if (obj)
            {
                BulletCtrl ctrl = obj.GetComponent<BulletCtrl>();
                ctrl.Owner = this.gameObject;
                ctrl.Pool = Bullets;
                obj.transform.position = center + add;
            }
        }
        // This coroutine is not stored in procCurrPattern, so stopping the pattern does not stop
        // the bullets' motion.
        StartCoroutine(BulletMove(ori, dir, center, shape));

        yield return new WaitForSeconds(_during);
        info.nState = (int)STATE.IDLE;
        procCurrPattern = null;
    }


    /// <summary>
    /// Each frame for 20 s, every bullet is placed at the spawn center, plus a drift along _dir
    /// lerped from 0 to 100 units, plus its offset rotated by _ori_deg + rot. At 5 s the drift is
    /// 25 units and rot is about 900 degrees.
    /// </summary>
    IEnumerator BulletMove(float _ori_deg, Vector2 _dir, Vector3 _center, Vector3[] _shape)
    {
        float timer = 0f;
        float mtimer = 20f;
        float rot = 0f;
        float dist = 100f;
        Vector2 start = Vector2.zero;
        Vector2 end = start + _dir.normalized * dist;
        while (timer < mtimer)
        {
            float deg = _ori_deg + rot;
            float s = Mathf.Sin((deg) * Mathf.Deg2Rad);
            float c = Mathf.Cos((deg) * Mathf.Deg2Rad);
            Vector2 add_add = Vector2.Lerp(start, end, timer / mtimer);
            for (int i = 0; i < _shape.Length; i++)
            {
                float dx = c * _shape[i].x - s * _shape[i].y;
                float dy = s * _shape[i].x + c * _shape[i].y;
                Vector3 add = new Vector3(dx, dy, 0.0f);

                // Bullets are looked up by shape index each frame, and a missing one is skipped.
                GameObject obj = Bullets.Get(i);
                if (obj)
                {
                    BulletCtrl ctrl = obj.GetComponent<BulletCtrl>();
                    ctrl.Owner = this.gameObject;
                    ctrl.Pool = Bullets;
                    obj.transform.position = _center + new Vector3(add_add.x, add_add.y, 0f) + add;

                }
            }

            yield return null;

            timer += Time.deltaTime;
            // Spin is 180 degrees per second, one turn every 2 s; drift is 100 / 20 = 5 units per
            // second.
            rot += Time.deltaTime * 180;
        }
    }
}
