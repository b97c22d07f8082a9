/*
 * Base for pooled skill objects. SkillCtrl allocates one, sets nStep and calls Fire. Subclasses
 * launch the skill and later call SkillDispose, which returns the object to Ctrl.pool. The base
 * also holds per-step damage ratios, level-chain names, and helpers for the facing rotation and
 * for checking the children in ChildPool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SkillBaseCtrl : MonoBehaviour
{
    public int nElem = 0;
    public float fCoolTime;

    public SkillCtrl Ctrl;
    public ObjectPool ChildPool;

    public GameObject Player;

    [Range(1, 10)]
    public int nLevel = 1;
    public StatusAilments.StatusAilmentsType eStatusAilmentsType = StatusAilments.StatusAilmentsType.StatusAilments_None;

    public int nStep = 1;
    public float[] DamageRatioSteps = new [] { 0f, 1f, 1f, 1f, 1f, 1f };
    public int nCost = 1;
    public string strName = string.Empty;
    public string strPrevLevelSkill = "none";
    public string strNextLevelSkill = "none";

    /// <summary>
    /// nStep is 1-based: step 1 reads index 0, which is 0 by default, and with the default six
    /// entries nStep must be 1 to 6.
    /// </summary>
    public float fDamageRatio { get { return DamageRatioSteps[nStep - 1]; } }

    public Vector2 vSkillFireDir = Vector2.zero;

    public abstract void Fire();

    public virtual void SkillDispose()
    {
        if(Ctrl != null)
            Ctrl.pool.Free(this.gameObject);

        // Skills with nElem 4 leave the player's attack flag as it is.
        if(nElem != 4 && Ctrl != null)
            Ctrl.Player.GetComponent<PlayerCtrl>().info.bAtt = false;
    }

    public Quaternion GetSkillRotation()
    {
        float fAngle = 0f;

        // Vector2.Angle is unsigned, so the sign of y picks the half-turn: (0,1) gives 90, and
        // (0,-1) gives 360 - 90 = 270.
        if (vSkillFireDir.y > 0f)
        {
            fAngle = Vector2.Angle(Vector2.right, vSkillFireDir);
        }
        else
        {
            fAngle = 360f - Vector2.Angle(Vector2.right, vSkillFireDir);
        }

        return Quaternion.Euler(0, 0, fAngle);
    }

    public abstract IEnumerator CheckDisposePoint();

    //지속타는 공격에 사용할지는 모르겠음.. ( 단순체크용 )
    public bool IsAllChildDone()
    {
        bool bResult = false;


        int nCount = 0;
        for (int i = 0; i < ChildPool.Count; i++)
        {
            if (ChildPool.Get(i).GetComponent<SkillChildBase>().bDone)
                ++nCount;
        }

        // An empty pool counts as all done. On success the flags are reset, so a second call
        // returns false until the children finish again.
        if (nCount >= ChildPool.Count)
        {
            bResult = true;
            for (int i = 0; i < ChildPool.Count; i++)
            {
                ChildPool.Get(i).GetComponent<SkillChildBase>().bDone = false;
            }
        }

        return bResult;
    }

    public virtual void Release()
    {
        if(ChildPool != null)
        {
            ChildPool.AllFree();
        }
    }
}
