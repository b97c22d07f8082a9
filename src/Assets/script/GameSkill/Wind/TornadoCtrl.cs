/*
 * Creates five pooled Tornado instances wired to this controller and Player, and copies the
 * skill's cost, level and cooldown from pool[0].
 */
using UnityEngine;

public class TornadoCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Wind/Tornado"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<Tornado>().Ctrl = this;
            pool[i].GetComponent<Tornado>().Player = Player;
        }
        cost = pool[0].GetComponent<Tornado>().nCost;
        level = pool[0].GetComponent<Tornado>().nLevel;
        fCoolTime = pool[0].GetComponent<Tornado>().fCoolTime;
    }
}
