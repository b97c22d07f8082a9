/*
 * Base for pooled child pieces of a skill. SetParentInfo wires the owner, pool, skill and
 * controller. At most one watcher coroutine then disposes the piece once it strays too far from
 * the owner or a timer runs out. Disposal waits one frame, marks bDone and frees the object to
 * Pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SkillChildBase : MonoBehaviour
{
    public GameObject Owner;
    public ObjectPool Pool;
    public SkillBaseCtrl Skill;
    public SkillCtrl Ctrl;
    public bool bDone;

    /// <summary>
    /// Single watcher slot; starting either check stops the previous one.
    /// </summary>
    Coroutine procCheck;

    public void SetParentInfo(GameObject _owner, ObjectPool _pool, SkillBaseCtrl _skill, SkillCtrl _ctrl)
    {
        Owner = _owner;
        Pool = _pool;
        Skill = _skill;
        Ctrl = _ctrl;
        bDone = false;
    }

    private void OnDisable()
    {
        if (procCheck != null)
            StopCoroutine(procCheck);
        procCheck = null;
    }
    public virtual IEnumerator ProcActionBeforeDispose()
    {
        yield return null;

        bDone = true;

        if(Pool != null)
        {
            Pool.Free(this.gameObject);
        }
    }

    public void ActionBeforeDispose()
    {
        StartCoroutine(ProcActionBeforeDispose());
    }

    public void CheckDisposeDistance(float _dist)
    {
        if (procCheck != null)
            StopCoroutine(procCheck);
        procCheck = StartCoroutine(Checker_Distance(_dist));
    }

    public void CheckDisposeTimer(float _mtimer)
    {
        if (procCheck != null)
            StopCoroutine(procCheck);

        procCheck = StartCoroutine(Checker_Timer(_mtimer));
    }

    IEnumerator Checker_Distance(float _dist)
    {
        while(true)
        {
            // Without an owner or pool, this loop keeps polling and never disposes.
            if (Owner != null && Pool != null
            && Vector2.Distance(Owner.transform.position, this.transform.position) >= _dist)
            {
                ActionBeforeDispose();
                break;
            }
            yield return null;
        }

        procCheck = null;
    }

    IEnumerator Checker_Timer(float _mtimer)
    {
        yield return new WaitForSeconds(_mtimer);
                
        // If Owner or Pool was cleared while waiting, the timer ends without disposing.
        if(Owner != null && Pool != null)
        {
            ActionBeforeDispose();
        }

        procCheck = null;
    }
}
