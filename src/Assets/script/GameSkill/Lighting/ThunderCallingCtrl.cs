/*
 * Loads five ThunderCalling instances into the pool, hands each this controller and the
 * already-assigned Player, and takes cost, level and cooldown from pool[0].
 */
using UnityEngine;

public class ThunderCallingCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Lighting/ThunderCalling"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<ThunderCalling>().Ctrl = this;
            pool[i].GetComponent<ThunderCalling>().Player = Player;
        }
        cost = pool[0].GetComponent<ThunderCalling>().nCost;
        level = pool[0].GetComponent<ThunderCalling>().nLevel;
        fCoolTime = pool[0].GetComponent<ThunderCalling>().fCoolTime;
    }
}
