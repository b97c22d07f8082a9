/*
 * Drives a caster monster that, once detected, picks on each idle frame between firing and backing
 * away at random. Fire launches one pooled orb along the current aim and starts FromOrv, which
 * sprays rings of pooled bullets from the orb's position while spinning it. Both pools are filled
 * in Init and released in ActionBeforeDie. Each pattern clears procCurrPattern when done, which
 * lets CheckMcgState pick the next one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrcMgc2Ctrl : MonsterBase
{    
    public ObjectPool orvs = new ObjectPool();

    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 6f;

		// Three orbs and sixty bullets; one orb's spray uses forty bullets (4 per ring × 10
		// rings), and each Alloc result is checked before use.
		orvs.Init(3, MyOriBullets[0]);
		Bullets.Init(60, MyOriBullets[1]);

		base.Init();
        ComeAnim(StateMachine,CheckMcgState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine iter in liUsedCoroutines)
        {
            StopCoroutine(iter);
        }
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        // Returns every orb and bullet to its pool before death.
        orvs.AllFree();
        Bullets.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, float>> runAwayToFire = new List<KeyValuePair<MonsterPattern, float>>();

        runAwayToFire.Add(new KeyValuePair<MonsterPattern, float>(TargetHomming, 2.5f));
        runAwayToFire.Add(new KeyValuePair<MonsterPattern, float>(Fire, 1.5f));

        info.liSeq.Add(runAwayToFire);
    }

    protected override void ApplyData()
    {
        
    }

    #region MachineStatePattern

    IEnumerator CheckMcgState()
    {
        while(true)
        {
            // Only picks when no pattern is running; Random.Range with int arguments excludes the
            // max, so the roll is 0 or 1.
            if (info.bDetected == true && procCurrPattern == null)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }


                switch (UnityEngine.Random.Range(0, 2))
                {
                    // Fire needs nState Walking, and Fire ends at Idle, so after a shot a roll of
                    // 0 does nothing until RunAway or TargetHomming sets Walking again; the roll
                    // simply repeats next frame.
                    case 0:
                        {
                            if(info.nState == (int)State.Walking)
                            {
                                procCurrPattern = StartCoroutine(Fire(1.5f));
                            }
                        }
                        break;
                    case 1:
                        {
                            if(info.bRunAway == false)
                            {
                                procCurrPattern = StartCoroutine(RunAway(1.5f));
                            }                         
                        }
                        break;
                }
            }

            yield return null;
        }
    }
    
    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;

        info.nState = (int)State.Walking;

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
        if (info.bDetected == true)
        {
            float timer = 0f;

            info.bRunAway = true;
            info.nState = (int)State.Walking;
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
        // When not attackable it waits one frame, then clears the handle so a new roll follows.
        if (IsAttackableState() == false)
        { yield return null;}
        else
        {
            info.nState = (int)(State.Attacking);

            GetComponent<Animator>().SetBool("att", true);
            yield return new WaitForSeconds(1f);
            GetComponent<Animator>().SetBool("att", false);

            // Target is cleared while the orb is set up, then reassigned to whatever object
            // carries the "Player" tag.
            GameObject temp = Target;
            Target = null;

            GameObject orv = orvs.Alloc();
            if (orv)
            {
                orv.GetComponent<OrcsOrv>().Pool = orvs;
                orv.GetComponent<OrcsOrv>().Owner = gameObject;

                orv.transform.position = transform.position;
                // The orb flies along the current aim at 5.04 units per second.
                orv.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;

                SoundManager.Instance.Play("sfx_mon_spin_01");
                SoundManager.Instance.Play("sfx_mon_attack_one_02");
                StartCoroutine(FromOrv(orv));
            }
            Target = GameObject.FindGameObjectWithTag("Player");
            info.nState = (int)(State.Idle);
        }
        procCurrPattern = null;
    }

    IEnumerator FromOrv(GameObject _orv)
    {
        // Four bullets per ring, 90° apart, for ten rings; each ring is turned by j × 18°
        // (slice/5), e.g. ring 2, bullet 1 goes out at 90 + 36 = 126°.
        int nSCount = 4;
        int row = 10;
        float slice = 360f / nSCount;
        float rot = 0;

        WaitForSeconds wait = new WaitForSeconds(0.1f);
        WaitForSeconds ratio = new WaitForSeconds(0.05f);


        for(int j = 0; j < row; j++)
        {
            // rot advances 72° per bullet and spins the orb after each shot; at 0.05 s per bullet
            // plus 0.1 s per ring, the spray lasts about 40 × 0.05 + 10 × 0.1 = 3 s.
            for (int i = 0; i < nSCount; i++, rot += 72f)
            {
                float deg = slice * i;
                 
                GameObject bullet = Bullets.Alloc();
                Quaternion q = Quaternion.Euler(0, 0, deg+j*slice/5f);

                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;

                    bullet.transform.position = _orv.transform.position;
                    bullet.transform.rotation = q;
                    // Each bullet moves along its ring direction at 3.54 units per second; its
                    // start point is read from the orb on each shot, so the spray follows the
                    // moving orb.
                    bullet.GetComponent<LinearMovable>().velocity = (q * (Vector3)Vector2.right).normalized * 3.54f;
                }
                _orv.transform.rotation = Quaternion.Euler(0, 0, rot);
                yield return ratio;
            }
            yield return wait;
        }
    }

    #endregion

}
