/*
 * Builds a five-instance FrostField pool and links each instance back to this controller and
 * Player. It then takes cost, level and cooldown from the first, so the pool must not be empty.
 */
using Coffee.UIEffects;
using UnityEngine;

public class FrostFieldCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/FrostField"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<FrostField>().Ctrl = this;
            pool[i].GetComponent<FrostField>().Player = Player;
        }
        cost = pool[0].GetComponent<FrostField>().nCost;
        level = pool[0].GetComponent<FrostField>().nLevel;
        fCoolTime = pool[0].GetComponent<FrostField>().fCoolTime;
    }
}
