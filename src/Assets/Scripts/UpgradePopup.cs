/*
 * Upgrade screen. Show sets the lobby state and re-initialises every UpgradeButton. Close sends
 * the user information to the server when logged in, then returns the lobby to its main state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// 강화
public class UpgradePopup : Popup
{
	static public UpgradePopup instance = null;

	public GameObject[] btns;

	void Awake()
	{
		instance = this;
	}

	public override void Show()
	{
		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Upgrade;

		for( int i = 0; i < btns.Length; ++i )
		{
			btns[i].GetComponent<UpgradeButton>().Init();
		}

		base.Show();
	}

	public override void Close()
	{
		// Sending happens before the popup closes and only when eLoginState is above 0.
		if( AppData.eLoginState > 0 )
		{
			ServerlessManager.Instance.bUsingCautionPopup = false;
			ServerlessManager.Instance.Update_To_Server_UserInfomation();
		}
		base.Close();
		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
	}
}
