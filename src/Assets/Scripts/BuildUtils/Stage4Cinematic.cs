/*
 * Chooses between two boss encounters from the last digit of AppData.nCurrentStageNum. Remainder 5
 * runs a short saw-only version and remainder 0 a two-boss version with a frozen intro. For
 * example, stage 15 takes the saw path, stage 20 the two-boss path, and stage 14 starts no
 * coroutine at all. In the two-boss path, ActionBeforeBattle freezes the player, both bosses and
 * every active monster, and ABB releases them and re-enables both HP bars. In the saw path, the
 * freeze happens after the battle instead, before AAB_OnlySaw plays the saw's exit.
 */
using UnityEngine;
using System.Collections;

public class Stage4Cinematic : BossCinematic
{
    /// <summary>
    /// Only remainder-0 stages set AppData.bBossStopAction; every other stage clears it, so a true
    /// value never carries over from an earlier stage.
    /// </summary>
    public override void SetStopAction()
    {
        if((int)AppData.nCurrentStageNum % 10 == 0)
        {
            AppData.bBossStopAction = true;
        }
        else
        {
            AppData.bBossStopAction = false;
        }        
    }

    public override void ActionBeforeBattle()
    {
        if((int)AppData.nCurrentStageNum % 10 == 5){
            StartCoroutine(ABB_OnlySaw());
        }
        else if((int)AppData.nCurrentStageNum % 10 == 0)
        {
            BossHPs[0].SetActive(false);
            BossHPs[1].SetActive(false);

            Player.GetComponent<PlayerCtrl>().info.nState = (int)EnumState.Right |
                                                            (int)EnumState.Freeze;
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0f;

            // Both bosses get -1, every bit set, until ABB sets them back to Normal.
            Monsters[0].GetComponent<MonsterBase>().info.nState = -1;
            Monsters[1].GetComponent<MonsterBase>().info.nState = -1;

            main.Monsters.ForEach(m => {
                if(m != null && m.activeSelf)
                    m.GetComponent<MonsterBase>().CancelAllState();
            });

            StartCoroutine(ABB());
        }

        

    }


    public override void ActionAfterBattle()
    {
        if((int)AppData.nCurrentStageNum % 10 == 5){
            Player.GetComponent<PlayerCtrl>().info.nState = (int)EnumState.Right |
                                                            (int)EnumState.Freeze;
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0f;

            Monsters[0].GetComponent<MonsterBase>().info.nState = -1;
            // The saw path freezes after the fight and sets bStopAction_After here; the two-boss
            // path leaves it untouched.
            bStopAction_After = true;

            main.Monsters.ForEach(m => {
                if(m != null && m.activeSelf)
                    m.GetComponent<MonsterBase>().CancelAllState();
            });
        

            StartCoroutine(AAB_OnlySaw());
        }
        else if((int)AppData.nCurrentStageNum % 10 == 0)
        {
            StartCoroutine(AAB());
        }
        
    }

    IEnumerator ABB_OnlySaw()
    {
        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Saw_Ment1"), 3f);

        yield return new WaitForSeconds(3f);

        AppData.bBossActionBeforeBattle = true;
        // Besides the usual flag, the saw-only intro also sets AppData.bCancelBoomAction.
        AppData.bCancelBoomAction = true;

    }

    IEnumerator ABB()
    {
        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0f;
        Player.GetComponent<PlayerCtrl>().Freeze(true);

        Player.transform.position = new Vector3(0, -2.85f, 0);
        Player.transform.rotation = Quaternion.Euler(0, 0, 90);

        // The two bosses sit symmetrically at x = ±2.4, y = 3, rotated -46 and -130 degrees, with
        // the player below at y = -2.85.
        Monsters[0].transform.position = new Vector3(-2.4f, 3f, 0);
        Monsters[0].transform.rotation = Quaternion.Euler(0, 0, -46);

        Monsters[1].transform.position = new Vector3(2.4f, 3f, 0);
        Monsters[1].transform.rotation = Quaternion.Euler(0, 0, -130);

        Camera.main.GetComponent<CamCtrl>().Stop(Vector3.zero, 6f);

        // Intro timing: 1.5 + 1.5 + 1.5 + 1.5 + 1 = 7 seconds before control returns.
        yield return new WaitForSeconds(1.5f);

        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Saw_Ment4"), 1.5f);    

        yield return new WaitForSeconds(1.5f);

        Monsters[1].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Hammer_Ment1"), 1.5f);  

        yield return new WaitForSeconds(1.5f);

        Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f, false);

        yield return new WaitForSeconds(1.5f);

        StartFont.SetActive(true);

        StartFont.GetComponent<UIColorAction>().Play(true);

        yield return new WaitForSeconds(1f);

        StartFont.SetActive(false);

        Player.GetComponent<PlayerCtrl>().info.nState = (int)EnumState.Normal;
        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
        Player.GetComponent<PlayerCtrl>().Freeze(false);

        Monsters[0].GetComponent<MonsterBase>().info.nState = (int)EnumState.Normal;
        Monsters[1].GetComponent<MonsterBase>().info.nState = (int)EnumState.Normal;

        main.Monsters.ForEach(m => {
            if(m != null && m.activeSelf)
                m.GetComponent<MonsterBase>().ResumeAllState();
        });

        BossHPs[0].SetActive(true);
        BossHPs[1].SetActive(true);

        BossHPs[0].GetComponent<BossHP>().ReCheck();
        BossHPs[1].GetComponent<BossHP>().ReCheck();

        AppData.bBossActionBeforeBattle = true;
    }

    IEnumerator AAB_OnlySaw()
    {
        Camera.main.GetComponent<CamCtrl>().Stop(Monsters[0].transform.position, 5f);

        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Saw_Ment2"), 1.5f);

        yield return new WaitForSeconds(1.5f);

        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Saw_Ment3"), 1.5f);
        
        // The wait is 1 second although the line lasts 1.5, so RunAway starts while the saw's line
        // is still showing.
        yield return new WaitForSeconds(1f);

        Monsters[0].GetComponent<SawCtrl>().RunAway();

        yield return new WaitForSeconds(1f);

        // After a further second, the camera switches to the player for the closing pet line.
        Camera.main.GetComponent<CamCtrl>().Stop(Player.transform.position, 10f);

        Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Pet_Ment15"), 1.5f);

        yield return new WaitForSeconds(1.5f);

    }

    IEnumerator AAB()
    {
        // Waits one frame, then sets the after-battle flag; this path has no dialogue.
        yield return null;

        AppData.bBossActionAfterBattle = true;
    }
}
