/*
 * Closing grants one status point and saves locally. It pushes points to the server only when
 * logged in, records the hidden_5 state as 1 regardless of login, and then runs the base close.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class HiddenBoxResultPopup : Popup
{
	public static HiddenBoxResultPopup instance = null;

	void Awake ()
	{
		instance = this;
	}
	
	public override void Close ()
	{
		AppData.nStatusPoint += 1;
		AppData.Save();

		if ( AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE ) {
			ServerlessManager.Instance.bUsingCautionPopup = false;
			ServerlessManager.Instance.Update_To_Server_UserPoints();
		}

		ObscuredString key = "hidden_5";
		ObscuredInt state = 1;
		ServerlessManager.Instance.Update_To_Server_HWIGState ( key, state );

		base.Close();
	}
}
