/*
 * Pools five Blizard instances, points each at this controller and Player, and copies the skill's
 * cost, level and cooldown from the first one.
 */
using UnityEngine;

public class BlizardCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/Blizard"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<Blizard>().Ctrl = this;
            pool[i].GetComponent<Blizard>().Player = Player;
        }
        cost = pool[0].GetComponent<Blizard>().nCost;
        level = pool[0].GetComponent<Blizard>().nLevel;
        fCoolTime = pool[0].GetComponent<Blizard>().fCoolTime;
    }
}
