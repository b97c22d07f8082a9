/*
 * Fills a five-slot pool with Accelerate instances tied to this controller and Player, and reads
 * cost, level and cooldown from the first. IsUsing is fixed at false.
 */
using UnityEngine;

public class AccelerateCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Wind/Accelerate"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<Accelerate>().Ctrl = this;
            pool[i].GetComponent<Accelerate>().Player = Player;
        }
        cost = pool[0].GetComponent<Accelerate>().nCost;
        level = pool[0].GetComponent<Accelerate>().nLevel;
        fCoolTime = pool[0].GetComponent<Accelerate>().fCoolTime;
    }
    public override bool IsUsing()
    {
        return false;
    }
}
