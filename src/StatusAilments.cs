/*
 * Rolls, runs and clears five timed status effects on a monster: burning damage over time,
 * freezing in place, an electric shock that sets fUnCritical, fainting and slowing. Each effect
 * has its own StatusAilmentsInfo record. A public trigger method starts the matching coroutine
 * only when that record's nState is 0 and a 10% roll succeeds. The coroutine changes the owner's
 * MonsterBase info and shows a child particle effect through EffectOn. When it finishes it calls
 * EffectOff and sets nState back to 0 and procSA to null. ReleaseSA stops a running coroutine
 * early. Init sets Owner, which every coroutine reads, and SAFonts, which Burn uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StatusAilments : MonoBehaviour {

    /// <summary>
    /// Set by Init; each coroutine looks up this object's MonsterBase when it starts.
    /// </summary>
    public GameObject Owner;

    public enum StatusAilmentsType {
        /// <summary>
        /// None is -1, so the real effects count from 0 and StatusAilmentsType_End equals the
        /// number of effects, 5.
        /// </summary>
        StatusAilments_None = -1,
        StatusAilments_Burnning,
        StatusAilments_Freezing,
        StatusAilments_ElectricShock,
        StatusAilments_Fainting,
        StatusAilments_Slow,
        StatusAilmentsType_End,
    }

    /// <summary>
    /// Per-effect record: nState 1 means a coroutine is running and blocks a new roll, 0 means
    /// idle. fDm is a damage factor (only Burnning sets a nonzero one), fDuring is the length in
    /// seconds, and procSA is the handle ReleaseSA needs to stop the coroutine.
    /// </summary>
    public class StatusAilmentsInfo {
        public StatusAilmentsType eType = StatusAilmentsType.StatusAilments_None;
        public int nState = 0;
        public float fDm = 0;
        public float fDuring = 0;
        public Coroutine procSA = null;
    }

    /// <summary>
    /// There is one record per effect, so different effects can run at the same time, but the same
    /// effect never runs twice at once.
    /// </summary>
    public StatusAilmentsInfo infoBurn = new StatusAilmentsInfo();
    public StatusAilmentsInfo infoFreeze = new StatusAilmentsInfo();
    public StatusAilmentsInfo infoElectricShock = new StatusAilmentsInfo();
    public StatusAilmentsInfo infoFaint = new StatusAilmentsInfo();
    public StatusAilmentsInfo infoSlow = new StatusAilmentsInfo();

    /// <summary>
    /// Pool of damage-text objects shown on each burn tick; it is created once, so later Init calls
    /// reuse it.
    /// </summary>
    ObjectPool SAFonts = null;


    public void Init(GameObject _owner) {
        Owner = _owner;

        // The null check keeps a repeated Init from building a second pool.
        if(null == SAFonts) {
            SAFonts = new ObjectPool();
            SAFonts.Init(1, Resources.Load<GameObject>("Prefabs/DamageFont"), Owner);
        }
        // Effects are switched off here because ReleaseSA only stops coroutines and never touches
        // the particle systems.
        AllEffectOff();
        AllReleaseSA();
    }

    /// <summary>
    /// Stops the given effect's coroutine and marks it idle so it can be rolled again; if the
    /// effect isn't running, nothing happens. Only the Freezing case also puts speed back to
    /// fDefaultModeSpeed and turns the animator on; the other cases only clear the record.
    /// </summary>
    public void ReleaseSA(StatusAilmentsType _type) {
        switch(_type) {
            case StatusAilmentsType.StatusAilments_Burnning:
                if(null != infoBurn && null != infoBurn.procSA) {
                    StopCoroutine(infoBurn.procSA);
                    infoBurn.nState = 0;
                    infoBurn.procSA = null;
                }
            break;
            case StatusAilmentsType.StatusAilments_Freezing:
                if(null != infoFreeze && null != infoFreeze.procSA) {
                    StopCoroutine(infoFreeze.procSA);
                    infoFreeze.nState = 0;
                    infoFreeze.procSA = null;
                    var mob = Owner.GetComponent<MonsterBase>();
                    if(mob) {
                        mob.info.fRunSpeed = mob.info.fDefaultModeSpeed;
                        mob.GetComponent<Animator>().enabled = true;
                    }
                }
            break;
            case StatusAilmentsType.StatusAilments_ElectricShock:
                if(null != infoElectricShock && null != infoElectricShock.procSA) {
                    StopCoroutine(infoElectricShock.procSA);
                    infoElectricShock.nState = 0;
                    infoElectricShock.procSA = null;
                }
            break;
            case StatusAilmentsType.StatusAilments_Fainting:
                if(null != infoFaint && null != infoFaint.procSA) {
                    StopCoroutine(infoFaint.procSA);
                    infoFaint.nState = 0;
                    infoFaint.procSA = null;
                }
            break;
            case StatusAilmentsType.StatusAilments_Slow:
                if(null != infoSlow && null != infoSlow.procSA) {
                    StopCoroutine(infoSlow.procSA);
                    infoSlow.nState = 0;
                    infoSlow.procSA = null;
                }
            break;
        }
    }

    /// <summary>
    /// Clears every effect record, then returns all damage-text objects to the pool. SAFonts is
    /// null only before the first Init.
    /// </summary>
    public void AllReleaseSA() {
        ReleaseSA(StatusAilmentsType.StatusAilments_Burnning);
        ReleaseSA(StatusAilmentsType.StatusAilments_Freezing);
        ReleaseSA(StatusAilmentsType.StatusAilments_ElectricShock);
        ReleaseSA(StatusAilmentsType.StatusAilments_Fainting);
        ReleaseSA(StatusAilmentsType.StatusAilments_Slow);

        if(null != SAFonts) {
            SAFonts.AllFree();
        }
    }

    public void AllEffectOff() {
        EffectOff(StatusAilmentsType.StatusAilments_Burnning);
        EffectOff(StatusAilmentsType.StatusAilments_Freezing);
        EffectOff(StatusAilmentsType.StatusAilments_ElectricShock);
        EffectOff(StatusAilmentsType.StatusAilments_Fainting);
        EffectOff(StatusAilmentsType.StatusAilments_Slow);
    }

    /// <summary>
    /// Starts a 5-second burn at a factor of 0.3, with about a 10% chance per call, since
    /// Random.value lies in [0, 1] and must be at most 0.1. A call made while a burn runs is
    /// ignored, so it does not refresh the duration.
    /// </summary>
    public void Burnning() {
        if(0 != infoBurn.nState) {
            return;
        }
        float fProb = 0.1f;
        if(fProb >= Random.value ) {
            infoBurn.eType = StatusAilmentsType.StatusAilments_Burnning;
            infoBurn.nState = 1;
            infoBurn.fDm = 0.3f;
            infoBurn.fDuring = 5f;
            infoBurn.procSA = StartCoroutine(Burn(infoBurn));
        }
    }

    /// <summary>
    /// _level indexes fDuring and must be 0 to 5. Level 3 freezes for 2.4 seconds, level 0 gives a
    /// zero-length freeze, and a higher level throws IndexOutOfRangeException.
    /// </summary>
    public void Freezing(int _level = 1) {
        if(0 != infoFreeze.nState) {
            return;
        }

        float[] fDuring = { 0, 2.0f, 2.2f, 2.4f, 2.7f, 3.0f, };
        float fProb = 0.1f;
        if(fProb >= Random.value) {
            infoFreeze.eType = StatusAilmentsType.StatusAilments_Freezing;
            infoFreeze.nState = 1;
            infoFreeze.fDm = 0f;
            infoFreeze.fDuring = fDuring[_level];
            infoFreeze.procSA = StartCoroutine(Freeze(infoFreeze));
        }
    }

    public void ElectricShocking(int _level = 1) {
        if(0 != infoElectricShock.nState) {
            return;
        }

        // Same table shape as Freezing: level 1 gives 1.5 seconds, level 5 gives 2.0.
        float[] fDuring = { 0, 1.5f, 1.6f, 1.7f, 1.8f, 2.0f, };
        float fProb = 0.1f;
        if(fProb >= Random.value) {
            infoElectricShock.eType = StatusAilmentsType.StatusAilments_ElectricShock;
            infoElectricShock.nState = 1;
            infoElectricShock.fDm = 0f;
            infoElectricShock.fDuring = fDuring[_level];
            infoElectricShock.procSA = StartCoroutine(ElectricShock(infoElectricShock));
        }
    }

    /// <summary>
    /// Fixed 3-second length with no level. It only changes run speed, and because EffectOn has no
    /// Fainting case, no particle effect is shown.
    /// </summary>
    public void Fainting() {
        if(0 != infoFaint.nState) {
            return;
        }
        float fProb = 0.1f;
        if(fProb >= Random.value) {
            infoFaint.eType = StatusAilmentsType.StatusAilments_Fainting;
            infoFaint.nState = 1;
            infoFaint.fDm = 0f;
            infoFaint.fDuring = 3f;
            infoFaint.procSA = StartCoroutine(Faint(infoFaint));
        }
    }

    /// <summary>
    /// Levels 1 to 5 slow the owner for 3.0 to 4.0 seconds.
    /// </summary>
    public void Slowing(int _level = 1) {
        if(0 != infoSlow.nState) {
            return;
        }

        float[] fDuring = { 0, 3.0f, 3.2f, 3.4f, 3.7f, 4.0f, };
        float fProb = 0.1f;
        if(fProb >= Random.value) {
            infoSlow.eType = StatusAilmentsType.StatusAilments_Slow;
            infoSlow.nState = 1;
            infoSlow.fDm = 0f;
            infoSlow.fDuring = fDuring[_level];
            infoSlow.procSA = StartCoroutine(Slow(infoSlow));
        }
    }

    /// <summary>
    /// Damage is dealt after each one-second wait, so the first hit lands one second in. With
    /// fDuring 5 the timer is checked at 0, 1, 2, 3 and 4, giving 5 ticks of 0.3 ×
    /// AppData.GetPlayerDm(mob.Target) each.
    /// </summary>
    IEnumerator Burn(StatusAilmentsInfo _info) {
        float wTime = 1f;

        var wWait = new WaitForSeconds(wTime);

        float fTimer = 0.0f;
        float fmTimer = _info.fDuring;

        var mob = Owner.GetComponent<MonsterBase>();
        EffectOn(_info.eType);
        while(fTimer < fmTimer) {
            yield return wWait;
            fTimer += wTime;
            if(mob) {
                var fDm = AppData.GetPlayerDm(mob.Target) * _info.fDm;
                mob.info.fHP -= fDm;

                // A null result skips only the number; the damage above has already been applied.
                var inst = SAFonts.Alloc();
                if(inst != null) {
                    inst.GetComponent<DamageFont>().SAFire(fDm, Color.red, new Color(1, 0, 0, 0), SAFonts);
                }
            }
        }

        EffectOff(_info.eType);
        _info.nState = 0;
        _info.procSA = null;
    }

    /// <summary>
    /// Pins the owner in place. Position, rotation and three info fields are recorded, then
    /// re-imposed every frame, so changes made to them elsewhere during the freeze are overwritten.
    /// </summary>
    IEnumerator Freeze(StatusAilmentsInfo _info) {
        var wWait = new WaitForSeconds(_info.fDuring);
        var mob = Owner.GetComponent<MonsterBase>();
        // The saved values are restored at the end, except speed, which is set to
        // fDefaultModeSpeed rather than its earlier value.
        int    nPrevState        = mob.info.nState;
        bool   bPrevDetected     = mob.info.bDetected;
        bool   bPrevHumming      = mob.info.bHumming;
        Vector2 vPrevPos         = mob.transform.position;
        Quaternion qPrevRot      = mob.transform.rotation;
        if(mob) {
            mob.info.nState          = 0;
            mob.info.bDetected       = false;
            mob.info.bHumming        = false;
            mob.info.fRunSpeed       = 0f;
            mob.CancelCurrentState();
            mob.GetComponent<Animator>().enabled = false;
        }
        EffectOn(_info.eType);
        float fTimer = 0.0f;
        float fmTimer = _info.fDuring;
        // Counting Time.deltaTime frame by frame, instead of a single WaitForSeconds, is what lets
        // the pin be reapplied each frame.
        while (fTimer < fmTimer) {
            yield return null;
            fTimer += Time.deltaTime;
            mob.transform.position  = vPrevPos;
            mob.transform.rotation  = qPrevRot;
            mob.info.nState          = 0;
            mob.info.bDetected       = false;
            mob.info.bHumming        = false;
            mob.info.fRunSpeed       = 0f;
            mob.CancelCurrentState();
            mob.GetComponent<Animator>().enabled = false;
        }

        if(mob) {
            // fDm is 0 for freezes started by Freezing, so this subtracts nothing.
            mob.info.fHP -= _info.fDm;
            mob.info.nState          = nPrevState;
            mob.info.bDetected       = bPrevDetected;
            mob.info.bHumming        = bPrevHumming;
            mob.info.fRunSpeed       = mob.info.fDefaultModeSpeed;
            mob.GetComponent<Animator>().enabled = true;
        }
        EffectOff(_info.eType);
        _info.nState = 0;
        _info.procSA = null;
    }

    IEnumerator ElectricShock(StatusAilmentsInfo _info) {
        // fUnCritical is set to 1 for the whole duration and then to 0, not back to a saved
        // earlier value.
        float fmTimer = _info.fDuring;
        var mob = Owner.GetComponent<MonsterBase>();
        EffectOn(_info.eType);
        mob.info.fUnCritical = 1.0f;
        yield return new WaitForSeconds(fmTimer);
        mob.info.fUnCritical = 0f;
        EffectOff(_info.eType);
        _info.nState = 0;
        _info.procSA = null;
    }

    /// <summary>
    /// Faint, Slow and Freeze all write fRunSpeed; whichever of them ends sets it to
    /// fDefaultModeSpeed, even if another is still running.
    /// </summary>
    IEnumerator Faint(StatusAilmentsInfo _info) {
        var wWait = new WaitForSeconds(_info.fDuring);
        var mob = Owner.GetComponent<MonsterBase>();
        if(mob) {
            mob.info.fRunSpeed = mob.info.fSlowModeSpeed;
        }
        
        EffectOn(_info.eType);
        yield return wWait;

        if(mob) {
            mob.info.fRunSpeed = mob.info.fDefaultModeSpeed;
        }
        EffectOff(_info.eType);
        _info.nState = 0;
        _info.procSA = null;
    }

    /// <summary>
    /// Same body as Faint; only the duration comes from the level table.
    /// </summary>
    IEnumerator Slow(StatusAilmentsInfo _info) {
        var wWait = new WaitForSeconds(_info.fDuring);
        var mob = Owner.GetComponent<MonsterBase>();
        if(mob) {
            mob.info.fRunSpeed = mob.info.fSlowModeSpeed;
        }
        
        EffectOn(_info.eType);
        yield return wWait;

        if(mob) {
            mob.info.fRunSpeed = mob.info.fDefaultModeSpeed;
        }
        EffectOff(_info.eType);
        _info.nState = 0;
        _info.procSA = null;
    }

    /// <summary>
    /// Each particle object must be a direct child with the exact name shown, because
    /// Transform.Find returns null for a missing child and reading .gameObject on null throws.
    /// Fainting and any other type leave kObj null, so nothing is shown.
    /// </summary>
    public void EffectOn(StatusAilmentsType _type) {
        GameObject kObj = null;
        switch(_type) {
            case StatusAilmentsType.StatusAilments_Burnning:
                kObj = transform.Find("SA_Burn_Effect").gameObject;
                break;
            case StatusAilmentsType.StatusAilments_Freezing:
                kObj = transform.Find("SA_Freeze_Effect").gameObject;
                break;
            case StatusAilmentsType.StatusAilments_ElectricShock:
                kObj = transform.Find("SA_Electric_Effect").gameObject;
                break;
            case StatusAilmentsType.StatusAilments_Slow:
                kObj = transform.Find("SA_Slow_Effect").gameObject;
                break;
        }

        if(null != kObj) {
            kObj.SetActive(true);
            kObj.GetComponent<ParticleSystem>().Play();
        }
    }

    /// <summary>
    /// Mirrors EffectOn, with the same child-name requirement, and stops the particles before
    /// deactivating the object.
    /// </summary>
    public void EffectOff(StatusAilmentsType _type) {
        GameObject kObj = null;
        switch(_type) {
            case StatusAilmentsType.StatusAilments_Burnning:
                kObj = transform.Find("SA_Burn_Effect").gameObject;
                break;
            case StatusAilmentsType.StatusAilments_Freezing:
                kObj = transform.Find("SA_Freeze_Effect").gameObject;
                break;
            case StatusAilmentsType.StatusAilments_ElectricShock:
                kObj = transform.Find("SA_Electric_Effect").gameObject;
                break;
            case StatusAilmentsType.StatusAilments_Slow:
                kObj = transform.Find("SA_Slow_Effect").gameObject;
                break;
        }

        if(null != kObj) {
            kObj.GetComponent<ParticleSystem>().Stop();
            kObj.SetActive(false);
        }
    }
}
