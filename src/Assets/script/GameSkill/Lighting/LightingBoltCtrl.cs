/*
 * Sets up five pooled LightingBolt instances and gives each a back-reference to this controller
 * and to Player, then reads cost, level and cooldown off instance zero.
 */
using UnityEngine;

public class LightingBoltCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Lighting/LightingBolt"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<LightingBolt>().Ctrl = this;
            pool[i].GetComponent<LightingBolt>().Player = Player;
        }
        cost = pool[0].GetComponent<LightingBolt>().nCost;
        level = pool[0].GetComponent<LightingBolt>().nLevel;
        fCoolTime = pool[0].GetComponent<LightingBolt>().fCoolTime;
    }
}
