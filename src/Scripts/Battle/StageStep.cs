/*
 * Shows one numbered stage entry in the stage list, locked or cleared by its saved state, and
 * loads the stage when it is tapped. PlayStage saves the chosen stage and the next scene, then
 * LoadStageScene loads the loading scene in the background and holds its activation until a black
 * fade finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class StageStep : MonoBehaviour {
  public GameObject Lock;
  public Text txtStage;
  public GameObject Clear;

  public int nStage;

  GameObject effect;
  AsyncOperation async_op = null;

	public void Init(int _stage, int _step) {
    // Ten steps per stage, so stage 2 step 3 gives stage number 13. A saved state of 0 shows the
    // lock and 2 shows the clear mark.
    nStage = (_stage - 1) * 10 + _step;
    int state = AppData.GetStageState(nStage);
    Lock.SetActive(state == 0);
    Clear.SetActive(state == 2);

    txtStage.text = string.Format("{0}-{1}", _stage, _step);
    effect = GameObject.Find("MainCanvas").transform.Find("imgLoading").gameObject;
	}

  public void PlayStage() {
    // This runs only for an unlocked stage, while no load is in progress and no other entry in the
    // popup has been picked, so a double tap starts a single load.
    if(AppData.GetStageState(nStage) > 0 && async_op == null && !StageStepPopup.instance.bSelect) {
      StageStepPopup.instance.bSelect = true;
      float _dur = 1f;
      AppData.nCurrentStageNum = nStage;
      AppData.strNextScene = "main";
      AppData.Save();

      SoundManager.Instance.Stop("bgm_stage_choice_01");
      SoundManager.Instance.Play("sfx_game_in_01");

      AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_None;
      AppData.ePrevMainMode = AppData.MAIN_MODE.Main_Lobby;
      StartCoroutine(LoadStageScene(_dur));
    }
  }

  IEnumerator LoadStageScene(float _dur) {
    float timer = 0f;
    float speed = 90f;
    float mtimer = 90;
    async_op = SceneManager.LoadSceneAsync("loading");
    async_op.allowSceneActivation = false;
    effect.SetActive(true);
    // The timer gains 90 per second and the loop ends at 90, so the fade takes about one second.
    // Alpha is sin(timer°), which rises from 0 to 1.
    while(timer < mtimer){
      yield return null;
      timer += Time.deltaTime * speed;
      effect.GetComponent<Image>().color = new Color(0f, 0f, 0f, Mathf.Sin(timer * Mathf.Deg2Rad));
    }
    
    async_op.allowSceneActivation = true;
  }
}
