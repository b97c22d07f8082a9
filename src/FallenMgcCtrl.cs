/*
 * A monster that flees whenever the target is detected and, separately, fires a 4-bullet spread
 * about once a second whenever attacking is allowed. CheckMcgState and NormalAttack are both
 * handed to ComeAnim, and MakeMonstersSequence registers TargetHomming followed by NonePattern.
 * RunAway sets info.bRunAway, which stops CheckMcgState from restarting it until it ends; while
 * detection persists it restarts on the next frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Extentions;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class FallenMgcCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed  = 0.65f;
        info.fHP                =
        info.fMaxHP             = 6f;

        // 4*9 = 36 bullets, enough for nine of NormalAttack's 4-bullet volleys.
        StartCoroutine(Bullets.InitAsync(4*9, 4*9, MyOriBullets[0]));
        base.Init();
        base.ComeAnim(StateMachine, CheckMcgState, NormalAttack);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach(var co in liUsedCoroutines)
            StopCoroutine(co);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        var seq = new List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>>();
        seq.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        seq.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(NonePattern, 1f));
        info.liSeq.Add(seq);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckMcgState()
    {
        while(true)
        {
            // No ATT check here: detection alone triggers a retreat, and only a retreat already
            // running (bRunAway) blocks another.
            if(info.bDetected && !info.bRunAway)
            {
                if(procCurrPattern != null) 
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                procCurrPattern = StartCoroutine(RunAway(1.5f));
            }
            yield return null;
        }
    }
    
    IEnumerator TargetHomming(float _during)
    {
        float time = 0f;
        info.nState = STATE.MOVE;
        // Unlike RunAway, this does not touch info.bRunAway.
        while(time < _during)
        {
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
                transform.position += (Vector3)((-info.vDir) * info.fRunSpeed * Time.deltaTime);
                time += Time.deltaTime;
                yield return null;
            }
        }
        // Cleared on both exit paths so the next detected frame can start a new retreat.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator NormalAttack()
    {
        while(true)
        {
            // When attacking isn't allowed, waits a frame plus 1 second before checking again.
            if(!IsAttackableState())
            {
                yield return null;
                yield return new WaitForSeconds(1f);
                continue;   
            }
            // The pool is recycled only once every bullet is in use.
            if(Bullets.GetUsingCount() >= Bullets.Count)
            {
                Bullets.AllFree();
            }
            info.nState = STATE.ATT;

            var slice = 15;
            // Offsets -30, -15, 0 and +15 degrees from the facing, so the spread leans to the
            // negative side.
            var sdeg =  (-slice*2);
            var dir = info.vDir;
            // Heading of vDir in 0 to 360; Vector2.Angle is unsigned, so headings below the x axis
            // are mirrored. Example: vDir = (0, -1) gives 270, and bullets go at 240, 255, 270 and
            // 285.
            float ori = dir.y < 0? 360 - Vector2.Angle(Vector2.right, dir):  Vector2.Angle(Vector2.right, dir);
            SoundManager.Instance.Play("sfx_mon_attack_one_01");
            for(int i = 0; i < 4; i++)
            {
                var obj = Bullets.Alloc();
                var deg = sdeg + slice * i;
                if (obj)
                {
                    obj.GetComponent<FallenBulletCtrl>().Pool = Bullets;
                    obj.GetComponent<FallenBulletCtrl>().Owner = this.gameObject;
                    obj.transform.position = transform.position;
                    obj.transform.rotation = Quaternion.Euler(0, 0, ori + deg);
                    // Bullets face and move along the same ori + deg heading at 5.04 units per
                    // second.
                    obj.GetComponent<LinearMovable>().velocity = (Vector2)(Quaternion.Euler(0, 0, ori + deg) * Vector2.right) * 5.04f;
                }
            }
            yield return null;
            // ATT lasts a single frame; the 1 second wait sets the firing rhythm.
            info.nState = STATE.ORI;
            yield return new WaitForSeconds(1f);
        }
    }
}
