/*
 * Lets the player choose social or guest login. Either path can open a caution panel whose OK
 * stores the login state and moves the title scene on. A failed social login shows the second
 * caution body; guest login shows the first.
 */
using UnityEngine;

using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class LoginPopup : Popup
{
	public static LoginPopup instance = null;
	
	public Button btnSocial;
	public Sprite[] sprSocialIcon;
	
	public TitleSceneCtrl title;
	
	public GameObject Caution;
	public GameObject[] caution_body;
	
	void Awake ()
	{
		instance = this;
		
		this.Caution.SetActive ( false );
	}
	
	public override void Show ()
	{
		this.Caution.SetActive ( false );

		this.btnSocial.image.overrideSprite = sprSocialIcon[0];

		base.Show ();
	}
	
	public void OnBtnSocial ()
	{
		// Success is judged by reading AppData.eLoginState inside the callback, not from a result
		// argument.
		SocialManager.Instance.Login( () => {
			if ( AppData.eLoginState == AppData.LOGIN_STATE.LOGIN_NONE ) {
				// 로그인 실패. 내부 저장소에서 서버에 저장된 게스트 로그인이라고 하면 게스트 계정을 삭제해버리기 때문에 프로세스 진행 불가
				this.Caution.SetActive(true);
				this.caution_body[0].SetActive(false);
				this.caution_body [1].SetActive(true);
			} else {
				this.title.AfterSocial_AndroidOrIOS();
			}
		} );
	}
	
	public void OnBtnGuest ()
	{
		AppData.eLoginState = AppData.LOGIN_STATE.LOGIN_GUEST;

		this.Caution.SetActive(true);
		this.caution_body[0].SetActive(true);
		this.caution_body[1].SetActive(false);
	}

	public void OnBtnCautionOk ()
	{
		// The state is still NONE here only when the panel came from a failed social login,
		// because guest selection already set LOGIN_GUEST.
		if ( AppData.eLoginState == AppData.LOGIN_STATE.LOGIN_NONE ) {
			IgaworksManager.Instance.FirstTimeExperience( "guest" );
		}

		ObscuredPrefs.SetInt("LoginState", (int)AppData.eLoginState);
		
		this.Close();
		this.title.NextScene();
	}
	
	public void OnBtnCautionCancel ()
	{
		this.Caution.SetActive(false);
	}
}
