/*
 * Loads five WindCutter instances into the pool, links each to this controller and Player, and
 * takes cost, level and cooldown from the first one.
 */
using UnityEngine;

public class WindCutterCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Wind/WindCutter"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<WindCutter>().Ctrl = this;
            pool[i].GetComponent<WindCutter>().Player = Player;
        }
        cost = pool[0].GetComponent<WindCutter>().nCost;
        level = pool[0].GetComponent<WindCutter>().nLevel;
        fCoolTime = pool[0].GetComponent<WindCutter>().fCoolTime;
    }
}
