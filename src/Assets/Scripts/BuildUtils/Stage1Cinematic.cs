/*
 * Plays one boss line for 3 seconds before the fight and one after, then sets
 * AppData.bBossActionBeforeBattle or bBossActionAfterBattle; nothing is frozen, so play continues
 * while each line shows.
 */
using UnityEngine;
using System.Collections;

public class Stage1Cinematic : BossCinematic
{
    public override void ActionBeforeBattle()
    {
        StartCoroutine(ABB());
    }


    public override void ActionAfterBattle()
    {
        StartCoroutine(AAB());
    }


    IEnumerator ABB()
    {

        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_GBLRoad_Ment1"), 3f);

        yield return new WaitForSeconds(3f);

        AppData.bBossActionBeforeBattle = true;
    }


    IEnumerator AAB()
    {
        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_GBLRoad_Ment3"), 3f);

        yield return new WaitForSeconds(3f);

        AppData.bBossActionAfterBattle = true;
    }
}
