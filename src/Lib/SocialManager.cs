/*
 * Wraps Google Play Games sign-in: Init activates the platform, and Login then authenticates it.
 * Login records the result in AppData and persists it with ObscuredPrefs.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using CodeStage.AntiCheat.ObscuredTypes;

public class SocialManager : MonoBehaviour
{
	public static SocialManager Instance = null;

	private bool bLoging = false;

	public bool bLogin { get { return Social.localUser.authenticated; } }

	// Use this for initialization
	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void Init()
	{
		PlayGamesPlatform.DebugLogEnabled = false;
		PlayGamesPlatform.Activate();
	}

	/// <summary>
	/// bLoging blocks a second request while one is pending, and the call returns at once if
	/// already signed in. On failure strSocialID keeps its previous value, which is still saved.
	/// The callback runs on success and on failure.
	/// </summary>
	public void Login(Action _afterlogin)
	{
		if (bLogin || bLoging) { return; }
		bLoging = true;

		Social.localUser.Authenticate((bool state) =>
		{
			bLoging = false;

			if (state == true)
			{
				AppData.eLoginState = AppData.LOGIN_STATE.LOGIN_ANDROID; // 구글 플레이 로그인 상태
				AppData.strSocialID = Social.localUser.id;
			}
			else
			{
				AppData.eLoginState = AppData.LOGIN_STATE.LOGIN_GUEST; // 비 로그인 상태
			}

			ObscuredPrefs.SetString("SocialID", AppData.strSocialID);
			ObscuredPrefs.SetInt("LoginState", (int)AppData.eLoginState);

			if ( _afterlogin != null ) { _afterlogin(); }
		});
	}

	/// <summary>
	/// Saves the guest state but leaves the stored SocialID as it was.
	/// </summary>
	public void Logout()
	{
		PlayGamesPlatform.Instance.SignOut();
		AppData.eLoginState = AppData.LOGIN_STATE.LOGIN_GUEST;
		ObscuredPrefs.SetInt("LoginState", (int)AppData.eLoginState);
	}

}
