/*
 * Plays the day-dungeon defeat sequence and returns the player to the lobby. Show hides the title
 * image and result board and clears the backdrop, then starts FailAnim. FailAnim drops and bounces
 * the title, fades the backdrop to black and reveals the main button, then freezes the game with
 * bPause and a zero time scale. GoMain, wired to that button, lifts the freeze and saves. It
 * records the played day dungeon in ePrevMainMode, syncs the server for non-guest logins and loads
 * the lobby through the loading scene.
 */
using BackEnd;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DayDFailMsgPopup : Popup
{
    public GameObject imgFont;
    public GameObject FailBoard;
    public GameObject Board;

    public static DayDFailMsgPopup instance = null;

    void Awake()
    {
        instance = this;
    }

    public override void Show()
    {
        imgFont.SetActive(false);
        FailBoard.SetActive(false);
        Board.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        base.Show();
        StartCoroutine(FailAnim());
    }
    IEnumerator FailAnim()
    {
        // The loops advance on Time.deltaTime, which stays zero while the time scale is zero, so
        // the scale is restored first or the animation would never finish.
        Time.timeScale = 1f;
        Vector2 start = new Vector2(0f, 670f);
        Vector2 end = new Vector2(0f, 90f);
        Vector2 end2 = new Vector2(0f, 100f);
        imgFont.SetActive(true);
        float timer = 0f;
        float mtimer = 0.5f;

        while (timer < mtimer)
        {
            // Falls from y 670 to 90 over half a second; the next two loops bounce up to 100 in
            // 0.35 s and back down in 0.15 s.
            imgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0f;
        mtimer = 0.35f;
        while (timer < mtimer)
        {
            imgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(end, end2, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0f;
        mtimer = 0.15f;
        while (timer < mtimer)
        {
            imgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(end2, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        FailBoard.SetActive(true);
        // Lerp stops just short of t = 1, so the final position is set explicitly.
        imgFont.GetComponent<RectTransform>().anchoredPosition = end;
        Color colStart = new Color(0f, 0f, 0f, 0f);
        Color colEnd = new Color(0f, 0f, 0f, 1f);
        timer = 0f;
        mtimer = 0.15f;
        while (timer < mtimer)
        {
            Board.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        Board.GetComponent<Image>().color = colEnd;
        GameObject btnMain = FailBoard.transform.Find("btnMain").gameObject;
        btnMain.SetActive(true);

        AppData.bPause = true;
        Time.timeScale = 0f;
    }
    public void GoMain()
    {
        SoundManager.Instance.Stop("bgm_stage_01");
        AppData.Save();
        AppData.bPause = false;
        Time.timeScale = 1f;
        Close();
        if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
            AppData.ePrevMainMode = AppData.MAIN_MODE.Main_DayDungeon_gold;
        else if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
            AppData.ePrevMainMode = AppData.MAIN_MODE.Main_DayDungeon_loon;
        if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            ServerlessManager.Instance.bUsingCautionPopup = false;
            ServerlessManager.Instance.Update_To_Server_UserInfomation(null, null);
        }
        AppData.strNextScene = "roby";
        SceneManager.LoadSceneAsync("loading");
    }
}
