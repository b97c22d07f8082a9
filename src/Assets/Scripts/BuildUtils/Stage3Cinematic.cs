/*
 * Freezes the player, the boss and every active monster, then starts ABB. ABB places the player
 * and boss, holds the camera, plays two dialogue lines and flashes StartFont, then releases
 * everyone before showing the boss HP bar again. ActionAfterBattle only plays a 3-second boss line
 * and then sets AppData.bBossActionAfterBattle. SetStopAction sets AppData.bBossStopAction every
 * time.
 */
using UnityEngine;
using System.Collections;

public class Stage3Cinematic : BossCinematic
{
    public override void SetStopAction()
    {
        AppData.bBossStopAction = true;
    }

    public override void ActionBeforeBattle()
    {
        BossHPs[0].SetActive(false);

        Player.GetComponent<PlayerCtrl>().info.nState = (int)EnumState.Right |
                                                        (int)EnumState.Freeze;
        Monsters[0].GetComponent<MonsterBase>().info.nState = -1; 

        main.Monsters.ForEach(m => {
            if(m != null && m.activeSelf)
                m.GetComponent<MonsterBase>().CancelAllState();
        });

        StartCoroutine(ABB());
    }


    public override void ActionAfterBattle()
    {
        StartCoroutine(AAB());
    }

    IEnumerator ABB()
    {
        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0f;
        Player.GetComponent<PlayerCtrl>().Freeze(true);

        // The player goes below centre at y = -2.85 with rotation 90, the boss above at y = 2.69
        // with the opposite rotation of -90.
        Player.transform.position = new Vector3(0, -2.85f, 0);
        Player.transform.rotation = Quaternion.Euler(0, 0, 90);

        Monsters[0].transform.position = new Vector3(0, 2.69f, 0);
        Monsters[0].transform.rotation = Quaternion.Euler(0, 0, -90);

        Camera.main.GetComponent<CamCtrl>().Stop(Vector3.zero, 8f);

        // The two waits add up to 3.5 seconds before the first line. The whole intro takes 2 + 1.5
        // + 1.5 + 1.5 + 1.5 + 1 = 9 seconds.
        yield return new WaitForSeconds(2f);

        yield return new WaitForSeconds(1.5f);

        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Mantisman_Ment1"), 1.5f);

        yield return new WaitForSeconds(1.5f);

        Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Mantisman_Player_Ment1"), 1.5f);

        yield return new WaitForSeconds(1.5f);

        Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f, false);

        yield return new WaitForSeconds(1.5f);

        StartFont.SetActive(true);

        StartFont.GetComponent<UIColorAction>().Play(true);

        yield return new WaitForSeconds(1f);

        StartFont.SetActive(false);

        Player.GetComponent<PlayerCtrl>().info.nState = (int)EnumState.Normal;
        Monsters[0].GetComponent<MonsterBase>().info.nState = (int)EnumState.Normal;

        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
        Player.GetComponent<PlayerCtrl>().Freeze(false);

        // Here the before-battle flag is raised before monsters resume and the HP bar returns,
        // whereas Stage10Cinematic and Stage7Cinematic raise it last.
        AppData.bBossActionBeforeBattle = true;

        main.Monsters.ForEach(m => {
            if(m != null && m.activeSelf)
                m.GetComponent<MonsterBase>().ResumeAllState();
        });

        BossHPs[0].SetActive(true);
        BossHPs[0].GetComponent<BossHP>().ReCheck();
    }


    IEnumerator AAB()
    {
        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Mantisman_Ment3"), 3f);

        yield return new WaitForSeconds(3f);

        AppData.bBossActionAfterBattle = true;
    }
}
