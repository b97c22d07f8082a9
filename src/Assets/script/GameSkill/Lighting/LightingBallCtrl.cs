/*
 * Prepares the LightingBall skill. It fills the pool with five prefab instances, links each to
 * this controller and the player, and copies cost, level and cooldown from the first.
 */
using UnityEngine;

public class LightingBallCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Lighting/LightingBall"), null);
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<LightingBall>().Ctrl = this;
            pool[i].GetComponent<LightingBall>().Player = Player;
        }
        cost = pool[0].GetComponent<LightingBall>().nCost;
        level = pool[0].GetComponent<LightingBall>().nLevel;
        fCoolTime = pool[0].GetComponent<LightingBall>().fCoolTime;
    }
}
