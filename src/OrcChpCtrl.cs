/*
 * Drives a charging monster. A per-frame tracker keeps the monster's direction, distance and
 * facing toward the player, and a watcher makes it back away whenever it is detected. A listed
 * sequence pairs homing with a charged dash. These coroutines share the info flags (bCharged,
 * bHumming, bRunAway, nState) and the single procCurrPattern handle, which each pattern clears
 * when it ends and which the watcher and the wall handlers stop before starting a new pattern. A
 * dash ends after its timed wait, or early when the monster touches a Wall or Stone collider;
 * either way walking speed comes back, and the early case resumes homing for one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrcChpCtrl : MonsterBase
{
    /// <summary>
    /// Cached "ChargeUI" child, looked up and initialised on the first StateMachine call.
    /// </summary>
    GameObject ui = null;

    public override void Init()
    {
        // Speed and health are in place before base.Init() runs; StateMachine and CheckChpState
        // are then both passed to ComeAnim.
        info.fDefaultModeSpeed = 2f;
        info.fHP = info.fMaxHP = 8f;

        base.Init();

        ComeAnim(StateMachine,CheckChpState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        // Stops every coroutine recorded in liUsedCoroutines, then clears the list so a later call
        // does not try to stop handles that are already gone.
        foreach (Coroutine iter in liUsedCoroutines)
        {
            StopCoroutine(iter);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, float>> runAwayToFire = new List<KeyValuePair<MonsterPattern, float>>();

        // One sequence entry: TargetHomming paired with 1.5f, then Fire paired with 2.5f, added to
        // info.liSeq in that order.
        runAwayToFire.Add(new KeyValuePair<MonsterPattern, float>(TargetHomming, 1.5f));
        runAwayToFire.Add(new KeyValuePair<MonsterPattern, float>(Fire, 2.5f));

        info.liSeq.Add(runAwayToFire);
    }

    protected override void ApplyData()
    {
        
    }

    #region MachineStatePattern

    protected override IEnumerator CheckMonsterBaseState()
    {
        // The pet is looked up once here and, while it is missing, again on each pass.
        GameObject Pet = GameObject.FindGameObjectWithTag("Pet");
        while (true)
        {
            {
                // Reset on every pass so that without a live target fDistance reads as far away
                // (9999).
                fDistance = 9999f;
            }
            if(Target == null)
            {
                Target = AppData.FindPlayer();
            }
            if (Pet == null)
                Pet = GameObject.FindGameObjectWithTag("Pet");

            if (Target && info.fHP > 0f)
            {
                // While the player's HP is zero or below, bHumming goes false and fRunSpeed drops
                // to 0, which also halts the movement of every pattern that scales by fRunSpeed.
                if (Target.GetComponent<PlayerCtrl>().info.fHP <= 0f)
                {
                    info.bHumming = false;
                    info.fRunSpeed = 0;
                }
                else
                {
                    info.bHumming = true;
                    info.fRunSpeed = info.fDefaultModeSpeed;
                }
                    info.vDir = (Target.transform.position - transform.position).normalized;
                    fDistance = Vector2.Distance(Target.transform.position, transform.position);


                if (Pet != null)
                {
                    fDistance_From_Pet = Vector2.Distance(Pet.transform.position, transform.position);
                }


                float ang = 0;

                // Vector2.Angle gives an unsigned 0..180 value, so directions that do not point up
                // are mirrored into 180..360; e.g. vDir (0,-1) gives 90, stored as 270, and vDir
                // (1,0) gives 360, the same facing as 0.
                if (info.vDir.y > 0)
                {
                    ang = Vector2.Angle(Vector2.right, info.vDir);
                }
                else
                {
                    ang = 360f - Vector2.Angle(Vector2.right, info.vDir);
                }

                // Facing is frozen while charged, while not humming, or while the freeze ailment
                // is not Free; during Fire it is bCharged that holds the freeze, because bHumming
                // is rewritten from the player's HP on every pass.
                if (info.bCharged == false && info.bHumming == true && GetStatusAilments().infoFreeze.nState == (int)StackType.Free)
                {

                    transform.rotation = Quaternion.Euler(0, 0, ang);
                }



            }
            // Death() is called once and the loop ends, so tracking stops for good.
            if (info.fHP <= 0f)
            {
                Death();
                break;
            }

            yield return null;
        }
    }

    protected override IEnumerator StateMachine()
    {

        // StateMachine contains no yield, so this body runs when the method is called rather than
        // on the first MoveNext; the UI is found and initialised once, then the base enumerator is
        // returned.
        if(ui == null)
        {
            ui = transform.Find("ChargeUI").gameObject;
            ui.GetComponent<ChargeUIAnim>().Init();
        }

        return base.StateMachine();
    }

    IEnumerator CheckChpState()
    {
        while(true)
        {

           

            // While detected and neither backing away nor charged, any running pattern is stopped
            // and replaced with a 2.5 s RunAway; RunAway sets bRunAway before its first yield, so
            // it is not restarted on later frames until it ends.
            if (info.bDetected == true && info.bRunAway == false && info.bCharged == false)
            {
              

                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                procCurrPattern = StartCoroutine(RunAway(2.5f)); 
            }
            yield return null;
        }
    }

    
    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;

        info.bCharged = false;
        info.nState = (int)State.Walking;

        // Moves along vDir at fRunSpeed for _during seconds; vDir is refreshed each frame by
        // CheckMonsterBaseState, so the path bends to follow the target.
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
        // Skipped while attacking or undetected; in both cases only bRunAway and the handle are
        // reset.
        if (info.bDetected == true && info.nState != (int)State.Attacking)
        {
            float timer = 0f;

            info.bRunAway = true;
            info.nState = (int)State.Walking;
            while (timer < _during)
            {
                // Moves opposite to vDir, straight away from the target.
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
        // bCharged freezes facing in CheckMonsterBaseState and keeps CheckChpState from starting
        // RunAway for the whole dash.
        gameObject.GetComponent<LinearMovable>().velocity = Vector2.zero;
        
        info.bCharged = true;
        info.bHumming = false;

        // Aim is captured before the charge wait, so the dash keeps the direction from the start
        // of the charge.
        Vector2 firedir = info.vDir;

        {
            info.fRunSpeed = 0;
            if (ui)
            {
                if(Target != null)
                    ui.GetComponent<ChargeUIAnim>().fDist = (Vector2.Distance(transform.position, Target.transform.position) * 3f);
                ui.GetComponent<ChargeUIAnim>().Fire();
                yield return new WaitForSeconds(1f);
            }
        }

        Vector2 firevel = firedir * info.fRunSpeed * 4.5f;

        info.nState = (int)State.Attacking;

        GetComponent<Animator>().SetBool("att", true);

        transform.Find("ShaSha").gameObject.SetActive(true);
        // ParticleSystem.startRotation is in radians, so the body's z angle is negated and
        // converted with Deg2Rad.
        transform.Find("ShaSha").gameObject.GetComponent<ParticleSystem>().startRotation = -transform.rotation.eulerAngles.z * Mathf.Deg2Rad;

        // The dash runs under drag 0.5 for one second, after which everything set here is undone:
        // drag and velocity zeroed, walking speed restored, the effect hidden and "att" cleared.
        gameObject.GetComponent<LinearMovable>().drag = 0.5f;
        gameObject.GetComponent<LinearMovable>().velocity = firevel;


        SoundManager.Instance.Play("sfx_mon_dash_01");
        SoundManager.Instance.Play("sfx_mon_scratch_01");
       

        yield return new WaitForSeconds(1f);

        info.bCharged = false;
        info.bHumming = true;



        gameObject.GetComponent<LinearMovable>().drag = 0;
        gameObject.GetComponent<LinearMovable>().velocity = Vector2.zero;

        info.nState = (int)State.Walking;
        info.fRunSpeed = info.fDefaultModeSpeed;


        transform.Find("ShaSha").gameObject.SetActive(false);


        GetComponent<Animator>().SetBool("att", false);

        
        
        procCurrPattern = null;        
    }

    #endregion

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Touching a Wall or Stone mid-dash ends the charge early with the same resets Fire does
        // at its end, then stops the running pattern and starts a one-second TargetHomming in its
        // place.
        if (collision.CompareTag("Wall") || collision.CompareTag("Stone"))
        {
            if (info.bCharged == true)
            {
                info.bCharged = false;
                info.bHumming = true;

                gameObject.GetComponent<LinearMovable>().drag = 0;
                gameObject.GetComponent<LinearMovable>().velocity = Vector2.zero;

                info.nState = (int)State.Walking;
                info.fRunSpeed = info.fDefaultModeSpeed;

                transform.Find("ShaSha").gameObject.SetActive(false);
                GetComponent<Animator>().SetBool("att", false);

                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                }
                procCurrPattern = StartCoroutine(TargetHomming(1f));
            }
        }
    }


    void OnCollisionEnter(Collision collision)
    {
        // Same reset for 3D contacts; OnCollisionEnter is Unity's 3D physics callback and is not
        // raised for 2D colliders.
        if (collision.collider.CompareTag("Wall") || collision.collider.CompareTag("Stone"))
        {
            if (info.bCharged == true)
            {
                info.bCharged = false;
                info.bHumming = true;

                gameObject.GetComponent<LinearMovable>().drag = 0;
                gameObject.GetComponent<LinearMovable>().velocity = Vector2.zero;

                info.nState = (int)State.Walking;
                info.fRunSpeed = info.fDefaultModeSpeed;

                transform.Find("ShaSha").gameObject.SetActive(false);
                GetComponent<Animator>().SetBool("att", false);

                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                }
                procCurrPattern = StartCoroutine(TargetHomming(1f));
            }
        }
    }

}
