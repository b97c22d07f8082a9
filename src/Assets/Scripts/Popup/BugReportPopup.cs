/*
 * Bug-report prompt whose nState is 0 after Awake, 1 when shown and 2 when closed. Closing saves
 * AppData, and both buttons close the popup after storing the current game time or opening a page.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using UnityEngine.SceneManagement;

public class BugReportPopup : Popup
{
	public int nState;

	/// <summary>
	/// 싱글톤 설정
	/// </summary>
	private void Awake()
	{
		instance = this;

		nState = 0;
	}

	/// <summary>
	/// 팝업창 활성화 
	/// </summary>
	public override void Show()
	{
		base.Show();

		nState = 1;
	}

	public override void Close()
	{
		nState = 2;
        AppData.Save();
        base.Close();
	}

	public void OnBtnDontViewDay()
	{
		AppData.DontBugReportView_Day = GameTime.Now;
		Close();
	}

	public void OnBtnGoCafe()
	{
		Application.OpenURL("https://community.example/board/24");
		Close();
	}

	public static BugReportPopup instance = null;
}
