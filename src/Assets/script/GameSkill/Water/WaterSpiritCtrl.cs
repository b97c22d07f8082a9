/*
 * Loads five WaterSpirit instances, links each to this controller and Player, and copies cost,
 * level and cooldown from pool[0]. IsUsing always returns false for this skill.
 */
using UnityEngine;

public class WaterSpiritCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/WaterSpirit"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<WaterSpirit>().Ctrl = this;
            pool[i].GetComponent<WaterSpirit>().Player = Player;
        }
        cost = pool[0].GetComponent<WaterSpirit>().nCost;
        level = pool[0].GetComponent<WaterSpirit>().nLevel;
        fCoolTime = pool[0].GetComponent<WaterSpirit>().fCoolTime;
    }
    public override bool IsUsing()
    {
        return false;
    }
}
