/*
 * Pools five instances of the IceBow prefab and gives their IceArrow component this controller and
 * Player; cost, level and cooldown are read from the first.
 */
using UnityEngine;

public class IceArrowCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/IceBow"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<IceArrow>().Ctrl = this;
            pool[i].GetComponent<IceArrow>().Player = Player;
        }
        cost = pool[0].GetComponent<IceArrow>().nCost;
        level = pool[0].GetComponent<IceArrow>().nLevel;
        fCoolTime = pool[0].GetComponent<IceArrow>().fCoolTime;
    }
}
