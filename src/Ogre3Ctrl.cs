/*
 * A monster that alternates between retreating from its target and a spread attack of five
 * three-bullet volleys. Init sets speed and HP and requests a pool before base.Init, then hands
 * StateMachine and CheckMcgState to ComeAnim. While the target is detected and neither Attack nor
 * bRunAway is set, CheckMcgState stops procCurrPattern each frame and rolls a new pattern. Each
 * pattern clears procCurrPattern on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Ogre3Ctrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 2f;
        // 15 matches the bullets one Fire call takes: 5 volleys of 3.
        Bullets.Init(15, MyOriBullets[0], null);
        base.Init();

        ComeAnim(new System.Func<IEnumerator>[2] { StateMachine, CheckMcgState });
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        foreach (Coroutine cor in liUsedCoroutines)
        {
            StopCoroutine(cor);
        }

        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        var seq1 = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        seq1.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        seq1.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(seq1);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckMcgState()
    {
        while (true)
        {
            // Once Fire sets Attack or RunAway sets bRunAway, this check fails, so those patterns
            // run to their end.
            if (info.bDetected && !info.bRunAway && (int)info.nState != (int)MonsterState.State.Attack)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                int randVal = Random.Range(0, 2);

                switch (randVal)
                {
                    case 0:
                        {
                            // A roll of 0 only leads to a shot from the Move state, which
                            // TargetHomming and RunAway set.
                            if ((int)info.nState == (int)MonsterState.State.Move)
                            {
                                procCurrPattern = StartCoroutine(Fire(2.5f));
                            }
                        }
                        break;
                    case 1:
                        {
                            if (!info.bRunAway)
                            {
                                procCurrPattern = StartCoroutine(RunAway(1.5f));
                            }
                        }
                        break;
                    default:
                        break;
                }
            }


            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        info.nState = (int)MonsterState.State.Move;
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
        if (info.bDetected)
        {
            float timer = 0f;
            info.bRunAway = true;

            info.nState = (int)MonsterState.State.Move;
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;

                yield return null;
            }
        }

        // Both paths reach this line, so bRunAway does not stay set after the coroutine finishes
        // on its own.
        info.bRunAway = false;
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
            info.nState = (int)MonsterState.State.Attack;
            GetComponent<Animator>().SetBool("att", true);            

            SoundManager.Instance.Play("sfx_mon_attack_dia_01");

            for (int i = 0; i < 5; ++i)
            {
                // The angles are in degrees around z: one bullet goes straight along vDir and one
                // goes 15° to either side.
                float[] fRot = { -15f, 0f, 15f };

                for (int j = 0; j < 3; ++j)
                {
                    GameObject bullet = Bullets.Alloc();
                    // A null from Alloc skips only that bullet, and the volley continues.
                    if (bullet)
                    {
                        bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                        bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                        bullet.transform.position = transform.position;
                        bullet.transform.rotation = transform.rotation;

                        // The bullet is turned by the same angle as its velocity, so its rotation
                        // matches its flight direction.
                        bullet.transform.Rotate(0, 0, fRot[j]);
                        // Normalizing makes every bullet fly at 5.04 units per second whatever the
                        // length of vDir.
                        bullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, fRot[j]) * info.vDir).normalized * 5.04f;
                    }
                }

                // Volleys are 0.1 s apart, so all five leave within about 0.5 s. With the 1.02 s
                // wait below, the monster stays in Attack for roughly 1.5 s.
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(1.02f);

            info.nState = (int)MonsterState.State.Idle;
            GetComponent<Animator>().SetBool("att", false);
        }   

        procCurrPattern = null;
    }
}
