/*
 * Plays a stage-clear sequence. Show hides everything and starts ClearAnim, which slides two title
 * images in while fading them up. It then reveals the result board, its total label, up to four
 * reward icons with their own pop-in, and finally the main button. When the sequence ends the game
 * is paused with timeScale 0. GoMain saves, unpauses, records which day dungeon mode was played
 * and loads the loading scene bound for roby.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DayDClearMsgPopup : Popup {

	public static DayDClearMsgPopup instance = null;

	public GameObject ImgFont_f;
	public GameObject ImgFont_l;
	public GameObject Sparks;
	public GameObject ResultBoard;
	public GameObject[] Icons;
	public GameObject[] Counts;
	/// <summary>
	/// Slot i shows nResultCounts[i] of item nResultCodes[i]; a -1 code hides both its icon and its
	/// count.
	/// </summary>
	public int[] nResultCodes = new int[] { -1, -1, -1, -1 };
	public int[] nResultCounts = new int[4];
	

	void Awake()
	{
		instance = this;
	}

	public override void Show()
	{
		ImgFont_f.GetComponent<Image>().color = new Color(1f,1f,1f,0f);
		ImgFont_l.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
		ImgFont_f.SetActive(false);
		ImgFont_l.SetActive(false);

		ResultBoard.SetActive(false);
		Sparks.SetActive(false);
		for (int i = 0; i < Icons.Length; i++) {
			Icons[i].SetActive(false);
		}
		base.Show();
		StartCoroutine(ClearAnim());
	}

	System.Collections.IEnumerator ClearAnim()
	{
		// timeScale is forced to 1 first, since the waits and deltaTime steps below would stall if
		// the game were paused.
		Time.timeScale = 1f;
		float timer = 0f;
		float mtimer = 0.5f;
		Vector2 f_start_pos = new Vector2(-768, 208);
		Vector2 f_end_pos = new Vector2(-148, 208);
		Vector2 l_start_pos = new Vector2(777, 206);
		Vector2 l_end_pos = new Vector2(149, 206);
		Color colStart = new Color(1f, 1f, 1f, 0f);
		Color colEnd = new Color(1f, 1f, 1f, 1f);
		ImgFont_f.SetActive(true);
		ImgFont_l.SetActive(true);

		// Progress is timer/0.5, so after 0.25 s the first title sits halfway at x=-458 with half
		// opacity. The end values are set after the loop because the last frame can stop short of
		// 1.
		while (timer < mtimer) {
			ImgFont_f.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(f_start_pos, f_end_pos, timer / mtimer);
			ImgFont_l.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(l_start_pos, l_end_pos, timer / mtimer);
			ImgFont_f.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
			ImgFont_l.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}

		ImgFont_f.GetComponent<RectTransform>().anchoredPosition = f_end_pos;
		ImgFont_l.GetComponent<RectTransform>().anchoredPosition = l_end_pos;
		ImgFont_f.GetComponent<Image>().color = colEnd;
		ImgFont_l.GetComponent<Image>().color = colEnd;

		Sparks.SetActive(true);
		ResultBoard.SetActive(true);

		GameObject txtTotalItem = ResultBoard.transform.Find("txtTotalItem").gameObject;
		GameObject btnMain = ResultBoard.transform.Find("btnMain").gameObject;

		txtTotalItem.SetActive(false);
		btnMain.SetActive(false);

		yield return new WaitForSeconds(0.15f);
		txtTotalItem.SetActive(true);
		yield return new WaitForSeconds(0.15f);

		// Icons are enabled only here, after the board appears. ScaleAnim then shrinks each one
		// from 10x to 1x while fading it in over 0.15 s.
		for(int i = 0; i < 4; i++) {
			if (nResultCodes[i] != -1) {
				Icons[i].SetActive(true);
				Counts[i].SetActive(true);
				Icons[i].GetComponent<Image>().overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(nResultCodes[i].ToString());
				Counts[i].GetComponent<Text>().text = string.Format("{0}", nResultCounts[i]);
				StartCoroutine(ScaleAnim(Icons[i]));
			}
			else {
				Icons[i].SetActive(false);
				Counts[i].SetActive(false);
			}
		}

		yield return new WaitForSeconds(0.15f);	
		btnMain.SetActive(true);


		// Pausing comes last because, with timeScale 0, the earlier waits and the icon pop-in
		// would never finish; GoMain restores time.
		AppData.bPause = true;
		Time.timeScale = 0f;
	}

	public override void Close()
	{
		base.Close();
		
	}

	System.Collections.IEnumerator ScaleAnim(GameObject _ui)
	{
		float timer = 0f;
		float mtimer = 0.15f;
		Vector3 start = new Vector3(10f, 10f, 1f);
		Vector3 end = new Vector3(1f, 1f, 1f);
		Color colStart = new Color(1f, 1f, 1f, 0f);
		Color colEnd = new Color(1f, 1f, 1f, 1f);
		while (timer < mtimer) {
			_ui.GetComponent<RectTransform>().localScale = Vector3.Lerp(start, end, timer / mtimer);
			_ui.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}
		_ui.GetComponent<RectTransform>().localScale = end;
		_ui.GetComponent<Image>().color = colEnd;
	}

	public void GoMain()
	{
		SoundManager.Instance.Stop("bgm_stage_01");

		AppData.Save();
		AppData.bPause = false;
		Time.timeScale = 1f;
		this.Close();

		// Only the two day dungeon modes are copied into ePrevMainMode; any other mode leaves it
		// unchanged.
		if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold) {
			AppData.ePrevMainMode = AppData.MAIN_MODE.Main_DayDungeon_gold;
		}
		else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon) {
			AppData.ePrevMainMode = AppData.MAIN_MODE.Main_DayDungeon_loon;
		}

		if ((int)AppData.eLoginState > 0) {
			ServerlessManager.Instance.bUsingCautionPopup = false;
			ServerlessManager.Instance.Update_To_Server_UserInfomation();
		}
		AppData.strNextScene = "roby";
		SceneManager.LoadSceneAsync("loading");
	}
}
