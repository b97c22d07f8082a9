/*
 * Update prompt: OK opens the store address held in strStore, and Cancel quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckUpdatePopup : Popup
{
	public string strStore = string.Empty;

	/// <summary>
	/// 싱글톤 설정
	/// </summary>
	private void Awake()
	{
		instance = this;
	}

	public void OnBtnOK()
	{
		Application.OpenURL(strStore);
	}

	public void OnBtnCancel()
	{
		Application.Quit();
	}

	public static CheckUpdatePopup instance = null;
}
