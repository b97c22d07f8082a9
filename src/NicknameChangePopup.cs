/*
 * Validates the typed nickname in stages, each run only if the previous one passed: 2 to 12
 * characters, no punctuation or whitespace, then the BadWords check. A passing name goes to the
 * server duplicate check when logged in. Otherwise the local result goes straight to the change
 * caution popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class NicknameChangePopup : Popup {

	public static NicknameChangePopup instance = null;

	public InputField iptNick;

	void Awake () {
		instance = this;
	}

	public override void Show ()
	{
		base.Show();
	}
	
	public void OnBtnCreate ()
	{
		string nick = iptNick.text;
		int state = 1;
		
		if ( !( 2 <= nick.Length && nick.Length <= 12 ) ) state = 0;

		if ( state == 1 ) {
			if ( nick.Count ( c => char.IsPunctuation(c) || char.IsWhiteSpace(c) == true ) != 0 )
				state = 0;
		}

		if ( state == 1 ) { 
			if ( BadWords.IsBad( nick ) )
				state = 0;
			else
				state = 1;
		}
		
		if ( state == 1 && AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE ) {
			// 서버 닉네임 중복확인 하기
			ServerlessManager.Instance.Check_To_Server_DuplicateNickname( nick, ( bool check ) => {
				// The server returns true when the name is taken, which gives state 2; false gives
				// 1.
				state = check ? 2 : 1;
				NicknameChangeCautionPopup.instance.nState = state;
				NicknameChangeCautionPopup.instance.strNick = nick;
				NicknameChangeCautionPopup.instance.Show();
			});
		}
		else {
			// 사용자 정보를 기반으로 필터
			NicknameChangeCautionPopup.instance.nState = state;
			NicknameChangeCautionPopup.instance.strNick = nick;
			NicknameChangeCautionPopup.instance.Show();
		}
	}
}
