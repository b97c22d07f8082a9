/*
 * Pools five WaterBoom instances, sets this controller and Player on each, and takes cost, level
 * and cooldown from the first one.
 */
using UnityEngine;

public class WaterBoomCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/WaterBoom"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<WaterBoom>().Ctrl = this;
            pool[i].GetComponent<WaterBoom>().Player = Player;
        }
        cost = pool[0].GetComponent<WaterBoom>().nCost;
        level = pool[0].GetComponent<WaterBoom>().nLevel;
        fCoolTime = pool[0].GetComponent<WaterBoom>().fCoolTime;
    }
}
