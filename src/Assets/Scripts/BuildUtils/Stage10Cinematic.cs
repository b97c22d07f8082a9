/*
 * Runs this boss's opening and closing cutscenes on top of BossCinematic. ActionBeforeBattle hides
 * the boss HP bar and freezes the player, the boss and every active monster. It then starts ABB,
 * which places the player and frames the camera, plays dialogue only when AppData.bBossAction is
 * true, flashes StartFont and lowers the wall. ABB then releases everyone before setting
 * AppData.bBossActionBeforeBattle. ActionAfterBattle starts AAB, which plays closing dialogue
 * under the same condition and then sets AppData.bBossActionAfterBattle.
 */
using UnityEngine;
using System.Collections;

public class Stage10Cinematic : BossCinematic
{
    /// <summary>
    /// Sets the shared AppData.bBossStopAction flag unconditionally for this stage.
    /// </summary>
    public override void SetStopAction()
    {
        AppData.bBossStopAction = true;
    }

    public override void ActionBeforeBattle()
    {
        // Set before the coroutine starts, so it is already true while the opening sequence runs.
        bStopAction_After = true;

        BossHPs[0].SetActive(false);

        // Combines the Right and Freeze flags with bitwise OR; ABB later replaces the whole value
        // with Normal.
        Player.GetComponent<PlayerCtrl>().info.nState = (int)EnumState.Right |
                                                        (int)EnumState.Freeze;
        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0f;

        // -1 sets every bit of the int state; ABB restores the boss to Normal once the intro ends.
        Monsters[0].GetComponent<MonsterBase>().info.nState = -1;      

        // Null and inactive entries are skipped, so GetComponent is only called on existing,
        // active objects.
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

        // The first DontAreas entry is the object shifted down once the intro finishes.
        GameObject wall = builder.DontAreas.Get(0);

        // Both branches share the same setup and release; only the dialogue and camera timing
        // differ. With dialogue, control returns after 2 + 5×1.5 + 1.5 + 1 = 12 seconds; without
        // it, after 2 + 1.5 + 1 = 4.5 seconds.
        if ((bool)AppData.bBossAction == true)
        {

            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0f;
            Player.GetComponent<PlayerCtrl>().Freeze(true);

            Player.transform.position = new Vector3(0, 0, 0);
            Player.transform.rotation = Quaternion.Euler(0, 0, 90);

            Camera.main.GetComponent<CamCtrl>().Stop(new Vector2(0, 2), 11f);

            yield return new WaitForSeconds(2f);

            Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Player_Ment1"), 1.5f);

            yield return new WaitForSeconds(1.5f);

            Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Ment1"), 1.5f);

            yield return new WaitForSeconds(1.5f);

            Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Ment2"), 1.5f);

            yield return new WaitForSeconds(1.5f);

            Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Player_Ment2"), 1.5f);

            yield return new WaitForSeconds(1.5f);

            Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Ment3"), 1.5f);

            yield return new WaitForSeconds(1.5f);

            // The pan takes 1.5 seconds, matching the following wait, so StartFont appears only
            // after the camera move has had its full time.
            Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f, false);

            yield return new WaitForSeconds(1.5f);

            StartFont.SetActive(true);

            StartFont.GetComponent<UIColorAction>().Play(true);

            yield return new WaitForSeconds(1f);

            StartFont.SetActive(false);

            Vector2 start = wall.transform.position;

            // Moves the wall 6 units down in world Y, e.g. from y = 4 to y = -2.
            wall.transform.position += new Vector3(0, -6, 0);

            // Release order: player state, then speed from fDefaultModeSpeed and unfreeze, then
            // the boss, then all active monsters, then the HP bar. This undoes each freeze from
            // ActionBeforeBattle.
            Player.GetComponent<PlayerCtrl>().info.nState = (int)EnumState.Normal;
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
            Player.GetComponent<PlayerCtrl>().Freeze(false);

            Monsters[0].GetComponent<MonsterBase>().info.nState = (int)EnumState.Normal;

            main.Monsters.ForEach(m => {
                if (m != null && m.activeSelf)
                    m.GetComponent<MonsterBase>().ResumeAllState();
            });

            BossHPs[0].SetActive(true);
            BossHPs[0].GetComponent<BossHP>().ReCheck();


            // Raised last, so the flag turns true only after everything is restored.
            AppData.bBossActionBeforeBattle = true;
        }
        else
        {
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0f;
            Player.GetComponent<PlayerCtrl>().Freeze(true);

            Player.transform.position = new Vector3(0, 0, 0);
            Player.transform.rotation = Quaternion.Euler(0, 0, 90);

            Camera.main.GetComponent<CamCtrl>().Stop(new Vector2(0, 2), 3.5f);

            yield return new WaitForSeconds(2f);

            Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f, false);

            yield return new WaitForSeconds(1.5f);

            StartFont.SetActive(true);

            StartFont.GetComponent<UIColorAction>().Play(true);

            yield return new WaitForSeconds(1f);

            StartFont.SetActive(false);

            Vector2 start = wall.transform.position;

            wall.transform.position += new Vector3(0, -6, 0);

            Player.GetComponent<PlayerCtrl>().info.nState = (int)EnumState.Normal;
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
            Player.GetComponent<PlayerCtrl>().Freeze(false);

            Monsters[0].GetComponent<MonsterBase>().info.nState = (int)EnumState.Normal;

            main.Monsters.ForEach(m => {
                if (m != null && m.activeSelf)
                    m.GetComponent<MonsterBase>().ResumeAllState();
            });

            BossHPs[0].SetActive(true);
            BossHPs[0].GetComponent<BossHP>().ReCheck();

            AppData.bBossActionBeforeBattle = true;
        }
    }


    /// <summary>
    /// With dialogue, this is a 1.5 s pan to dragon_focus, then three 2.5 s waits and a final 2.5 s
    /// player line, 11.5 seconds in total; otherwise it is a single 1-second wait. Either way the
    /// after-battle flag is set once at the end.
    /// </summary>
    IEnumerator AAB()
    {

        if ((bool)AppData.bBossAction == true)
        {

            Player.transform.position = new Vector3(0, 0, 0);
            Player.transform.rotation = Quaternion.Euler(0, 0, 90);

            Camera.main.GetComponent<CamCtrl>().Stop(Player.transform.position, 0.5f);

            // Assigning a Vector3 to a Vector2 keeps only x and y, so the focus point is (0,
            // -2.77).
            Vector2 dragon_focus = new Vector3(0, -2.77f, 0);

            Camera.main.GetComponent<CamCtrl>().MoveTo(dragon_focus, 1.5f, true);

            yield return new WaitForSeconds(1.5f);

            Camera.main.GetComponent<CamCtrl>().Stop(dragon_focus, 2.5f);

            Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Ment4"), 1.5f);

            yield return new WaitForSeconds(2.5f);

            Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Player_Ment3"), 1.5f);

            yield return new WaitForSeconds(2.5f);

            Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Ment5"), 2.5f);

            yield return new WaitForSeconds(2.5f);

            Camera.main.GetComponent<CamCtrl>().Stop(Player.transform.position, 2.5f);

            Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Player_Ment4"), 1.5f);

            yield return new WaitForSeconds(2.5f);

        }
        else
        {
            yield return new WaitForSeconds(1f);
        }

        AppData.bBossActionAfterBattle = true;
    }
}
