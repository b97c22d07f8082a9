/*
 * Runs the startup logo scene. On wake it caps the frame rate and keeps the screen on. On start it
 * sets up shared singletons and saved data, then registers one purchase handler per store product
 * id in InAppManager.Instance.liBuyFuncs. Each handler adds its goods to the static AppData
 * counters, records the buy through CustomFlagUser or IgaworksManager, saves locally, and pushes
 * the change to the server only when the login state is not LOGIN_NONE. After registration the
 * LogoProc coroutine fades the logo in and out over about two seconds and loads the title scene,
 * while OnApplicationPause ends and restarts analytics sessions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;


public class LogoSceneCtrl : MonoBehaviour
{
	/// <summary>
	/// Image whose alpha LogoProc animates. It has to be assigned in the Inspector, since LogoProc
	/// reads imgLogo.color at its start and a missing reference throws there.
	/// </summary>
	public Image imgLogo;

	/// <summary>
	/// Greatest common divisor by Euclid's recursion: GCD(12, 8) calls GCD(8, 4), then GCD(4, 0),
	/// which returns 4. When _b is zero or negative the recursion stops and _a is returned
	/// unchanged, so GCD(7, 0) is 7.
	/// </summary>
	public int GCD(int _a, int _b)
	{
		if (_b > 0)
			return GCD(_b, _a % _b);
		else
			return _a;
	}

	void Awake()
	{
		// Caps rendering at 30 frames per second. LogoProc scales its timer by Time.deltaTime, so
		// the fade lasts the same real time at any frame rate.
		Application.targetFrameRate = 30;
		// Keeps the device screen from dimming or locking. This setting is global and stays in
		// effect after the scene changes unless other code resets it.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void Start ()
	{
		SocialManager.Instance.Init();

		// Loads static AppData state before any handler is registered. The purchase handlers below
		// add to these same static counters and call AppData.Save.
		AppData.InitData();
		// Each CustomFlagUser Init_ call runs before Load, so the counters are set up first and
		// then read back from storage.
		CustomFlagUser.Instance.Init_Common();
		CustomFlagUser.Instance.Init_Retention_Common();		// 리텐션 카운팅
		CustomFlagUser.Instance.Init_Retention_Stage();
		CustomFlagUser.Instance.Init_Retention_Buy();
		CustomFlagUser.Instance.Init_Retention_AD();
		CustomFlagUser.Instance.Load();
		CustomADDateUser.Instance.Init();							// 전면광고 시간
		// Load follows Init here too, in the same order as for CustomFlagUser.
		CustomADDateUser.Instance.Load();

		// Registers the handler for this product id. It plays the buy sound and adds 20 rubies. It
		// then counts the buy twice, once as a general counter and once as a buy counter, and
		// saves. Finally it syncs currency to the server and shows a message, each gated below.
		// The ruby and skill rune handlers all follow this sequence and change only the amount,
		// the counter key and the message key.
		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.ruby20",       
			delegate ()
			{        
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.nRuby += 20;
				CustomFlagUser.Instance.Counting(string.Format("ruby_{0}", 20));
				CustomFlagUser.Instance.Counting_Buy (string.Format("ruby_{0}", 20));
				// The local save comes before the server push, so the stored data already holds
				// the new total when the server update is started.
				AppData.Save ();
				// Server sync runs only for a logged-in state. In LOGIN_NONE this purchase is kept
				// only in local save data.
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					// The caution popup flag is cleared right before each server call in these
					// handlers.
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				// The completion message shows only while the lobby state is Lobby_Shop. A
				// purchase finishing elsewhere still grants and saves, but shows no message.
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Ruby20_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.ruby53",       
			delegate ()
			{        
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.nRuby += 53;
				// The counted key uses 50 while the grant is 53. Likewise, 110 counts as ruby_100,
				// 345 as ruby_300, 600 as ruby_500 and 1300 as ruby_1000, so counter keys and
				// granted amounts differ for these five products.
				CustomFlagUser.Instance.Counting(string.Format("ruby_{0}", 50));
				CustomFlagUser.Instance.Counting_Buy (string.Format("ruby_{0}", 50));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Ruby53_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.ruby110",       
			delegate ()
			{        
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.nRuby += 110;
				CustomFlagUser.Instance.Counting(string.Format("ruby_{0}", 100));
				CustomFlagUser.Instance.Counting_Buy (string.Format("ruby_{0}", 100));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Ruby110_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.ruby345",       
			delegate ()
			{        
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.nRuby += 345;
				CustomFlagUser.Instance.Counting(string.Format("ruby_{0}", 300));
				CustomFlagUser.Instance.Counting_Buy (string.Format("ruby_{0}", 300));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Ruby345_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.ruby600",       
			delegate ()
			{        
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.nRuby += 600;
				CustomFlagUser.Instance.Counting(string.Format("ruby_{0}", 500));
				CustomFlagUser.Instance.Counting_Buy (string.Format("ruby_{0}", 500));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Ruby600_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.ruby1300",       
			delegate ()
			{        
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.nRuby += 1300;
				CustomFlagUser.Instance.Counting(string.Format("ruby_{0}", 1000));
				CustomFlagUser.Instance.Counting_Buy (string.Format("ruby_{0}", 1000));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Ruby1300_Buy_Complete"));
				}
			});

		// Ad removal handler. It sets the bDelAD flag, reports the buy through IgaworksManager
		// instead of CustomFlagUser, and saves. It then removes a banner if one is showing,
		// switches the shop popup to page 5 and refreshes its ad removal state.
		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.delad",
			delegate ()
			{
				AppData.bDelAD = true;
				IgaworksManager.Instance.Buy("etc_no_ads");
				AppData.Save ();
				// Checking IsShowBanner first means DelBanner is called only when a banner is
				// showing.
				if (AdMobManager.Instance.IsShowBanner())
				{
					AdMobManager.Instance.DelBanner();
				}
				// ShopPopup.instance is used here without checking the lobby state, unlike the
				// message below.
				ShopPopup.instance.OnBtnPage (5);
				ShopPopup.instance.RefleshDelAD ();
				// Ad removal is a flag rather than a currency, so Update_To_Server_Booleans is
				// called instead of the currency update.
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_Booleans();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_DelAD_Buy_Complete"));
				}
			});

		#region 스킬룬
		// Skill rune handlers mirror the ruby ones but add to AppData.nRoon. They count keys of
		// the form skill_N, where N matches the granted amount, so a grant of 10 counts as
		// skill_10.
		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.skilllun10",       
			delegate ()
			{        
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.nRoon += 10;
				CustomFlagUser.Instance.Counting(string.Format("skill_{0}", 10));
				CustomFlagUser.Instance.Counting_Buy (string.Format("skill_{0}", 10));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_SkillLoon10_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.skilllun25",       
			delegate ()
			{        
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.nRoon += 25;
				CustomFlagUser.Instance.Counting(string.Format("skill_{0}", 25));
				CustomFlagUser.Instance.Counting_Buy (string.Format("skill_{0}", 25));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_SkillLoon25_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.skilllun50",       
			delegate ()
			{        
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.nRoon += 50;
				CustomFlagUser.Instance.Counting(string.Format("skill_{0}", 50));
				CustomFlagUser.Instance.Counting_Buy (string.Format("skill_{0}", 50));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_SkillLoon50_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.skilllun150",       
			delegate ()
			{        
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.nRoon += 150;
				CustomFlagUser.Instance.Counting(string.Format("skill_{0}", 150));
				CustomFlagUser.Instance.Counting_Buy (string.Format("skill_{0}", 150));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_SkillLoon150_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.skilllun250",       
			delegate ()
			{        
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.nRoon += 250;
				CustomFlagUser.Instance.Counting(string.Format("skill_{0}", 250));
				CustomFlagUser.Instance.Counting_Buy (string.Format("skill_{0}", 250));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_SkillLoon250_Buy_Complete"));
				}
			});
		#endregion

		#region 패키지
		// Package handlers grant several currencies at once. This one adds 100000 coins, 30 rubies
		// and 50 revolution stones and counts under package1. Unlike the ruby and rune handlers,
		// package handlers play no purchase sound.
		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.coinpack",
			delegate ()
			{
				AppData.nCoin += 100000;
				AppData.nRuby += 30;
				AppData.nRevolutionStone += 50;
				// string.Format with no placeholders returns the literal unchanged, so the key is
				// package1 as written.
				CustomFlagUser.Instance.Counting(string.Format("package1"));
				CustomFlagUser.Instance.Counting_Buy (string.Format("package1"));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_CoinPack_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.rubypack",
			delegate ()
			{
				AppData.nCoin += 50000;
				AppData.nRuby += 100;
				AppData.nRevolutionStone += 50;

				CustomFlagUser.Instance.Counting(string.Format("package2"));
				CustomFlagUser.Instance.Counting_Buy (string.Format("package2"));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_RubyPack_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.petpack",
			delegate ()
			{
				AppData.nCoin += 50000;
				AppData.nRuby += 30;
				AppData.nRevolutionStone += 200;

				CustomFlagUser.Instance.Counting(string.Format("package3"));
				CustomFlagUser.Instance.Counting_Buy (string.Format("package3"));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_PetPack_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.wowpack",
			delegate ()
			{
				AppData.nCoin += 100000;
				AppData.nRuby += 70;
				AppData.nRevolutionStone += 100;

				CustomFlagUser.Instance.Counting(string.Format("package4"));
				CustomFlagUser.Instance.Counting_Buy (string.Format("package4"));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_WowPack_Buy_Complete"));
				}
			});

		// Besides 10000 coins and 7 rubies, the daily pack restarts its claim tracking. It zeroes
		// the offset, sets a ten-character state whose first character is 1 and the rest 0, and
		// stamps the current GameTime as the previous claim time.
		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.dailypack",
			delegate ()
			{
				AppData.nCoin += 10000;
				AppData.nRuby += 7;
				AppData.nDailyPackOffset = 0;
				AppData.strDailyPackState = "1000000000";
				// The date layout is fixed as yyyy-MM-dd HH:mm:ss, so any code that parses
				// strDailyPackPrevGetDate has to read that same layout.
				AppData.strDailyPackPrevGetDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				CustomFlagUser.Instance.Counting(string.Format("package5"));
				CustomFlagUser.Instance.Counting_Buy (string.Format("package5"));
				AppData.Save ();
				ShopPopup.instance.OnBtnPage (0);
				ShopPopup.instance.RefleshDailyPackage ();
				// Packages that change daily pack or open package state push
				// Update_To_Server_UserInfomation rather than the currency update.
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserInfomation();
				}
				// Builds a three-line message: the completion text, then the coin and ruby lines,
				// with 10000 and 7 placed into each localized format string. The text is built
				// even when the lobby is not on the shop; only showing it is gated.
				var disc = String.Format("{0}\n{1}\n{2}",
					LocalizedDiscription.GetDiscript ("disc_DailyPack_Buy_Complete"),
					String.Format (LocalizedDiscription.GetDiscript ("disc_Coin_Get"), 10000),
					String.Format (LocalizedDiscription.GetDiscript ("disc_Ruby_Get"), 7));
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (disc);
				}
			});

		// Open packs set nOpenPackageState in step: open1 sets 0, open2 sets 1 and open3 sets 2,
		// each alongside its coins and rubies. Open2 also adds one weapon card and one cloth card,
		// and open3 adds two of each.
		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.open1pack",
			delegate ()
			{
				AppData.nCoin += 30000;
				AppData.nRuby += 10;
				AppData.nOpenPackageState = 0;

				CustomFlagUser.Instance.Counting(string.Format("package6"));
				CustomFlagUser.Instance.Counting_Buy (string.Format("package6"));
				AppData.Save ();
				ShopPopup.instance.OnBtnPage (0);
				ShopPopup.instance.RefleshOpenPackage ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserInfomation();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Open1Pack_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.open2pack",
			delegate ()
			{
				AppData.nCoin += 100000;
				AppData.nRuby += 30;
				AppData.nWeaponCard += 1;
				AppData.nClothCard += 1;
				AppData.nOpenPackageState = 1;

				CustomFlagUser.Instance.Counting(string.Format("package7"));
				CustomFlagUser.Instance.Counting_Buy (string.Format("package7"));
				AppData.Save ();
				ShopPopup.instance.OnBtnPage (0);
				ShopPopup.instance.RefleshOpenPackage ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserInfomation();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Open2Pack_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.open3pack",
			delegate ()
			{
				AppData.nCoin += 300000;
				AppData.nRuby += 100;
				AppData.nWeaponCard += 2;
				AppData.nClothCard += 2;
				AppData.nOpenPackageState = 2;

				CustomFlagUser.Instance.Counting(string.Format("package8"));
				CustomFlagUser.Instance.Counting_Buy (string.Format("package8"));
				AppData.Save ();
				ShopPopup.instance.OnBtnPage (0);
				ShopPopup.instance.RefleshPackagePage ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserInfomation();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Open3Pack_Buy_Complete"));
				}
			});

		// Legend packs deliver their set through the post box. SendPost_LocalToLocal takes a title
		// and an item string, then the scene's postbox object writes its data with Save_Bin before
		// AppData.Save runs.
		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.legend1pack",
			delegate ()
			{
				AppData.SendPost_LocalToLocal ("대천사 세트", "25+1/1023+1/");
				AppData.nCoin += 30000;
				AppData.nRuby += 20;

				CustomFlagUser.Instance.Counting(string.Format("package9"));
				CustomFlagUser.Instance.Counting_Buy (string.Format("package9"));

				// GameObject.Find returns null when no active object is named postbox, and
				// GetComponent on null throws. This handler therefore needs that object in the
				// loaded scene.
				GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();

				AppData.Save ();

				// Logged-in users get two server calls, first the post box insert and then the
				// currency update, with the caution flag cleared before each.
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Insert_In_Server_UserPostBoxLasted();

					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}

				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Legend1Pack_Buy_Complete"));
				}
			});

		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.legend2pack",
			delegate ()
			{
				AppData.SendPost_LocalToLocal ("데몬 세트", "21+1/1024+1/");
				AppData.nCoin += 30000;
				AppData.nRuby += 20;

				CustomFlagUser.Instance.Counting(string.Format("package10"));
				CustomFlagUser.Instance.Counting_Buy (string.Format("package10"));

				GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();

				AppData.Save ();

				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Insert_In_Server_UserPostBoxLasted();

					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}

				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Legend2Pack_Buy_Complete"));
				}
			});

		// The pet pack adds 100 revolution stones, one pet card, 30000 coins and 10 rubies, and
		// syncs through the currency update like the ruby handlers.
		InAppManager.Instance.liBuyFuncs.Add("com.quavovel.littlemage.petwowpack",
			delegate ()
			{
				AppData.nRevolutionStone += 100;
				AppData.nPetCard += 1;
				AppData.nCoin += 30000;
				AppData.nRuby += 10;

				CustomFlagUser.Instance.Counting(string.Format("package11"));
				CustomFlagUser.Instance.Counting_Buy (string.Format("package11"));
				AppData.Save ();
				if(AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserCurrency();
				}
				if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop) {
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_PetWowPack_Buy_Complete"));
				}
			});
		#endregion
		
		// The logo coroutine starts only after every handler is registered, so the purchase table
		// is already filled by the time the title scene loads.
		StartCoroutine(LogoProc());
	}

	/// <summary>
	/// Fades the logo by treating timer as an angle in degrees. Alpha is sin(timer), rising from 0
	/// to 1 at 90 and falling back toward 0 near 180. Timer grows by 90 per second, so the fade-in
	/// takes about one second and the whole loop about two. At 30 frames per second each frame adds
	/// about 3 degrees.
	/// </summary>
	IEnumerator LogoProc()
	{
		float timer = 0.0f;
		var mtimer = 180.0f;
		// Color is a struct, so col is a copy. Changing col.a has no effect until col is assigned
		// back to imgLogo.color each frame.
		var col = imgLogo.color;

		// First-experience and retention events are sent under the label bi once, before the
		// animation starts.
		IgaworksManager.Instance.FirstTimeExperience ("bi");
		IgaworksManager.Instance.Retention ("bi");
		SoundManager.Instance.Play ("sfx_tgs_logo_01");
		while (timer < mtimer) {
			// The loop exits before timer reaches 180, so the last alpha drawn is a small positive
			// value rather than exactly 0.
			col.a = Mathf.Sin (Mathf.Deg2Rad * timer);
			imgLogo.color = col;
			// The yield comes before time is added, so the first frame shows alpha sin(0), which
			// is 0.
			yield return null;
			timer += Time.deltaTime * 90f;
		}

		// The load is asynchronous and its operation is not kept. The coroutine ends here while
		// the title scene loads in the background.
		SceneManager.LoadSceneAsync ("title");
	}

	/// <summary>
	/// Unity calls this with true when the app goes to the background and false when it returns.
	/// Analytics sessions therefore end on pause and start again on resume.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			IgaworksManager.Instance.EndSession ();
		}
		else
		{
			IgaworksManager.Instance.StartSession ();
		}
	}
}
