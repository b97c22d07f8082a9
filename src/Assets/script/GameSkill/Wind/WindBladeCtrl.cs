/*
 * Pools five WindBlade instances, assigns this controller and Player to each, and reads cost,
 * level and cooldown from the first.
 */
using UnityEngine;

public class WindBladeCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Wind/WindBlade"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<WindBlade>().Ctrl = this;
            pool[i].GetComponent<WindBlade>().Player = Player;
        }
        cost = pool[0].GetComponent<WindBlade>().nCost;
        level = pool[0].GetComponent<WindBlade>().nLevel;
        fCoolTime = pool[0].GetComponent<WindBlade>().fCoolTime;
    }
}
