/*
 * Pools five AirGun instances, gives each this controller and Player, and copies cost, level and
 * cooldown from the first.
 */
using UnityEngine;

public class AirGunCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Wind/AirGun"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<AirGun>().Ctrl = this;
            pool[i].GetComponent<AirGun>().Player = Player;
        }
        cost = pool[0].GetComponent<AirGun>().nCost;
        level = pool[0].GetComponent<AirGun>().nLevel;
        fCoolTime = pool[0].GetComponent<AirGun>().fCoolTime;
    }
}
