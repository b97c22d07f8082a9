/*
 * A monster that, when the target is detected, either fires a spinning ring of triangle-shaped
 * bullet clusters or backs away. MakeMonstersSequence registers a homing-then-fire sequence in
 * info.liSeq. The patterns share procCurrPattern, info.nState and info.bRunAway. CheckMcgState
 * stops whatever pattern is running before choosing a new one, and each pattern clears
 * procCurrPattern when it finishes. Fire spawns 27 bullets and starts BulletMove, which keeps
 * repositioning them for 20 seconds apart from Fire itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using Extentions;

public class DragonianCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed  = 0.65f;
        info.fHP                =
        info.fMaxHP             = 6f;

        // The pool is sized 3*9 = 27, one bullet per vertex of the 9 triangles Fire builds; it is
        // started before base.Init runs.
        StartCoroutine(Bullets.InitAsync(3*9, 3*9, MyOriBullets[0]));
        base.Init();
        base.ComeAnim(StateMachine, CheckMcgState);
    }

    public override void CancelAllState()
    {
        // Stops the current pattern first, then every coroutine recorded in liUsedCoroutines;
        // clearing the list afterwards keeps a later call from stopping the same handles again.
        CancelCurrentState();
        foreach(var co in liUsedCoroutines)
            StopCoroutine(co);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        // One sequence of two pattern/value pairs, TargetHomming then Fire, each paired with 2.5.
        var seq = new List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>>();
        seq.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        seq.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(Fire, 2.5f));
        info.liSeq.Add(seq);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckMcgState()
    {
        while(true)
        {
            // Only reacts while detected, not mid-attack and not already fleeing, so Fire's ATT
            // state and RunAway's bRunAway flag keep a running pattern from being replaced every
            // frame.
            if(info.bDetected && info.nState != STATE.ATT && !info.bRunAway)
            {
                if(procCurrPattern != null) 
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                // Random.Range with int bounds excludes the upper bound, so this picks 0 or 1. In
                // case 0 Fire only starts when the state is MOVE; otherwise procCurrPattern stays
                // null after the stop above and nothing runs this frame.
                switch(Random.Range(0,2))
                {
                    case 0:
                    if(info.nState == STATE.MOVE)
                    {
                        procCurrPattern = StartCoroutine(Fire(2.5f));
                    }
                    break;

                    case 1:
                    if(!info.bRunAway)
                    {
                        procCurrPattern = StartCoroutine(RunAway(1.5f));
                    }
                    break;
                }
            }
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float time = 0f;
        info.nState = STATE.MOVE;
        info.bRunAway = false;
        while(time < _during)
        {
            // Moves along info.vDir at fRunSpeed units per second; time accumulates deltaTime, so
            // the pattern ends after _during seconds of frames.
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            time += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        if(info.bDetected)
        {
            float time = 0f;
            info.bRunAway = true;
            info.nState = STATE.MOVE;
            while(time < _during)
            {
                // Same motion as TargetHomming but along -vDir, directly away.
                transform.position += (Vector3)((-info.vDir) * info.fRunSpeed * Time.deltaTime);
                time += Time.deltaTime;
                yield return null;
            }
        }
        // Reached both after fleeing and when not detected, so the flag and procCurrPattern are
        // released on either path.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // If attacking isn't allowed, waits one frame, releases procCurrPattern and ends without
        // changing state.
        if(!IsAttackableState())
        {
            yield return null;
            procCurrPattern = null;
            yield break;   
        }
        info.nState = STATE.ATT;
        GetComponent<Animator>().SetBool("att", true);
        
        yield return new WaitForSeconds(1f);

        GetComponent<Animator>().SetBool("att", false);
        // All pooled bullets are released before the 27 Alloc calls below, so an earlier volley
        // cannot leave the pool exhausted.
        Bullets.AllFree();

        Vector3[] tri = { new Vector3(-0.25f,  0.5f, 0f), new Vector3(-0.25f, -0.5f, 0f), new Vector3(0.5f,  0f, 0f)};
        int count = 9;
        // 9 triangles spaced 360/9 = 40 degrees apart; since start is 0, deg below is simply 40*i
        // (0, 40, ..., 320).
        float slice = 360f / count;
        float start = 0;
        Vector3 center = transform.position;

        for(int i = 0; i < count; i++)
        {
            var deg = (start+slice)*i;
            var c = Mathf.Cos(deg * Mathf.Deg2Rad);
            var s = Mathf.Sin(deg * Mathf.Deg2Rad);
            Vector2 dir2 = Quaternion.Euler(0,0,deg) * Vector2.right;

            for(int j = 0; j < 3; j++)
            {
                // 2D rotation of the triangle vertex by deg. Example: deg = 90 gives c = 0 and s =
                // 1, so vertex (0.5, 0) lands at (0, 0.5).
                Vector3 tri_pos = new Vector3(c * tri[j].x - s * tri[j].y, s * tri[j].x + c * tri[j].y, 0f);

                var obj = Bullets.Alloc();
                if (obj)
                {
                    obj.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    obj.GetComponent<BulletCtrl>().Pool = Bullets;
                    obj.transform.position = center + tri_pos;
                }
            }
        }
        SoundManager.Instance.Play("sfx_mon_attack_one_02");
        // Not stored in procCurrPattern, so stopping Fire does not stop the bullets' motion.
        StartCoroutine(BulletMove(count, slice, center, tri));

        // The monster stays in ATT for the 1 second wind-up plus _during seconds, which keeps
        // CheckMcgState from interrupting.
        yield return new WaitForSeconds(_during);

        info.nState = STATE.ORI;
        procCurrPattern = null;
    }

    IEnumerator BulletMove(int _count, float _slice, Vector3 _center, Vector3[] _tri)
    {
        float time = 0;
        float maxTime = 20;
        float dist = 100;
        float deg = 0; 

        // Each frame, every triangle's center slides linearly from _center toward a point 100
        // units out along its 40*i direction, reaching it at 20 seconds (5 units per second),
        // while all triangles spin together by deg.
        while(time < maxTime)
        {
            // idx walks 0..26 in the same triangle-then-vertex order as the allocation loop in
            // Fire.
            int idx = 0;
            for(int i = 0; i < _count; i++)
            {
                var deg0 = _slice * i;
                var c = Mathf.Cos((deg0+deg) * Mathf.Deg2Rad);
                var s = Mathf.Sin((deg0+deg) * Mathf.Deg2Rad);
                var start0 = Vector2.zero;
                var end0 = new Vector2(dist * Mathf.Cos(deg0*Mathf.Deg2Rad), dist * Mathf.Sin(deg0*Mathf.Deg2Rad));
                // time/maxTime is 0 on the first pass, so the first frame reproduces Fire's exact
                // positions: same center, same rotation 40*i.
                var target = Vector2.Lerp(start0, end0, time/maxTime); 
                Vector3 center0 = _center + new Vector3(target.x, target.y,0f);


                for(int j = 0; j < 3; j++)
                {
                    Vector3 tri_pos = new Vector3(c * _tri[j].x - s * _tri[j].y, s * _tri[j].x + c * _tri[j].y, 0f);

                    var obj = Bullets.Get(idx);
                    if (obj)
                    {
                        obj.GetComponent<BulletCtrl>().Owner = this.gameObject;
                        obj.GetComponent<BulletCtrl>().Pool = Bullets;
                        obj.transform.position = center0 + tri_pos;
                    }
                    idx++;
                }
            }
            yield return null;
            // time advances after the yield, which is why the first iteration uses time 0.
            time += Time.deltaTime;
            // Spin rate is 60*12 = 720 degrees per second, two full turns each second.
            deg += Time.deltaTime * 60*12;
            
        }
    }

}
