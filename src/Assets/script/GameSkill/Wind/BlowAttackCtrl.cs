/*
 * Sets up five BlowAttack instances in the pool, each pointed at this controller and Player, then
 * takes cost, level and cooldown from instance zero.
 */
using UnityEngine;

public class BlowAttackCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Wind/BlowAttack"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<BlowAttack>().Ctrl = this;
            pool[i].GetComponent<BlowAttack>().Player = Player;
        }
        cost = pool[0].GetComponent<BlowAttack>().nCost;
        level = pool[0].GetComponent<BlowAttack>().nLevel;
        fCoolTime = pool[0].GetComponent<BlowAttack>().fCoolTime;
    }
}
