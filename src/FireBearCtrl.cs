/*
 * A monster that plays a short attack animation whenever the target is detected and, through the
 * sequence registered in info.liSeq, alternates homing with an 8-bullet spread. CheckArcState
 * drives the animation-only Attack, while Fire spawns the bullets. Both set info.nState to ATT for
 * 0.35 seconds, which keeps CheckArcState from interrupting, and each clears procCurrPattern on
 * exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Extentions;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class FireBearCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed  = 0.85f;
        info.fHP                =
        info.fMaxHP             = 6f;

        // 4*8 = 32 bullets, four of Fire's 8-bullet volleys.
        StartCoroutine(Bullets.InitAsync(4*8, 4*8, MyOriBullets[0]));
        base.Init();
        base.ComeAnim(StateMachine, CheckArcState);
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
        seq.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(Fire, 2.5f));
        info.liSeq.Add(seq);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckArcState()
    {
        while(true)
        {
            // Once Attack returns to ORI it is restarted on the next frame, so a detected target
            // keeps the animation looping.
            if(info.bDetected && !info.bRunAway && info.nState != STATE.ATT)
            {
                if(procCurrPattern != null) 
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                procCurrPattern = StartCoroutine(Attack(1.5f));
            }
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float time = 0f;
        info.nState = STATE.MOVE;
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
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Attack(float _during)
    {
        // Plays only the animation: ATT for a fixed 0.35 seconds, and no bullets are spawned.
        info.nState = STATE.ATT;
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(0.35f);
        info.nState = STATE.ORI;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        if(!IsAttackableState())
        {
            yield return null;
            procCurrPattern = null;
            yield break;   
        }
        info.nState = STATE.ATT;
        GetComponent<Animator>().SetBool("att", true);
        
        // The pool is recycled only when fully in use.
        if(Bullets.IsAllUsed())
        {
            Bullets.AllFree();
        }
        // Bullets launch after the 0.35 second wind-up, once the animation flag is cleared.
        yield return new WaitForSeconds(0.35f);
        info.nState = STATE.ORI;
        GetComponent<Animator>().SetBool("att", false);

        SoundManager.Instance.Play("sfx_mon_attack_one_02");

        float slice = 15;
        // Eight headings 15 degrees apart starting at -60: offsets -60, -45, ..., +45 from vDir.
        float sdeg =  (-slice*4);
        Vector2 ori = info.vDir;

        for(int i = 0; i < 8; i++)
        {
            var deg = sdeg + slice * i;
            Vector2 dir =  (Vector2)(Quaternion.Euler(0f, 0f, deg) * ori);
            // Vector2.Angle is unsigned, so headings below the x axis become 360 minus it, giving
            // the bullet's rotation in 0 to 360.
            float newDeg = dir.y < 0f ? 360 - Vector2.Angle(Vector2.right, dir):  Vector2.Angle(Vector2.right, dir);
            var obj = Bullets.Alloc(i);
            if (obj)
            {
                obj.GetComponent<FireBearBulletCtrl>().Owner = this.gameObject;
                obj.GetComponent<FireBearBulletCtrl>().Pool = Bullets;
                obj.transform.position = transform.position;
                obj.transform.rotation = Quaternion.Euler(0, 0, newDeg);
                // dir is the rotated vDir and is not normalized here, so the speed is 5.04 times
                // vDir's length.
                obj.GetComponent<LinearMovable>().velocity = dir * 5.04f;
            }
        }

        // Waits _during after firing before releasing procCurrPattern; the state is already ORI by
        // then.
        yield return new WaitForSeconds(_during);
        procCurrPattern = null;
    }

}
