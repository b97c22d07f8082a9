/*
 * Shows one boss line before the fight and one after, and sets the matching AppData flag once each
 * is done.
 */
using UnityEngine;
using System.Collections;

public class Stage5Cinematic : BossCinematic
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
        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Cyclops_Ment1"), 3f);

        // Only one frame passes here, so the flag is set while the 3-second line is still showing.
        yield return null;

        AppData.bBossActionBeforeBattle = true;
    }


    IEnumerator AAB()
    {
        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Cyclops_Ment3"), 3f);

        yield return new WaitForSeconds(3f);

        AppData.bBossActionAfterBattle = true;
    }
}
