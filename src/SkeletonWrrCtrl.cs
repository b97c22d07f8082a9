/*
 * Drives a monster that, once detected while moving, launches a spinning orb forward and has the
 * orb shed three waves of four bullets in rotating cross patterns. Init fills two pools, three
 * orbs in orvs and 60 bullets in Bullets, and ActionBeforeDie frees both. CheckWrrState swaps a
 * running MOVING pattern for Fire. Fire launches the orb and returns to IDLE at once, leaving the
 * bullet waves to the separate Bullet coroutine.
 */
using System.Collections;

using UnityEngine;

using static AppData;

using CodeStage.AntiCheat.ObscuredTypes;

public class SkeletonWrrCtrl : MonsterBase
{
    public ObjectPool orvs = new ObjectPool();

    public override void Init()
    {
        info.fDefaultModeSpeed = 1.25f;
        info.fHP = info.fMaxHP = 6f;

        orvs.Init(3, MyOriBullets[0]);
        Bullets.Init(60, MyOriBullets[1]);

        base.Init();

        ComeAnim(StateMachine, CheckWrrState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine it in liUsedCoroutines)
            StopCoroutine(it);
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        // remove all active bullets
        orvs.AllFree();
        Bullets.AllFree();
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

    IEnumerator CheckWrrState()
    {
        while (true)
        {
            if (info.bDetected)
            {
                // Only a MOVING pattern is stopped and replaced by Fire, so this does nothing once
                // Fire has set ATTACK. A Fire that finds the monster not attackable leaves the
                // state at MOVING, so it is stopped and restarted on a later frame.
                if (procCurrPattern != null && info.nState == (int)STATE.MOVING)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                
                switch (info.nState)
                {
                    case (int)STATE.MOVING:
                        procCurrPattern = StartCoroutine(Fire(2.5f));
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

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);

            timer += Time.deltaTime;
            yield return null;
        }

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

        WaitForSeconds _wfs = new WaitForSeconds(0.1f);
        WaitForSeconds _wfs_ratio = new WaitForSeconds(0.05f);

        info.nState = (int)STATE.ATTACK;

        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(1f);
        GetComponent<Animator>().SetBool("att", false);

        int nSCount = 4;
        float slice = 360.0f / nSCount;

        // Target is null while the orb is allocated and set up, then reassigned to the object
        // tagged Player.
        GameObject oriTarget = Target;
        Target = null;
        GameObject objOrv = orvs.Alloc();
        if (objOrv)
        {
            SoundManager.Instance.Play("sfx_mon_spin_01");
            objOrv.GetComponent<SkullOrv>().Pool = orvs;

            objOrv.GetComponent<SkullOrv>().Owner = this.gameObject;
            objOrv.transform.position = this.gameObject.transform.position;
            LinearMovable lm = objOrv.GetComponent<LinearMovable>();
            // The orb travels along vDir scaled by 5.04 and spins at 360 degrees per second
            // through its LinearMovable and LinearRotatable components.
            lm.velocity = info.vDir * 5.04f;
            LinearRotatable lr = objOrv.GetComponent<LinearRotatable>();
            lr.angularVelocity = 360f;
            StartCoroutine(Bullet(objOrv, info.vDir));
        }
        Target = GameObject.FindGameObjectWithTag("Player");

        // Fire does not wait _during. The state returns to IDLE right after the launch while the
        // waves continue in Bullet.
        info.nState = (int)STATE.IDLE;
        procCurrPattern = null;
    }


    IEnumerator Bullet(GameObject _orv, Vector2 _startdir)
    {
        float stack = 0f;
        float sec = 1.5f;
        SoundManager.Instance.Play("sfx_mon_attack_stick_02");
        for (int i = 0; i < 3; i++)
        {
            Vector2 dir = _startdir.normalized;
            float ori = (dir.y < 0) ? 360.0f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
            // stack grows by 360 / 1.5 = 240 degrees per wave, so the waves start at 240, 480 and
            // 720 degrees.
            stack += (360f) / sec;
            for (int j = 0; j < 4; j++)
            {
                // Four bullets 90 degrees apart, rotated from _startdir; with _startdir (1, 0) the
                // first wave heads at 240, 330, 60 and 150 degrees. Each spawns at the orb's
                // current position, is turned to its heading and moves at 5.04 along the unit
                // direction.
                float deg = stack + 360f / 4 * j;
                Vector2 _dir = (Vector2)(Quaternion.Euler(0, 0, deg) * dir);
                float _ori = (_dir.y < 0) ? 360.0f - Vector2.Angle(Vector2.right, _dir) : Vector2.Angle(Vector2.right, _dir);

                GameObject obj = Bullets.Alloc();
                if (obj)
                {
                    BulletCtrl ctrl = obj.GetComponent<BulletCtrl>();
                    ctrl.Owner = this.gameObject;
                    ctrl.Pool = Bullets;
                    obj.transform.position = _orv.transform.position;
                    obj.transform.rotation = Quaternion.Euler(0, 0, _ori);
                    LinearMovable lm = obj.GetComponent<LinearMovable>();
                    lm.velocity = _dir * 5.04f;
                }
            }


            // Waves are 1.5 s apart, so up to 12 bullets leave over about 3 s of one Fire.
            yield return new WaitForSeconds(sec);
        }
    }
}
