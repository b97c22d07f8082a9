/*
 * Pause menu for the main scene. Show silences the current mode's music, plays a pause sound, sets
 * AppData.bPause and freezes time, while Close restores the music. Resume, Restart and GoMain
 * unfreeze time before closing, and the last two then load the main or roby scene asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

public class PausePopup : Popup
{
    public static PausePopup instance = null;
    public MainSceneCtrl main;
    // Use this for initialization
    void Awake()
    {
        instance = this;
    }

    public override void Show()
    {
        // Stage mode music comes from main.strBGM, both day dungeon modes use one fixed track, and
        // other modes keep their music playing.
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
        {
            SoundManager.Instance.Stop(main.strBGM);           
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
        {
            SoundManager.Instance.Stop("bgm_stage_01");
        }
        SoundManager.Instance.Play("sfx_stage_paused_01");
        base.Show();

        AppData.bPause = true;
        
        // A time scale of 0 stops time-scaled updates, such as movement driven by Time.deltaTime,
        // until it is set back to 1.
        Time.timeScale = 0f;
    }

    public override void Close()
    {
        // Close restores the music but leaves bPause and timeScale alone; callers reset them
        // first.
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
        {
            SoundManager.Instance.Play(main.strBGM);
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
        {            
            SoundManager.Instance.Play("bgm_stage_01");
        }
        SoundManager.Instance.Stop("sfx_stage_paused_01");

        base.Close();
    }

    public void Resume()
    {
        AppData.bPause = false;
        Time.timeScale = 1.0f;        
        Close();
    }

    public void Restart()
    {
        AppData.bPause = false;
        Time.timeScale = 1.0f;
        Close();

        // Close has just restarted the music, so it is stopped again before the scene changes.
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
        {
            SoundManager.Instance.Stop(main.strBGM);
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
        {
            SoundManager.Instance.Stop("bgm_stage_01");
        }

        SceneManager.LoadSceneAsync("main");
    }

    public void GoMain()
    {
        // Sets the stored base volume of this sound effect and reapplies effect volumes before the
        // roby scene loads.
        SoundManager.Instance.SetOriginalVolume("sfx_mon_die_01", 0.65f);
        SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshSFXVolum();
        AppData.bPause = false;
        Time.timeScale = 1.0f;
        Close();

        if (AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
        {
            SoundManager.Instance.Stop(main.strBGM);
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
        {
            SoundManager.Instance.Stop("bgm_stage_01");
        }

        SceneManager.LoadSceneAsync("roby");
    }
}
