/*
 * Plays the end-of-fight banner for a world boss run and offers the follow-up actions. Result must
 * be set before Show, since it picks the banner and line sprites and Show branches on it. A value
 * of 0 starts FailAnim, 1 starts ClearAnim, and any other value shows the popup without animating.
 * Both animations reveal the banner, grow the box to full height, stagger in their board's
 * children and finally pause the game through AppData.bPause and a zero timeScale. When GoMain,
 * ReStart or Next proceed, they undo that pause, save, update the server when logged in, set
 * AppData.strNextScene and load the "loading" scene.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WorldBossResultMsgPopup : Popup
{
	public static WorldBossResultMsgPopup instance = null;

	/// <summary>
	/// Indexed by Result, so both arrays need an entry for every result value used.
	/// </summary>
	public Sprite[] sprFont;

	public Sprite[] sprLine;

	public GameObject Box;

	public GameObject ImgFont;

	public GameObject ResultBoard;

	public GameObject FailBoard;

	public List<GameObject> Lines = new List<GameObject>();

	/// <summary>
	/// When true, ClearAnim also slides in the record badge; every button handler resets it to
	/// false.
	/// </summary>
	public bool bNewRec;

	private int nRet;


	public int Result
	{
		get
		{
			return nRet;
		}
		// Swaps the sprites immediately; a value past the end of sprFont or sprLine throws
		// IndexOutOfRangeException.
		set
		{
			nRet = value;
			ImgFont.GetComponent<Image>().overrideSprite = sprFont[nRet];
			Lines.ForEach(delegate(GameObject obj)
			{
				obj.GetComponent<Image>().overrideSprite = sprLine[nRet];
			});
		}
	}

	private void Awake()
	{
		instance = this;
	}

	public override void Show()
	{
		AppData.bClearProc = true;
		// Resets the banner to its starting layout so a second Show animates from the same state.
		ImgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		Box.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, 180f);
		Lines.ForEach(delegate(GameObject obj)
		{
			obj.SetActive(true);
		});
		ResultBoard.SetActive(value: false);
		FailBoard.SetActive(value: false);
		base.Show();
		if (nRet == 0)
		{
			StartCoroutine(FailAnim());
		}
		else if (nRet == 1)
		{
			StartCoroutine(ClearAnim());
		}
	}

	private IEnumerator FailAnim()
	{
		// WaitForSeconds and Time.deltaTime follow the time scale, so it is set back to 1 first;
		// under a zero scale the waits and the grow loop would never advance.
		Time.timeScale = 1f;
		ImgFont.SetActive(value: false);
		Box.SetActive(value: false);
		Lines.ForEach(delegate(GameObject obj)
		{
			obj.SetActive(value: false);
		});
		yield return new WaitForSeconds(0.25f);
		ImgFont.SetActive(value: true);
		Box.SetActive(value: true);
		Lines.ForEach(delegate(GameObject obj)
		{
			obj.SetActive(value: true);
		});
		yield return new WaitForSeconds(2f);
		Lines.ForEach(delegate(GameObject obj)
		{
			obj.SetActive(value: false);
		});
		float timer = 0f;
		float mtimer = 0.15f;
		while (timer < mtimer)
		{
			// Grows the box height from 180 to 720 and lifts the text to y 124 over 0.15 seconds;
			// e.g. 0.075 seconds in, the height is 450.
			Box.GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(new Vector2(1280f, 180f), new Vector2(1280f, 720f), timer / mtimer);
			ImgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(new Vector2(0f, 0f), new Vector2(0f, 124f), timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}
		// The loop exits before the ratio reaches 1, so the final size and position are set
		// exactly here.
		Box.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, 720f);
		ImgFont.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 124f);
		yield return new WaitForSeconds(0.15f);
		FailBoard.SetActive(value: true);
		GameObject btnMain = FailBoard.transform.Find("btnMain").gameObject;
		GameObject btnReStart = FailBoard.transform.Find("btnReStart").gameObject;
		GameObject btnAD = FailBoard.transform.Find("btnAD").gameObject;
		btnMain.SetActive(value: false);
		btnReStart.SetActive(value: false);
		btnAD.SetActive(value: false);
		yield return new WaitForSeconds(0.15f);
		btnMain.SetActive(value: true);
		btnReStart.SetActive(value: true);
		btnAD.SetActive(value: true);
		// Pausing comes last, one frame after the buttons are shown, since any later wait would
		// stall at a zero time scale.
		yield return null;
		AppData.bPause = true;
		Time.timeScale = 0f;
	}

	private IEnumerator ClearAnim()
	{
		Time.timeScale = 1f;
		ImgFont.SetActive(value: false);
		Box.SetActive(value: false);
		Lines.ForEach(delegate(GameObject obj)
		{
			obj.SetActive(value: false);
		});
		yield return new WaitForSeconds(0.25f);
		ImgFont.SetActive(value: true);
		Box.SetActive(value: true);
		Lines.ForEach(delegate(GameObject obj)
		{
			obj.SetActive(value: true);
		});
		yield return new WaitForSeconds(2f);
		Lines.ForEach(delegate(GameObject obj)
		{
			obj.SetActive(value: false);
		});
		float timer = 0f;
		float mtimer = 0.15f;
		while (timer < mtimer)
		{
			Box.GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(new Vector2(1280f, 180f), new Vector2(1280f, 720f), timer / mtimer);
			// Same growth as in FailAnim, but the text rises to y 260 to leave room for the result
			// board.
			ImgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(new Vector2(0f, 0f), new Vector2(0f, 260f), timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}
		Box.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, 720f);
		ImgFont.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 260f);
		yield return new WaitForSeconds(0.1f);
		ResultBoard.SetActive(value: true);
		GameObject txtPlayTime = ResultBoard.transform.Find("txtPlayTime").gameObject;
		GameObject line = ResultBoard.transform.Find("line").gameObject;
		GameObject txtTotalItem = ResultBoard.transform.Find("txtTotalItem").gameObject;
		GameObject btnMain = ResultBoard.transform.Find("btnMain").gameObject;
		GameObject btnReStart = ResultBoard.transform.Find("btnReStart").gameObject;
		GameObject btnNext = ResultBoard.transform.Find("btnNext").gameObject;
		GameObject imgREC = ResultBoard.transform.Find("imgREC").gameObject;
		txtPlayTime.SetActive(value: false);
		line.SetActive(value: false);
		txtTotalItem.SetActive(value: false);
		btnMain.SetActive(value: false);
		btnReStart.SetActive(value: false);
		btnNext.SetActive(value: false);
		imgREC.SetActive(value: false);
		yield return new WaitForSeconds(0.15f);
		// TimeAnim and RecAnim run as separate coroutines, so the line, item count and buttons
		// keep their own 0.15-second steps in the meantime.
		StartCoroutine(TimeAnim(txtPlayTime));
		if (bNewRec)
		{
			StartCoroutine(RecAnim(imgREC));
		}
		yield return new WaitForSeconds(0.15f);
		line.SetActive(value: true);
		yield return new WaitForSeconds(0.15f);
		txtTotalItem.SetActive(value: true);
		yield return new WaitForSeconds(0.15f);
		btnMain.SetActive(value: true);
		btnReStart.SetActive(value: true);
		btnNext.SetActive(value: true);
		yield return null;
		AppData.bPause = true;
		Time.timeScale = 0f;
	}

	private IEnumerator TimeAnim(GameObject _time)
	{
		WorldBossSceneCtrl main = GameObject.Find("WorldBossScene").GetComponent<WorldBossSceneCtrl>();
		float timer = 0f;
		float mtimer = 0.15f;
		float start = 0f;
		// Elapsed play time is taken as fMaxTimer minus fCurrentTimer from the scene object named
		// "WorldBossScene".
		float end = main.fMaxTimer - main.fCurrentTimer;
		float m = 0f;
		float s = 0f;
		_time.SetActive(value: true);
		while (timer < mtimer)
		{
			float curr = Mathf.Lerp(start, end, timer / mtimer);
			// Splits seconds into minutes and seconds, e.g. 125.7 gives 2.095 and 5.7, shown as
			// 02:05 after the int casts.
			m = curr / 60f;
			s = curr % 60f;
			_time.GetComponent<Text>().text = $"게임 플레이 시간 : {(int)m:00}:{(int)s:00}";
			yield return null;
			timer += Time.deltaTime;
		}
		yield return null;
		// The final text uses the exact elapsed value, since the loop stops short of it.
		m = end / 60f;
		s = end % 60f;
		_time.GetComponent<Text>().text = $"게임 플레이 시간 : {(int)m:00}:{(int)s:00}";
	}

	private IEnumerator RecAnim(GameObject _REC)
	{
		_REC.SetActive(value: true);
		Vector2 start = new Vector2(1500f, 181.2f);
		Vector2 end = new Vector2(100f, 181.2f);
		float timer = 0f;
		float mtimer = 0.15f;
		while (timer < mtimer)
		{
			_REC.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(start, end, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}
		_REC.GetComponent<RectTransform>().anchoredPosition = end;
	}

	public void GoMain()
	{
		bNewRec = false;
		// Saving and restoring time come before Close and the scene load; strNextScene is set
		// before the loading scene is requested.
		AppData.Save();
		AppData.bPause = false;
		Time.timeScale = 1f;
		Close();
		if ((int)AppData.eLoginState > 0)
		{
			ServerlessManager.Instance.Update_In_Server_UserInfomation(null, null);
		}
		AppData.strNextScene = "roby";
		SceneManager.LoadSceneAsync("loading");
	}

	public void ReStart()
	{
		bNewRec = false;
		// Restarting requires a ready reward video; if none is ready, nothing happens and the game
		// stays paused.
		if (UnityAdsManager.Instance.IsReady((string)AppData.strUnityAds_RewardVideo))
		{
			// The restart work runs in this callback, which is assigned before the video is shown.
			UnityAdsManager.Instance.procAfterResult = delegate
			{
				if (nRet == 1)
				{
					// After a clear, stages below 100 step back by one with a floor of 1, and
					// stages from 100 up stay as they are, e.g. 5 becomes 4, 1 stays 1 and 150
					// stays 150.
					AppData.nCurrentStageNum = (ObscuredInt)((((int)AppData.nCurrentStageNum < 100) ? Mathf.Max(1, (int)AppData.nCurrentStageNum - 1) : Mathf.Max(1, (int)AppData.nCurrentStageNum)));
				}
				AppData.Save();
				AppData.bPause = false;
				Time.timeScale = 1f;
				Close();
				if ((int)AppData.eLoginState > 0)
				{
					ServerlessManager.Instance.Update_In_Server_UserInfomation(null, null);
				}
				AppData.strNextScene = "worldboss";
				SceneManager.LoadSceneAsync("loading");
			};
			UnityAdsManager.Instance.Show((string)AppData.strUnityAds_RewardVideo);
		}
	}

	public void Next()
	{
		bNewRec = false;
		// Only a cleared run moves on; after a fail, the button does nothing beyond resetting
		// bNewRec.
		if (nRet == 1)
		{
			AppData.Save();
			AppData.bPause = false;
			Time.timeScale = 1f;
			Close();
			if ((int)AppData.eLoginState > 0)
			{
				ServerlessManager.Instance.Update_In_Server_UserInfomation(null, null);
			}
			AppData.strNextScene = "worldboss";
			SceneManager.LoadSceneAsync("loading");
		}
	}
}
