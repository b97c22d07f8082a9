/*
 * Owns a pool of skill objects for one caster and fires them in turn. Fire checks the caster's MP
 * against cost (the player through PlayerCtrl, an enemy through PvPAICtrl), allocates the next
 * pooled object round-robin, triggers a weapon glow, flags the caster as attacking and calls the
 * skill's Fire. IsUsing reports whether any pooled object is active. Release frees the skills'
 * children and then the pool itself.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SkillCtrl
{
    public GameObject Player;
    public int cost;
    public float fCoolTime;

    public ObjectPool pool = new ObjectPool();
    public int level = 1;
    public string strUsed = string.Empty;

    /// <summary>
    /// Running counter for round-robin allocation; only its remainder by pool.Count is used.
    /// </summary>
    int index = 0;

    /// <summary>
    /// Cached active flags per pool slot, sized on the first IsUsing call.
    /// </summary>
    List<bool> liUse = new List<bool>();

    public abstract void Init();

    public void Release()
    {
        if (pool != null)
        {
            for (int i = 0; i < pool.Count; i++)
            {
                if(pool.Get(i) != null)
                {
                    SkillBaseCtrl skill = pool.Get(i).GetComponent<SkillBaseCtrl>();
                    if(skill)
                        skill.Release();
                }
            }

            pool.AllFree();
        }
    }

    public void Fire()
    {
        if (pool.Count > 0)
        {
            bool bCanAtt = false;
            int type = 0;
            if (Player && Player.CompareTag("Player"))
            {
                type = 0;
                // Casting is allowed when MP covers the cost exactly or more, e.g. 5 MP with cost
                // 5 passes and 4 MP does not.
                bCanAtt = Player.GetComponent<PlayerCtrl>().info.nMP - cost >= 0 ? true : false;

            }
            else if(Player && Player.CompareTag("Enemy"))
            {
                type = 1;
                bCanAtt = Player.GetComponent<PvPAICtrl>().nMP - cost >= 0 ? true : false;
            }
            if (Player && bCanAtt)
            {
                // With 3 pooled objects, successive casts use slots 0, 1, 2, 0, and so on.
                GameObject skill = pool.Alloc(index++ % pool.Count); //다쓰면 처음부터
                if (skill)
                {
                    // The glow is looked up under Hand/Weapon by either child name, checking
                    // WeaponGlow first.
                    if (Player.transform.Find("Hand").Find("Weapon").Find("WeaponGlow"))
                    {
                        WeaponGlow A = Player.transform.Find("Hand").Find("Weapon").Find("WeaponGlow").gameObject.GetComponent<WeaponGlow>();
                        if (A.gameObject.activeInHierarchy)
                        {
                            A.Init();
                        }
                    }
                    else if (Player.transform.Find("Hand").Find("Weapon").Find("Weapon_Glow"))
                    {
                        WeaponGlow2 A = Player.transform.Find("Hand").Find("Weapon").Find("Weapon_Glow").gameObject.GetComponent<WeaponGlow2>();
                        if (A.gameObject.activeInHierarchy)
                        {
                            A.Init();
                        }
                    }
                    Player.GetComponent<PlayerCtrl>().info.bAtt = true;
                    if (type == 0)
                    {
                        Player.GetComponent<PlayerCtrl>().info.nCurrentElement = skill.GetComponent<SkillBaseCtrl>().nElem;
                        Player.GetComponent<PlayerCtrl>().bUseSkill = true;
                    }
                    else if(type == 1)
                    {

                        Player.GetComponent<PvPAICtrl>().playerctrl.bUseSkill = true;
                    }

                    // Player skills other than element 4 take their step from the saved skill
                    // state before firing, so damage ratios follow that step.
                    if (type == 0 && skill.GetComponent<SkillBaseCtrl>().nElem != 4)
                        skill.GetComponent<SkillBaseCtrl>().nStep = AppData.GetSkillState(skill.GetComponent<SkillBaseCtrl>().strName);
                    skill.GetComponent<SkillBaseCtrl>().Fire();
                }
            }
        }
    }

    public virtual bool IsUsing()
    {
        bool bUsing = false;

        // The list's length is set on the first call, so pool.Count must not grow after that.
        if(liUse.Count == 0)
        {
            for (int i = 0; i < pool.Count; i++)
            {
                liUse.Add(pool.IsActive(i));
            }
        }
        else
        {
            for (int i = 0; i < pool.Count; i++)
            {
                liUse[i] = pool.IsActive(i);
            }
        }

        bUsing = (liUse.IndexOf(true) > -1);

        return bUsing;
    }
}
