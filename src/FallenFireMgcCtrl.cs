/*
 * A monster that, when the target is detected, either fires a burst or backs away, and registers a
 * homing-then-fire sequence in info.liSeq. Fire frees the pool and starts HoHo, which within one
 * frame launches a 12-bullet fan plus three 5-bullet arrow shapes, all moving in straight lines
 * from the monster's position. State is shared through procCurrPattern, info.nState and
 * info.bRunAway, and patterns clear procCurrPattern on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Extentions;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class FallenFireMgcCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed  = 0.65f;
        info.fHP                =
        info.fMaxHP             = 6f;

        // 27 bullets: HoHo uses 12 for the fan and 3*5 = 15 for the arrows.
        StartCoroutine(Bullets.InitAsync(3*9, 3*9, MyOriBullets[0]));
        base.Init();
        base.ComeAnim(StateMachine, CheckMcgState);
    }

    public override void CancelAllState()
    {
        // Stops the current pattern and every coroutine in liUsedCoroutines, then empties the
        // list.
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

    IEnumerator CheckMcgState()
    {
        while(true)
        {
            // Fire's ATT state and RunAway's bRunAway both block this branch, so a started attack
            // or retreat is not replaced mid-way.
            if(info.bDetected && info.nState != STATE.ATT && !info.bRunAway)
            {
                if(procCurrPattern != null) 
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                // Picks 0 or 1; Fire only starts from MOVE, so outside MOVE a 0 leaves no pattern
                // running until a later frame.
                switch(UnityEngine.Random.Range(0,2))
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
                // Moves directly away along -vDir at fRunSpeed per second.
                transform.position += (Vector3)((-info.vDir) * info.fRunSpeed * Time.deltaTime);
                time += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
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

        // Freeing before HoHo's 27 Alloc calls lets each volley get a full set.
        Bullets.AllFree();
        SoundManager.Instance.Play("sfx_mon_attack_one_02");
        // vDir is normalized so every bullet's speed is exactly 5.04; HoHo is started separately
        // and is not stopped along with procCurrPattern.
        StartCoroutine(HoHo(info.vDir.normalized, transform.position));

        // ATT lasts only 1 second; during the next second CheckMcgState may already stop this
        // coroutine, since the state is back to ORI.
        yield return new WaitForSeconds(1f);
        info.nState = STATE.ORI;
        GetComponent<Animator>().SetBool("att", false);

        yield return new WaitForSeconds(1f);
        procCurrPattern = null;
    }

    IEnumerator HoHo(Vector2 _startdir, Vector3 _center)
    {
        float slice = 15;
        // Fan of 12 rays 15 degrees apart centered on _startdir: sdeg = 7.5 - 90 = -82.5, so
        // angles run -82.5, -67.5, ..., 82.5.
        float sdeg = (slice/2f) - slice*6;
        for(int i = 0; i < 12; i++)
        {
            Vector2 dir = (Vector2)(Quaternion.Euler(0f, 0f, sdeg + slice * i) * _startdir);
            var obj = Bullets.Alloc();
            if (obj)
            {
                obj.GetComponent<BulletCtrl>().Owner = this.gameObject;
                obj.GetComponent<BulletCtrl>().Pool = Bullets;
                obj.transform.position = _center;
                obj.GetComponent<LinearMovable>().velocity = dir * 5.04f;
            }
        }

        // Five offsets forming an arrow shape pointing along +x, rotated below to face each ray.
        Vector3[] tri = { new Vector3(1,0,0), new Vector3(0f,0.5f, 0f), new Vector3(0f, -0.5f, 0f), new Vector3(0.5f, 0.25f,0f), new Vector3(0.5f, -0.25f, 0f)};
        slice = 35*2;
        // Three arrows at -70, 0 and +70 degrees from _startdir.
        sdeg = -slice;
        
        for(int i = 0; i < 3; i++)
        {
            Vector2 dir = (Vector2)(Quaternion.Euler(0f, 0f, sdeg + slice * i) * _startdir);
            // Vector2.Angle is unsigned (0 to 180), so a dir below the x axis is mirrored to 360
            // minus it, giving the full 0 to 360 heading. Example: dir = (0, -1) gives 360 - 90 =
            // 270.
            var deg =   dir.y < 0f ? 360 - Vector2.Angle(Vector2.right, dir):  Vector2.Angle(Vector2.right, dir);
            var c = Mathf.Cos(deg * Mathf.Deg2Rad);
            var s = Mathf.Sin(deg * Mathf.Deg2Rad);
            for(int j = 0; j < 5; j++)
            {
                Vector3 pos = new Vector3(c * tri[j].x - s * tri[j].y, s * tri[j].x + c * tri[j].y, 0f);
                
                var obj = Bullets.Alloc();
                if (obj)
                {
                    obj.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    obj.GetComponent<BulletCtrl>().Pool = Bullets;
                    obj.transform.position = _center + pos;
                    // Every point of an arrow gets the same velocity, so the shape travels rigidly
                    // along dir.
                    obj.GetComponent<LinearMovable>().velocity = dir * 5.04f;
                }
            } 
        }
        // All bullets are spawned in the first frame; this yield only ends the coroutine.
        yield return null;
    }
}
