/*
 * Creates five pooled IceStrike instances, each given this controller and Player, then reads the
 * skill's cost, level and cooldown from the first.
 */
using UnityEngine;

public class IceStrikeCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/IceStrike"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<IceStrike>().Ctrl = this;
            pool[i].GetComponent<IceStrike>().Player = Player;
        }
        cost = pool[0].GetComponent<IceStrike>().nCost;
        level = pool[0].GetComponent<IceStrike>().nLevel;
        fCoolTime = pool[0].GetComponent<IceStrike>().fCoolTime;
    }
}
