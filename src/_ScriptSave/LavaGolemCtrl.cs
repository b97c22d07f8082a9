/*
 * Drives a monster that alternates two patterns, each given 2.5 in its sequence: walking along
 * info.vDir and a firing attack. Fire plays an attack animation, frees both bullet pools, then
 * starts two Sin waves one second apart. Each wave takes 24 bullets from each pool and moves them
 * along mirrored sine paths rotated toward the firing direction. CheckWrrState runs beside
 * StateMachine through ComeAnim: each frame it refreshes detection and state, and it sets the
 * "att" bool only while no pattern runs. procS1 and procS2 hold the running waves so that a new
 * Fire stops the old ones.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LavaGolemCtrl : MonsterBase
{
    private Coroutine procS1 = null, procS2 = null;
    /// <summary>
    /// Pool for the mirrored half of each wave, used alongside the inherited Bullets pool.
    /// </summary>
    private ObjectPool Bullet2s = new ObjectPool();
 
    public override void Init()
    {
        info.fDefaultModeSpeed = 1.25f;
        info.fHP = info.fMaxHP = 6;
        // Each pool holds 48 and each Sin wave takes 24 from each, so two concurrent waves use
        // exactly one full pool each.
        StartCoroutine(Bullets.InitAsync(48, 48, MyOriBullets[0]));
        StartCoroutine(Bullet2s.InitAsync(48, 48, MyOriBullets[1]));
        // HP and speed are set before base.Init so that the base initialization sees them.
        base.Init();
        ComeAnim(StateMachine, CheckWrrState);
    }

    // 객체 파괴 전, 꼭 산재한 Coroutines를 StopCoroutine해주어야 함.
    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (var pro in liUsedCoroutines)
            StopCoroutine(pro);
        liUsedCoroutines.Clear();
    }
    // 객체 파괴 전, 해줄 추가작업 CancelAllState 콜백함수로 넣어주어야 함.
    public override void ActionBeforeDie()
    {
        // Returns every bullet in both pools.
        Bullets.AllFree();
        Bullet2s.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> seq0 = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        seq0.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        seq0.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(seq0);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckWrrState()
    {
        while (true)
        {
            if (Target != null)
                info.bDetected = Vector2.Distance(Target.transform.position, this.transform.position) <= info.fDetectRange;

            if (info.bDetected)
                info.nState = (int)State.Aggresive;
            else
                info.nState = (int)State.Idle;

            // "att" is driven only between patterns, so it does not overwrite an animation a
            // running pattern has set.
            if (procCurrPattern == null)
                GetComponent<Animator>().SetBool("att", info.bDetected);

            yield return null;
        }
    }

    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;
        info.nState = (int)State.Walk;
        while (timer < _during)
        {
            // Moves at fRunSpeed along vDir; for example, a speed of 2 over 2.5 s covers 5 units.
            this.transform.position += (Vector3)info.vDir * (float)info.fRunSpeed  * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        // Clearing procCurrPattern marks the pattern as finished.
        procCurrPattern = null;
    }

    private IEnumerator Fire(float _during)
    {
        // When the monster cannot attack, the pattern waits one frame and ends without firing.
        if (!IsAttackableState())
        {
            yield return null;
            procCurrPattern = null;
            yield break;
        }

        info.nState = (int)State.Aggresive;
        GetComponent<Animator>().SetBool("att2", true);
        yield return new WaitForSeconds(1.0f);

        info.nState = (int)State.Idle;
        GetComponent<Animator>().SetBool("att2", false);
        // Frees bullets still out from an earlier Fire so that Alloc can hand them out again.
        Bullets.AllFree();
        Bullet2s.AllFree();
        #region 총쏘기
        // bHumming stays false from here until the second wave has started.
        info.bHumming = false;
        if (procS1 != null)
            StopCoroutine(procS1);
        if (procS2 != null)
            StopCoroutine(procS2);

        SoundManager.Instance.Play("sfx_mon_attack_one_02");

        procS1 = StartCoroutine(Sin(info.vDir));
        yield return new WaitForSeconds(1.0f);

        procS2 = StartCoroutine(Sin(info.vDir));
        info.bHumming = true;
        #endregion
        procCurrPattern = null;
    }
    private IEnumerator Sin(Vector2 _startdir)
    {
        float timer = 0.0f, deg = 0.0f;
        List<GameObject> liWho1 = new List<GameObject>();
        List<GameObject> liWho2 = new List<GameObject>();

        for (int i = 0; i < 24; ++i)
        {
            var item1 = Bullets.Alloc();
            var item2 = Bullet2s.Alloc();
            // Alloc can return null; such slots are skipped and not added to the list.
            if (item1)
            {
                item1.GetComponent<BulletCtrl>().Owner = this.gameObject;
                item1.GetComponent<BulletCtrl>().Pool = Bullets;
                liWho1.Add(item1);
            }
            if (item2)
            {
                item2.GetComponent<BulletCtrl>().Owner = this.gameObject;
                item2.GetComponent<BulletCtrl>().Pool = Bullet2s;
                liWho2.Add(item2);
            }
        }

        // Vector2.Angle is unsigned (0 to 180), so downward directions are mapped to 360 minus it;
        // for example, (0,-1) gives 270.
        float rot = _startdir.y < 0.0f ? 360.0f - Vector2.Angle(Vector2.right, _startdir) : Vector2.Angle(Vector2.right, _startdir);
        // The center is captured once, so the wave does not follow the golem after launch.
        Vector3 center = this.transform.position;

        while(timer < 30.0f)
        {
            // The coroutine yields after each bullet, so timer and deg advance between bullets and
            // the 24 bullets spread along the curve over 24 frames.
            for(int i = 0; i < 24; ++i)
            {
                float x = timer;
                // Amplitude 3, with y2 the mirror of y1 across the path axis.
                float y1 = 3.0f * Mathf.Sin(deg * Mathf.Deg2Rad);
                float y2 = -3.0f * Mathf.Sin(deg * Mathf.Deg2Rad);

                float c = Mathf.Cos(rot * Mathf.Deg2Rad);
                float s = Mathf.Sin(rot * Mathf.Deg2Rad);
                // Rotates the local point (x, y) by rot degrees about the captured center.
                liWho1[i].transform.position = center + new Vector3(c * x - s * y1, s * x + c * y1, 0);
                liWho2[i].transform.position = center + new Vector3(c * x - s * y2, s * x + c * y2, 0);
                yield return null;

                // x grows about 10.04 units per second and the phase 300 degrees per second, so
                // the 30-unit run ends after roughly 3 seconds.
                timer += Time.deltaTime * 10.04f;
                deg += Time.deltaTime * 300.0f;
            }
        }
    }
}
