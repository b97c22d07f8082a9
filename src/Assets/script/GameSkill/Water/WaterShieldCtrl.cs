/*
 * Pools five WaterShield instances, wires each to this controller and Player, and copies cost,
 * level and cooldown from the first. IsUsing is overridden to report false whatever the pool
 * holds.
 */
using UnityEngine;

public class WaterShieldCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/WaterShield"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<WaterShield>().Ctrl = this;
            pool[i].GetComponent<WaterShield>().Player = Player;
        }
        cost = pool[0].GetComponent<WaterShield>().nCost;
        level = pool[0].GetComponent<WaterShield>().nLevel;
        fCoolTime = pool[0].GetComponent<WaterShield>().fCoolTime;
    }
    public override bool IsUsing()
    {
        return false;
    }
}
