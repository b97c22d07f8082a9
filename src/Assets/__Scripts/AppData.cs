/*
 * Holds the game's player state as static fields, most of them anti-cheat obscured types, and
 * moves that state to and from ObscuredPrefs under fixed string keys. InitData fills every field
 * and collection with defaults, and Load overwrites them from storage by indexing lists that
 * InitData sized, so InitData has to run before Load. Save writes the scalar block (DataSave), the
 * item and skill dictionaries (BigDataSave) and the stage list (StageSave), then asks the
 * inventory, hidden status, coupon and custom-user helpers to save before flushing. Alongside the
 * state sit stateless helpers for combat numbers, item stat tables, pet bonuses, Bézier curves, ID
 * generation and the daily-package reward that posts into the local mailbox.
 */
using UnityEngine;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using static PostBox;
using static PostBox.PostDatas;
using static PetDB;
using static PetDB.PetDatas;

public class AppData
{
	/// <summary>
	/// Values above zero are real platform logins: CheckDailyPackage syncs with the server only
	/// when the cast value is greater than zero, so guest (0) and none (-1) stay local.
	/// </summary>
	public enum LOGIN_STATE
	{
		LOGIN_NONE = -1,
		LOGIN_GUEST,
		LOGIN_ANDROID,
		LOGIN_IOS,
		LOGIN_ETC,

		LOGIN_STATE_END,
	};
	/// <summary>
	/// Numbering starts at -3, so Main_Tutorial is -3, Main_Tittle -2, Main_Lobby -1 and
	/// Main_StageMode 0; any code that casts these to int depends on that offset.
	/// </summary>
	public enum MAIN_MODE
	{
		Main_Tutorial = -3,
		Main_Tittle,
		Main_Lobby,
		Main_StageMode,
		Main_DayDungeon_gold,
		Main_DayDungeon_loon,
		Main_PVP,
		Main_WorldBoss,

		MAIN_MODE_END,
	};
	public enum LOBBY_STATE
	{
		Lobby_None = -1,
		Lobby_Main,
		Lobby_Upgrade,
		Lobby_Archive,
		Lobby_Shop,
		Lobby_Skill,
		Lobby_Collection,
		Lobby_BattleSelect,
		Lobby_StageSelect,
		Lobby_DayDungeonSelect,
		Lobby_StageStepSelect,

		LOBBY_STATE_END,
	};
	/// <summary>
	/// Ordered from lowest to highest, matching the rank-point bands returned by GetTier.
	/// </summary>
	public enum PVP_RANK
	{
		RANK_Bronze = 0,
		RANK_Silver,
		RANK_Gold,
		RANK_Platinum,
		RANK_Dia,
		RANK_Master,
		RANK_GrandMaster,
		RANK_Ranker500,

		PVP_RANK_END,
	};
	public enum eHidden
	{
		HIDDEN_NONE = 0,
		HIDDEN_HAS,
	};
	public enum SKILL_PRESET
	{
		Basic = 0,
	};
	public static class OpenPackageState
	{
		public const int Buy_3 = 2;
	};


	/// <summary>
	/// Shuffles a list in place by random pair swaps.
	/// </summary>
	public class RandomShuffle
	{
		public RandomShuffle ()
		{

		}
		/// <summary>
		/// Does Count * 3 swaps of two indices chosen independently by UnityEngine.Random.Range
		/// (max exclusive), so an index can swap with itself; an empty list runs no iterations and
		/// is left as it is.
		/// </summary>
		public static void ShuffleList<T> (ref List<T> _list)
		{
			int i = 0, j = 0;
			T temp;
			for (int index = 0; index < _list.Count * 3; index++)
			{
				i = UnityEngine.Random.Range(0, _list.Count);
				j = UnityEngine.Random.Range(0, _list.Count);

				temp = _list [i];
				_list [i] = _list [j];
				_list [j] = temp;
			}
		}
	};

	public static int nTestGold = 999999;
	public static int nTestRuby = 999999;
	public static int nTestLoon = 9999;
	/// <summary>
	/// The fields from here on are shared static state that any scene can read or write; most use
	/// obscured types so their in-memory values are stored encoded.
	/// </summary>
	public static ObscuredBool bAutoMode = false;
	public static ObscuredBool bMinimap = true;	// GameOption
	public static ObscuredBool bMoveVPad = true;	// GameOption
	public static ObscuredBool bIsServer = false;
	public static ObscuredBool bBossAction = false;
	public static ObscuredBool bBossStopAction = false;
	public static ObscuredBool bBossActionBeforeBattle = false;
	public static ObscuredBool bBossActionAfterBattle = false;
	public static ObscuredBool bCancelBoomAction = false;
	public static ObscuredBool bUsingHPState = false;
	/// <summary>
	/// Divisor for pet addon steps in the GetPetAdd*Ratio helpers; InitPetAddon rolls steps in
	/// 0..10, so a step equal to this gives a full ratio of 1.
	/// </summary>
	public static ObscuredInt nMaxPetAddonStep = 10;
	/// <summary>
	/// Number of hidden_N entries that InitData seeds into dicHWIGState (hidden_1 to hidden_5 with
	/// the default of 5).
	/// </summary>
	public static ObscuredInt nMaxHWIGCount = 5;
	/// <summary>
	/// Base stats used by GetPlayerPower and GetPlayerStatus before weapon, cloth and status-point
	/// bonuses are added.
	/// </summary>
	public static ObscuredFloat fDefaultPlayerAtt = 4.0f;
	public static ObscuredFloat fDefaultPlayerHP = 20.0f;
	public static ObscuredFloat fDefaultPlayerCritical = 0.0f;
	public static ObscuredBool bPause = false;
	public static ObscuredBool bNetMode = false;
	public static ObscuredBool bClearProc = false;
	public static ObscuredInt nGoldInStage = 0;
	public static ObscuredInt nLoonInStage = 0;
	public static ObscuredInt nComboInStage = 0;
	public static MAIN_MODE eMainMode = MAIN_MODE.Main_StageMode;
	public static MAIN_MODE ePrevMainMode = MAIN_MODE.Main_StageMode;
	public static LOBBY_STATE eLobbyState = LOBBY_STATE.Lobby_None;
	public static ObscuredString strNextScene = string.Empty;
	public static ObscuredString strPlattform = "Android";
	public static ObscuredString strUnityAdsGameID = "UNITY_ADS_GAME_ID";
	public static ObscuredString strAdmobID = "ADMOB_APP_ID";
	public static ObscuredString strUnityAds_RewardVideo = "rewardedVideo";
	public static ObscuredString strAdmob_TestBanner = "ca-app-pub-3940256099942544/6300978111";
	public static ObscuredString strAdmob_TestInterBanner = "ca-app-pub-3940256099942544/1033173712";
	public static ObscuredString strAdmob_TestRewardedVideo = "ca-app-pub-3940256099942544/5224354917";
	public static ObscuredString strAdmob_Banner = "ADMOB_BANNER_UNIT_ID";
	public static ObscuredString strAdmob_InterBanner = "ADMOB_INTERSTITIAL_UNIT_ID";
	public static ObscuredString strAdmob_RewardedVideo = "ADMOB_REWARDED_UNIT_ID";
	public static ObscuredInt nCurrentSkillPreset = 0;
	public static DateTime prevHitTime = DateTime.MinValue;
	public static DateTime currHitTime = DateTime.Now;

	public static ObscuredInt nPVP_RANK = 0;
	public static ObscuredInt nWorldBoss_RANK = 0;
	public static ObscuredInt nMAXUser = 0;

	public static ObscuredInt nOnceAddSizeInventoryCapacity = 16;
	public static ObscuredInt nMaxInventoryCapacity = 200;	// Default

	public static ObscuredInt nDefaultMaxDD = 3;

	public static ObscuredInt nCurrentBasicAttackCount = 0;
	public static ObscuredInt nMaxBasicAttackCount = 20;
	public static ObscuredInt nMaxItemUpgradeCount = 15;

	/// <summary>
	/// Two-slot counters; InitData and Load both rebuild these arrays rather than editing them, so
	/// a reference to the old array stops seeing updates.
	/// </summary>
	public static ObscuredInt[] nRemainDD = new ObscuredInt[2] { 1, 1 };
	public static ObscuredInt[] nRemainDD_AR = new ObscuredInt[2] { 2, 2 };
	public static ObscuredString strWorldBossName = string.Empty;

	public static ObscuredBool bIsRegistInServer = false;
	public static ObscuredBool bTipAutoTarget = true;
	public static ObscuredBool bPush = true;
	public static ObscuredBool bTutorial = true;
	public static ObscuredBool bDelAD = false;
	public static ObscuredBool bAddSkillSlot2 = false;
	public static ObscuredBool bOpenSkillADSlot = false;
	public static ObscuredBool bCheckAccepts = false;
	public static ObscuredBool bTutorialSkip = false;
	public static ObscuredBool bSFX = true;
	public static ObscuredBool bBGM = true;
	public static PVP_RANK ePVPRanking = PVP_RANK.RANK_Bronze;
	public static LOGIN_STATE eLoginState = LOGIN_STATE.LOGIN_GUEST;

	public static ObscuredInt nRankPoint = 0;
	public static ObscuredInt nMaxStageNum = 100;
	public static ObscuredInt nCurrentStageNum = 1;
	public static ObscuredInt nInventoryCapacity = 40;
	public static ObscuredInt nFire = 0;
	public static ObscuredInt nIce = 0;
	public static ObscuredInt nLight = 0;
	public static ObscuredInt nWind = 0;
	public static ObscuredInt nCoin = 0;
	public static ObscuredInt nRuby = 0;
	public static ObscuredInt nRoon = 0;
	public static ObscuredInt nRevolutionStone = 0;
	public static ObscuredInt nPVPWins = 0;
	public static ObscuredInt nPVPDraws = 0;
	public static ObscuredInt nPVPLoses = 0;

	public static ObscuredInt nStatusPoint = 0;
	public static ObscuredInt nStatusAttackPointStep = 0;
	public static ObscuredInt nStatusCriticalStep = 0;
	public static ObscuredInt nStatusHPStep = 0;

	public static ObscuredInt nMaxUpgradePoint = 10;
	public static ObscuredInt nUpgradeRunSpeedStep = 0;
	public static ObscuredInt nUpgradeMpRetentionStep = 0;
	public static ObscuredInt nUpgradeBlinkCoolStep = 0;
	public static ObscuredInt nUpgradeGoldStep = 0;
	public static ObscuredInt nUpgradeRangeStep = 0;
	public static ObscuredInt nUpgradeHPPotionStep = 0;
	public static ObscuredInt nUpgradeReloadStep = 0;

	public static ObscuredInt nMaxWeaponCount = 26;
	public static ObscuredInt nMaxClothCount = 26;
	public static ObscuredInt nCheck_Days = 0;
	public static ObscuredInt nCheck_Weeks = 0;
	public static ObscuredInt nCheck_Months = 0;

	/// <summary>
	/// Equipped item IDs; a value equal to ItemData.nWeaponID or nClothID is treated as the base
	/// item, and stat code adds gear bonuses only when the ID is above it.
	/// </summary>
	public static ObscuredInt nWeapon = ItemData.nWeaponID;
	public static ObscuredInt nCloth = ItemData.nClothID;
	public static ObscuredInt nPet = -1;

	/// <summary>
	/// Indexes into ItemStates.liInven for the equipped items; -1 means no inventory entry, and
	/// stat code reads the upgrade and critical values only through these.
	/// </summary>
	public static ObscuredInt nWeapon_Idx = -1;
	public static ObscuredInt nCloth_Idx = -1;
	public static ObscuredInt nPet_Idx = -1;

	public static ObscuredInt nDailyLoopCount = 1;

	public static ObscuredInt nWeaponCard = 0;
	public static ObscuredInt nClothCard = 0;
	public static ObscuredInt nPetCard = 0;
	public static ObscuredInt nClothNormalCard = 0;
	public static ObscuredInt nWeaponNormalCard = 0;

	/// <summary>
	/// Day index of the daily package, -1 before the first claim; CheckDailyPackage advances it one
	/// per calendar day up to 9 and then resets it.
	/// </summary>
	public static ObscuredInt nDailyPackOffset = -1;
	public static ObscuredInt nOpenPackageState = -1;

	public static ObscuredInt nCurrOffGoldCount = 0;
	public static ObscuredInt nMaxOffGoldCount = 20000;

	public static ObscuredFloat fDamageToWorldBoss = 0.0f;
	public static ObscuredFloat fDamageToLoonGolem = 0.0f;

	public static ObscuredString strUserID = string.Empty;
	public static ObscuredString strNickName = "TestPlayer";

	public static ObscuredString strSkillSlot1 = string.Empty;
	public static ObscuredString strSkillSlot2 = string.Empty;
	public static ObscuredString strSkillSlot3 = string.Empty;
	public static ObscuredString strSkillSlot4 = string.Empty;
	public static ObscuredString strSkillSlot5 = string.Empty;
	public static ObscuredString strSkillSlot6 = string.Empty;

	public static ObscuredString strPrevCheckedDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");

	public static ObscuredString strSocialID = string.Empty;
	public static ObscuredString strArchiveState_Local = string.Empty;
	public static ObscuredString strArchiveParams_Local = string.Empty;
	/// <summary>
	/// Ten-character flag string, one digit per package day; CheckDailyPackage rewrites it so
	/// positions 0..offset are '1'.
	/// </summary>
	public static ObscuredString strDailyPackState = "0000000000";
	public static ObscuredString strDailyPackPrevGetDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");
	public static ObscuredString strCreateDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");

	public static ObscuredString strPrevGamePostCheckDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");	// 게임 점검 확인용 날짜 비교값
	public static ObscuredInt IsRecovUserState = 0;

	public static DateTime Playing_FirstTime = DateTime.MinValue;
	public static DateTime Playing_Time = DateTime.MinValue;
	public static DateTime View_Ad_DD_ToDay = DateTime.MinValue;
	public static DateTime Lobby_Double_Gold_Date = DateTime.MinValue;
	public static DateTime LastPlay_Time = DateTime.MinValue;
	public static DateTime DontView_Day = DateTime.MinValue;
	public static DateTime DontBugReportView_Day = DateTime.MinValue;
	public static DateTime DailyView_Once = DateTime.MinValue;

	/// <summary>
	/// Twenty-eight day-check flags; InitData fills them to exactly 28 entries and DataSave and
	/// Load index 0..27 directly.
	/// </summary>
	public static List<ObscuredInt> liDayChecks  = new List<ObscuredInt>();

	/// <summary>
	/// Item and skill states are keyed by name, and BigDataSave uses those names directly as
	/// ObscuredPrefs keys, so they share one key space with the fixed keys used in DataSave.
	/// </summary>
	public static Dictionary<ObscuredString, ObscuredInt> dicSkillState = new Dictionary<ObscuredString, ObscuredInt> ();
	public static Dictionary<ObscuredString, ObscuredInt> dicItemState = new Dictionary<ObscuredString, ObscuredInt> ();
	/// <summary>
	/// Upgrade steps keyed by name; DataSave copies these into the nUpgrade* fields before writing,
	/// so this dictionary, not those fields, is what gets saved.
	/// </summary>
	public static Dictionary<ObscuredString, ObscuredInt> dicSteps = new Dictionary<ObscuredString, ObscuredInt>();

	/// <summary>
	/// Clear state per stage, indexed by stage number minus one; InitData sizes it to nMaxStageNum
	/// and marks stage 1 as 1.
	/// </summary>
	public static List<ObscuredInt> liClearState = new List<ObscuredInt> ();

	/// <summary>
	/// Mailbox entries ordered by receive time, oldest first; DelPost removes by position in that
	/// order.
	/// </summary>
	public static SortedList<DateTime, PostData> liPosts = new SortedList<DateTime, PostData> ();
	public static SortedList<ObscuredString, PetData> liPets = new SortedList<ObscuredString, PetData> ();

	public static UserInventory UserInventoryCtrl = new UserInventory();

	/// <summary>
	/// Per-name values read by CheckHWIGState; InitData only adds missing hidden_N keys, so
	/// existing values survive a re-init.
	/// </summary>
	public static Dictionary<ObscuredString, ObscuredInt> dicHWIGState = new Dictionary<ObscuredString, ObscuredInt> ();

	/// <summary>
	/// Removes the dots and parses what remains, so "1.2.3" becomes 123; any other non-digit
	/// character makes int.Parse throw.
	/// </summary>
	public static int GetGameVersionCode(string _version)
	{
		string strTemp = _version.Replace (".", string.Empty);
		int nLen = int.Parse (strTemp);
		return nLen;
	}
	/// <summary>
	/// Parses any date string DateTime.Parse accepts and reformats it to the yyyy-MM-dd HH:mm:ss
	/// pattern used by every stored date in this class.
	/// </summary>
	public static string FuckingDateFormat(string _fucking)
	{
		DateTime dt = DateTime.Parse (_fucking);
		return dt.ToString ("yyyy-MM-dd HH:mm:ss");
	}
	/// <summary>
	/// Flushes pending ObscuredPrefs writes without collecting any state first.
	/// </summary>
	public static void OnlySave()
	{
		ObscuredPrefs.Save ();
	}
	/// <summary>
	/// Sets all in-memory state to new-player defaults and sizes the day-check, special-day and
	/// stage lists, which Load later indexes without bounds checks.
	/// </summary>
	public static void InitData()
	{
		bMinimap = true;
		bMoveVPad = true;
		bIsServer = false;
		// Unlike the other flags, the server-registration flag is read back from storage, so it
		// survives a re-init.
		bIsRegistInServer = ObscuredPrefs.GetBool ("InServer", false);
		bTipAutoTarget = true;
		bPush = true;
		bTutorial = true;
		bDelAD = false;
		bAddSkillSlot2 = false;
		bOpenSkillADSlot = false;
		bCheckAccepts = false;
		bTutorialSkip = false;

		ePVPRanking = PVP_RANK.RANK_Bronze;
		// Defaults to LOGIN_NONE here, while the field initializer uses LOGIN_GUEST.
		eLoginState = LOGIN_STATE.LOGIN_NONE;

		// Data
		nRankPoint = 0;

		nMaxStageNum = 100;
		nCurrentStageNum = 1;
		nInventoryCapacity = 40;

		nFire = 0;
		nIce = 0;
		nLight = 0;
		nWind = 0;
		nCoin = 0;
		nRuby = 0;
		nRoon = 0;
		nRevolutionStone = 0;
		nPVPWins = 0;
		nPVPDraws = 0;
		nPVPLoses = 0;

		nStatusPoint = 0;
		nStatusAttackPointStep = 0;
		nStatusCriticalStep = 0;
		nStatusHPStep = 0;

		nMaxUpgradePoint = 10;
		nUpgradeRunSpeedStep = 0;
		nUpgradeMpRetentionStep = 0;
		nUpgradeBlinkCoolStep = 0;
		nUpgradeGoldStep = 0;
		nUpgradeRangeStep = 0;
		nUpgradeHPPotionStep = 0;
		nUpgradeReloadStep = 0;

		nMaxWeaponCount = 26;
		nMaxClothCount = 26;

		bSFX = true;
		bBGM = true;

		nCheck_Days = 0;
		nCheck_Weeks = 0;
		nCheck_Months = 0;

		nWeapon = ItemData.nWeaponID;
		nCloth = ItemData.nClothID;
		nPet = -1;

		nWeapon_Idx = -1;
		nCloth_Idx = -1;
		nPet_Idx = -1;

		nDailyLoopCount = (ObscuredInt)1;

		nWeaponCard = 0;
		nClothCard = 0;
		nPetCard = 0;
		nClothNormalCard = 0;
		nWeaponNormalCard = 0;

		nDailyPackOffset = -1;
		nOpenPackageState = -1;

		nCurrOffGoldCount = (ObscuredInt)0;
		nMaxOffGoldCount = (ObscuredInt)20000;

		fDamageToWorldBoss = 0.0f;
		fDamageToLoonGolem = 0.0f;

		// Keeps an existing stored user ID and generates a new one only when none is stored;
		// ResetData deletes all keys first, so a reset gets a fresh ID.
		if (!ObscuredPrefs.HasKey ("UserID")) {
			strUserID = GetUUID ();
		} else {
			strUserID = ObscuredPrefs.GetString ("UserID");
		}
		// Time.time is seconds since startup, rounded by Convert.ToInt32, so the default nickname
		// is LittleMage: followed by that whole number.
		strNickName = string.Format ("LittleMage:{0}", Convert.ToInt32 (Time.time));

		strSkillSlot1 = (ObscuredString)string.Empty;
		strSkillSlot2 = (ObscuredString)string.Empty;
		strSkillSlot3 = (ObscuredString)string.Empty;
		strSkillSlot4 = (ObscuredString)string.Empty;
		strSkillSlot5 = (ObscuredString)string.Empty;
		strSkillSlot6 = (ObscuredString)string.Empty;

		strPrevCheckedDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");

		strSocialID = (ObscuredString)string.Empty;
		strArchiveState_Local = (ObscuredString)string.Empty;
		strArchiveParams_Local = (ObscuredString)string.Empty;
		strDailyPackState = "0000000000";
		strDailyPackPrevGetDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");
		strCreateDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");


		strPrevGamePostCheckDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");	// 게임 점검 확인용 날짜 비교값
		IsRecovUserState = 0;

		nRemainDD = new ObscuredInt[2] { (ObscuredInt)1, (ObscuredInt)1 };
		nRemainDD_AR = new ObscuredInt[2] { (ObscuredInt)2, (ObscuredInt)2 };

		Playing_FirstTime = DateTime.MinValue;
		Playing_Time = DateTime.MinValue;
		View_Ad_DD_ToDay = DateTime.MinValue;
		Lobby_Double_Gold_Date = DateTime.MinValue;
		LastPlay_Time = DateTime.MinValue;
		DontView_Day = DateTime.MinValue;
		DontBugReportView_Day = DateTime.MinValue;
		DailyView_Once = DateTime.MinValue;

		// The first call adds 28 zeros and later calls zero the existing slots, so the list stays
		// at 28 entries across repeated inits.
		if (liDayChecks.Count == 0) {
			for (int i = 0; i < 28; i++) {
				liDayChecks.Add (0);
			}
		} else {
			for (int i = 0; i < 28; i++) {
				liDayChecks [i] = 0;
			}
		}

		// 특별한 날
		strSpecialDailyDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");
		strSpecialDailyStartDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");
		if (liSpecialDayChecks.Count == 0) {
			for (int i = 0; i < 7; i++) {
				liSpecialDayChecks.Add (0);
			}
		} else {
			for (int i = 0; i < 7; i++) {
				liSpecialDayChecks [i] = 0;
			}
		}

		// The clear just before makes the count check always true, so the list is rebuilt with
		// nMaxStageNum zeros every time.
		liClearState.Clear ();
		if (liClearState.Count == 0) {
			for (int i = 0; i < nMaxStageNum; i++) {
				liClearState.Add (0);
			}
		}
		// Stage 1 starts unlocked; Load enforces the same rule if the stored value is 0.
		SetStageStage (1, 1);

		dicItemState.Clear ();
		ItemData.dicItemDB.Clear ();
		ItemStates.Instance.Init ();
		SkillStates.Instance.Init ();

		PetStates.Instance.Init ();

		HiddenStatus.Instance.Init (false);

		// Indexer assignment adds the key when missing and overwrites it otherwise, so DataSave
		// can always read all seven keys after this.
		dicSteps [(ObscuredString)"RunSpeedStep"] = (ObscuredInt)0;
		dicSteps [(ObscuredString)"MPRetentionStep"] = (ObscuredInt)0;
		dicSteps [(ObscuredString)"BlinkCoolStep"] = (ObscuredInt)0;
		dicSteps [(ObscuredString)"GoldStep"] = (ObscuredInt)0;
		dicSteps [(ObscuredString)"RangeStep"] = (ObscuredInt)0;
		dicSteps [(ObscuredString)"HPPotionStep"] = (ObscuredInt)0;
		dicSteps [(ObscuredString)"ReloadStep"] = (ObscuredInt)0;

		// Seeds parameters only when the dictionary is empty; the local string then reads name:0
		// entries joined by commas, for example A:0,B:0 for two names.
		if (ArchiveDatas.dicArchiveParams.Count == 0) {
			for (int i = 0; i < ArchiveDatas.strArchiveParams.Length; i++) {
				ArchiveDatas.dicArchiveParams.Add (ArchiveDatas.strArchiveParams [i], 0);
				strArchiveParams_Local += string.Format ("{0}:0", ArchiveDatas.strArchiveParams [i]);
				if (i < ArchiveDatas.strArchiveParams.Length - 1) {
					strArchiveParams_Local += ",";
				}
			}
		}
		CouponDB.Init ();

		// HP동기화
		bUsingHPState = false;
		// Keys are 1-based, hidden_1 through hidden_{nMaxHWIGCount}, each starting at 1.
		for (int i = 0; i < nMaxHWIGCount; i++) {
			if (!dicHWIGState.ContainsKey (string.Format ("hidden_{0}", i + 1))) {
				dicHWIGState.Add (string.Format ("hidden_{0}", i + 1), 1);
			}
		}
	}
	public static void LoadCheckAccept()
	{
		bCheckAccepts = ObscuredPrefs.GetBool ("CheckAccepts", false);
	}
	public static void SaveCheckAccept()
	{
		ObscuredPrefs.SetBool ("CheckAccepts", bCheckAccepts);
		ObscuredPrefs.Save ();
	}

	/// <summary>
	/// Returns the stored value only while bUsingHPState is true and -1 otherwise; a name not in
	/// dicHWIGState throws KeyNotFoundException when the flag is on.
	/// </summary>
	public static int CheckHWIGState(string _name)
	{
		if (bUsingHPState) {
			return dicHWIGState [_name];
		}

		return -1;
	}
	/// <summary>
	/// Deletes every stored key, resets hidden status and achievements, runs InitData, then clears
	/// the binary files and coupon and ad-date data.
	/// </summary>
	public static void ResetData()
	{
		ObscuredPrefs.DeleteAll ();
		HiddenStatus.Instance.Init (true);
		ArchiveDatas.Clear ();
		InitData ();

		// DB 초기화
		List<ObscuredString> itemKeys = new List<ObscuredString>(dicItemState.Keys);
		List<ObscuredString> skillKeys = new List<ObscuredString>(dicSkillState.Keys);

		for (int i = 0; i < itemKeys.Count; i++)
		{
			string str = itemKeys [i].GetDecrypted ();
			SetItemState (str, 0);
		}
		for (int i = 0; i < skillKeys.Count; i++)
		{
			string str = skillKeys [i].GetDecrypted ();
			SetSkillState (str, 0);
		}

		UserInventory.Clear_Bin ();
		PetDB.Clear ("/PetDatas.pet");
		PostBox.Clear ("/PostDatas.pst");
		CouponDB.ReSet ();
		CustomADDateUser.Instance.ReSet ();
	}
	/// <summary>
	/// Writes and flushes immediately, unlike the bulk save helpers, which write many keys before a
	/// single flush.
	/// </summary>
	public static void SaveString(string _name, string _str)
	{
		ObscuredPrefs.SetString (_name, _str);
		ObscuredPrefs.Save ();
	}
	public static string LoadString(string _name)
	{
		return ObscuredPrefs.GetString (_name, string.Empty);
	}
	public static void ReSetString(string _name)
	{
		ObscuredPrefs.SetString (_name, string.Empty);
		ObscuredPrefs.Save ();
	}

	/// <summary>
	/// Full save; the order matters because DataSave copies dicSteps into the upgrade fields before
	/// they are written.
	/// </summary>
	public static void Save()
	{
		DataSave ();
		BigDataSave ();
		StageSave ();
		UserInventoryCtrl.SaveInventory_Bin ();
		HiddenStatus.Instance.Save ();
		// The tier is recomputed after DataSave has already written PVPRank, so the stored value
		// is the one from before this call until the next save; GetTier may also start a server
		// request.
		ePVPRanking = GetTier (nRankPoint);
		CustomFlagUser.Instance.Save ();
		CustomADDateUser.Instance.Save ();
		CouponDB.Save ();
		ObscuredPrefs.Save ();
	}
	/// <summary>
	/// Lighter save that writes only the scalar block and stage states, skipping items, skills,
	/// inventory, hidden status, coupons and custom-user data.
	/// </summary>
	public static void ShortCutSave()
	{
		DataSave ();
		StageSave ();
		ObscuredPrefs.Save ();
	}
	/// <summary>
	/// Writes every scalar, date and list field to ObscuredPrefs without flushing; callers flush
	/// with ObscuredPrefs.Save.
	/// </summary>
	public static void DataSave()
	{
		// Throws KeyNotFoundException if dicSteps lacks any of these keys, so InitData or Load
		// must have filled it first.
		nUpgradeRunSpeedStep = dicSteps[(ObscuredString)"RunSpeedStep"];
		nUpgradeMpRetentionStep = dicSteps[(ObscuredString)"MPRetentionStep"];
		nUpgradeBlinkCoolStep = dicSteps[(ObscuredString)"BlinkCoolStep"];
		nUpgradeGoldStep = dicSteps[(ObscuredString)"GoldStep"];
		nUpgradeRangeStep = dicSteps[(ObscuredString)"RangeStep"];
		nUpgradeHPPotionStep = dicSteps[(ObscuredString)"HPPotionStep"];
		nUpgradeReloadStep = dicSteps[(ObscuredString)"ReloadStep"];

		// Builds one digit per achievement from dicArchs keys 1..Count; Load reads it back one
		// character at a time, so each nState must be a single digit 0..9 to round-trip.
		strArchiveState_Local = string.Empty;
		if (ArchiveDatas.dicArchiveParams.Count > 0) {
			for (int i = 0; i < ArchiveDatas.dicArchs.Count; i++) {
				int nTemp = ArchiveDatas.dicArchs [i + 1].nState;
				strArchiveState_Local += string.Format ("{0}", nTemp);
			}
		}
		strArchiveParams_Local = string.Empty;
		if (ArchiveDatas.dicArchiveParams.Count > 0) {
			// Rebuilt from the current dictionary values in the order of strArchiveParams, for
			// example A:3,B:0, which Load splits on ',' and ':'.
			for (int i = 0; i < ArchiveDatas.strArchiveParams.Length; i++) {
				string strTemp = ArchiveDatas.strArchiveParams [i];
				strArchiveParams_Local += string.Format ("{0}:{1}", strTemp, ArchiveDatas.dicArchiveParams [strTemp]);
				if (i < ArchiveDatas.strArchiveParams.Length - 1) {
					strArchiveParams_Local += ",";
				}
			}
		}

		ObscuredPrefs.SetBool ("Minimap", bMinimap);
		ObscuredPrefs.SetBool ("MoveVPad", bMoveVPad);
		ObscuredPrefs.SetBool ("InServer", bIsRegistInServer);
		ObscuredPrefs.SetBool ("TipAutoTarget", bTipAutoTarget);
		ObscuredPrefs.SetBool ("Push", bPush);
		ObscuredPrefs.SetBool ("Tutorial", bTutorial);
		ObscuredPrefs.SetBool ("DelAD", bDelAD);
		ObscuredPrefs.SetBool ("AddSkillSlot2", bAddSkillSlot2);
		ObscuredPrefs.SetBool ("OpenSkillADSlot", bOpenSkillADSlot);
		ObscuredPrefs.SetBool ("TutorialSkip", bTutorialSkip);
		ObscuredPrefs.SetBool ("SFX", bSFX);
		ObscuredPrefs.SetBool ("BGM", bBGM);

		ObscuredPrefs.SetInt ("PVPRank", (int)ePVPRanking);
		ObscuredPrefs.SetInt ("LoginState", (int)eLoginState);

		ObscuredPrefs.SetInt ("RankPoint", nRankPoint);
		ObscuredPrefs.SetInt ("CurrentStage", nCurrentStageNum);
		ObscuredPrefs.SetInt ("InventoryCapacity", nInventoryCapacity);

		ObscuredPrefs.SetInt ("FireCount", nFire);
		ObscuredPrefs.SetInt ("IceCount", nIce);
		ObscuredPrefs.SetInt ("LightCount", nLight);
		ObscuredPrefs.SetInt ("WindCount", nWind);
		ObscuredPrefs.SetInt ("Coin", nCoin);
		ObscuredPrefs.SetInt ("Ruby", nRuby);
		ObscuredPrefs.SetInt ("Roon", nRoon);
		ObscuredPrefs.SetInt ("RevolutionStone", nRevolutionStone);
		ObscuredPrefs.SetInt ("Wins", nPVPWins);
		ObscuredPrefs.SetInt ("Draws", nPVPDraws);
		ObscuredPrefs.SetInt ("Loses", nPVPLoses);

		// The key text "Statusoint" is also used in Load; both must change together or the stored
		// value is lost.
		ObscuredPrefs.SetInt ("Statusoint", nStatusPoint);
		ObscuredPrefs.SetInt ("StatusAttackPointStep", nStatusAttackPointStep);
		ObscuredPrefs.SetInt ("StatusCriticalStep", nStatusCriticalStep);
		ObscuredPrefs.SetInt ("StatusHPStep", nStatusHPStep);

		ObscuredPrefs.SetInt ("RunSpeedStep", nUpgradeRunSpeedStep);
		ObscuredPrefs.SetInt ("MPRetentionStep", nUpgradeMpRetentionStep);
		ObscuredPrefs.SetInt ("BlinkCoolStep", nUpgradeBlinkCoolStep);
		ObscuredPrefs.SetInt ("GoldStep", nUpgradeGoldStep);
		ObscuredPrefs.SetInt ("RangeStep", nUpgradeRangeStep);
		ObscuredPrefs.SetInt ("HPPotionStep", nUpgradeHPPotionStep);
		ObscuredPrefs.SetInt ("ReloadStep", nUpgradeReloadStep);

		ObscuredPrefs.SetInt ("Check_Days", nCheck_Days);
		ObscuredPrefs.SetInt ("Check_Weeks", nCheck_Weeks);
		ObscuredPrefs.SetInt ("Check_Months", nCheck_Months);

		ObscuredPrefs.SetInt ("CurrentWeapon", nWeapon);
		ObscuredPrefs.SetInt ("CurrentCloth", nCloth);
		ObscuredPrefs.SetInt ("CurrentPet", nPet);

		ObscuredPrefs.SetInt ("Weapon_Idx", nWeapon_Idx);
		ObscuredPrefs.SetInt ("Cloth_Idx", nCloth_Idx);
		ObscuredPrefs.SetInt ("Pet_Idx", nPet_Idx);

		ObscuredPrefs.SetInt ("DailyLoopCount", (int)nDailyLoopCount);

		ObscuredPrefs.SetInt ("WeaponCard", (int)nWeaponCard);
		ObscuredPrefs.SetInt ("ClothCard", (int)nClothCard);
		ObscuredPrefs.SetInt ("PetCard", (int)nPetCard);
		ObscuredPrefs.SetInt ("ClothNormalCard", (int)nClothNormalCard);
		ObscuredPrefs.SetInt ("WeaponNormalCard", (int)nWeaponNormalCard);

		ObscuredPrefs.SetInt ("DailyPackOffset", (int)nDailyPackOffset);	// 데일리 패키지 구매 오프셋
		ObscuredPrefs.SetInt ("OpenPackageState", (int)nOpenPackageState);

		ObscuredPrefs.SetInt ("CurrOffGoldCount", (int)nCurrOffGoldCount);
		ObscuredPrefs.SetInt ("MaxOffGoldCount", (int)nMaxOffGoldCount);

		ObscuredPrefs.SetFloat ("DamageToWorldBoss", fDamageToWorldBoss);
		ObscuredPrefs.SetFloat ("DamageToLoonGolem", fDamageToLoonGolem);

		ObscuredPrefs.SetString ("UserID", strUserID);
		ObscuredPrefs.SetString ("NickName", strNickName);

		ObscuredPrefs.SetString ("SkillSlot1", strSkillSlot1);
		ObscuredPrefs.SetString ("SkillSlot2", strSkillSlot2);
		ObscuredPrefs.SetString ("SkillSlot3", strSkillSlot3);
		ObscuredPrefs.SetString ("SkillSlot4", strSkillSlot4);
		ObscuredPrefs.SetString ("SkillSlot5", strSkillSlot5);
		ObscuredPrefs.SetString ("SkillSlot6", strSkillSlot6);

		ObscuredPrefs.SetString ("PrevCheckedDate", strPrevCheckedDate);

		ObscuredPrefs.SetString ("SocialID", strSocialID);
		ObscuredPrefs.SetString ("ArchiveState_Local", strArchiveState_Local);
		ObscuredPrefs.SetString ("ArchiveParams_Local", strArchiveParams_Local);

		ObscuredPrefs.SetString ("DailyPackState", strDailyPackState);
		ObscuredPrefs.SetString ("DailyPackPrevGetDate", strDailyPackPrevGetDate);
		ObscuredPrefs.SetString ("CreateDate", strCreateDate);

		ObscuredPrefs.SetString ("PrevGamePostCheckDate", strPrevGamePostCheckDate);
		ObscuredPrefs.SetInt ("IsRecovUserState", (int)IsRecovUserState);

		ObscuredPrefs.SetInt ("RemainDD_0", (int)nRemainDD [0]);
		ObscuredPrefs.SetInt ("RemainDD_1", (int)nRemainDD [1]);

		ObscuredPrefs.SetInt ("RemainDD_AR_0", (int)nRemainDD_AR [0]);
		ObscuredPrefs.SetInt ("RemainDD_AR_1", (int)nRemainDD_AR [1]);

		// Dates are stored as yyyy-MM-dd HH:mm:ss strings and parsed back with DateTime.Parse in
		// Load, so sub-second precision is dropped.
		ObscuredPrefs.SetString ("Playing_FirstTime", Playing_FirstTime.ToString ("yyyy-MM-dd HH:mm:ss"));
		ObscuredPrefs.SetString ("Playing_Time", Playing_Time.ToString ("yyyy-MM-dd HH:mm:ss"));
		ObscuredPrefs.SetString ("View_Ad_DD_ToDay", View_Ad_DD_ToDay.ToString ("yyyy-MM-dd HH:mm:ss"));
		ObscuredPrefs.SetString ("Lobby_Double_Gold_Date", Lobby_Double_Gold_Date.ToString ("yyyy-MM-dd HH:mm:ss"));
		ObscuredPrefs.SetString ("DontView_Day", DontView_Day.ToString ("yyyy-MM-dd HH:mm:ss"));
		ObscuredPrefs.SetString ("DontBugReportView_Day", DontBugReportView_Day.ToString ("yyyy-MM-dd HH:mm:ss"));
		ObscuredPrefs.SetString ("DailyView_Once", DailyView_Once.ToString ("yyyy-MM-dd HH:mm:ss"));

		// Keys are 1-based (Day_1_check to Day_28_check) and the list must already hold 28
		// entries.
		for (int i = 0; i < 28; i++) {
			ObscuredPrefs.SetInt (string.Format ("Day_{0}_check", i + 1), liDayChecks [i]);
		}

		// 특별한 날
		ObscuredPrefs.SetString ("SpecialDailyDate", strSpecialDailyDate);
		ObscuredPrefs.SetString ("SpecialDailyStartDate", strSpecialDailyStartDate);

		for (int i = 0; i < 7; i++) {
			ObscuredPrefs.SetInt (string.Format ("SpecialDay_{0}_check", i + 1), liSpecialDayChecks [i]);
		}
	}
	/// <summary>
	/// Stores each item and skill state under its decrypted name, with no prefix.
	/// </summary>
	public static void BigDataSave()
	{
		foreach (KeyValuePair<ObscuredString, ObscuredInt> each in dicItemState) {
			ObscuredPrefs.SetInt (each.Key.GetDecrypted (), each.Value.GetDecrypted ());
		}
		foreach (KeyValuePair<ObscuredString, ObscuredInt> each in dicSkillState) {
			ObscuredPrefs.SetInt (each.Key.GetDecrypted (), each.Value.GetDecrypted ());
		}
	}
	/// <summary>
	/// Concatenates the flags and compares with 28 ones, so it is true only when there are exactly
	/// 28 entries, each exactly 1; a 2 or a missing slot makes it false.
	/// </summary>
	public static bool IsAllDailyCheck()
	{
		string strTemp = string.Empty;
		for (int i = 0; i < liDayChecks.Count; i++) {
			strTemp += string.Format ("{0}", liDayChecks [i]);
		}
		if (strTemp.Equals ("1111111111111111111111111111")) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Same check for the seven special-day flags against seven ones.
	/// </summary>
	public static bool IsAllSpecialCheck()
	{
		string strTemp = string.Empty;
		for (int i = 0; i < liSpecialDayChecks.Count; i++) {
			strTemp += string.Format ("{0}", liSpecialDayChecks [i]);
		}
		if (strTemp.Equals ("1111111")) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Writes Stage_1_State upward for every list entry, which is nMaxStageNum entries after
	/// InitData.
	/// </summary>
	public static void StageSave()
	{
		for (int i = 0; i < liClearState.Count; i++) {
			ObscuredPrefs.SetInt (string.Format ("Stage_{0}_State", i + 1), liClearState [i]);
		}
	}
	/// <summary>
	/// Sets the key but does not flush; the value reaches storage at the next ObscuredPrefs.Save.
	/// </summary>
	public static void SaveLastedTime(DateTime _date)
	{
		LastPlay_Time = _date;
		ObscuredPrefs.SetString ("LastPlay_Time", LastPlay_Time.ToString ("yyyy-MM-dd HH:mm:ss"));
	}
	/// <summary>
	/// Falls back to DateTime.MinValue when nothing is stored.
	/// </summary>
	public static void LoadLastedTime()
	{
		string sTemp = ObscuredPrefs.GetString ("LastPlay_Time", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		LastPlay_Time = DateTime.Parse (sTemp);
	}

	/// <summary>
	/// Reads every field back with defaults that match InitData; it indexes liDayChecks,
	/// liSpecialDayChecks and liClearState directly, so InitData must have sized them first.
	/// </summary>
	public static void Load()
	{
		bMinimap = ObscuredPrefs.GetBool ("Minimap", true);
		bMoveVPad = ObscuredPrefs.GetBool ("MoveVPad", true);
		bIsRegistInServer = ObscuredPrefs.GetBool ("InServer", false);
		bTipAutoTarget = ObscuredPrefs.GetBool ("TipAutoTarget", true);
		bPush = ObscuredPrefs.GetBool ("Push", true);
		bTutorial = ObscuredPrefs.GetBool ("Tutorial", true);
		bDelAD = ObscuredPrefs.GetBool ("DelAD", false);
		bAddSkillSlot2 = ObscuredPrefs.GetBool ("AddSkillSlot2", false);
		bOpenSkillADSlot = ObscuredPrefs.GetBool ("OpenSkillADSlot", false);
		bSFX = ObscuredPrefs.GetBool ("SFX", true);
		bBGM = ObscuredPrefs.GetBool ("BGM", true);
		bTutorialSkip = ObscuredPrefs.GetBool ("TutorialSkip", false);
		ePVPRanking = (PVP_RANK)ObscuredPrefs.GetInt ("PVPRank", (int)PVP_RANK.RANK_Bronze);
		eLoginState = (LOGIN_STATE)ObscuredPrefs.GetInt ("LoginState", (int)LOGIN_STATE.LOGIN_NONE);
		nRankPoint = ObscuredPrefs.GetInt ("RankPoint", 0);

		nCurrentStageNum = ObscuredPrefs.GetInt ("CurrentStage", 1);
		nInventoryCapacity = ObscuredPrefs.GetInt ("InventoryCapacity", 40);

		nFire = ObscuredPrefs.GetInt ("FireCount", 0);
		nIce = ObscuredPrefs.GetInt ("IceCount", 0);
		nLight = ObscuredPrefs.GetInt ("LightCount", 0);
		nWind = ObscuredPrefs.GetInt ("WindCount", 0);
		nCoin = ObscuredPrefs.GetInt ("Coin", 0);
		nRuby = ObscuredPrefs.GetInt ("Ruby", 0);
		nRoon = ObscuredPrefs.GetInt ("Roon", 0);
		nRevolutionStone = ObscuredPrefs.GetInt ("RevolutionStone", 0);
		nPVPWins = ObscuredPrefs.GetInt ("Wins", 0);
		nPVPDraws = ObscuredPrefs.GetInt ("Draws", 0);
		nPVPLoses = ObscuredPrefs.GetInt ("Loses", 0);

		nStatusPoint = ObscuredPrefs.GetInt ("Statusoint", 0);
		nStatusAttackPointStep = ObscuredPrefs.GetInt ("StatusAttackPointStep", 0);
		nStatusCriticalStep = ObscuredPrefs.GetInt ("StatusCriticalStep", 0);
		nStatusHPStep = ObscuredPrefs.GetInt ("StatusHPStep", 0);

		nUpgradeRunSpeedStep = ObscuredPrefs.GetInt ("RunSpeedStep", 0);
		nUpgradeMpRetentionStep = ObscuredPrefs.GetInt ("MPRetentionStep", 0);
		nUpgradeBlinkCoolStep = ObscuredPrefs.GetInt ("BlinkCoolStep", 0);
		nUpgradeGoldStep = ObscuredPrefs.GetInt ("GoldStep", 0);
		nUpgradeRangeStep = ObscuredPrefs.GetInt ("RangeStep", 0);
		nUpgradeHPPotionStep = ObscuredPrefs.GetInt ("HPPotionStep", 0);
		nUpgradeReloadStep = ObscuredPrefs.GetInt ("ReloadStep", 0);

		nCheck_Days = ObscuredPrefs.GetInt ("Check_Days", 0);
		nCheck_Weeks = ObscuredPrefs.GetInt ("Check_Weeks", 0);
		nCheck_Months = ObscuredPrefs.GetInt ("Check_Months", 0);

		nWeapon = ObscuredPrefs.GetInt ("CurrentWeapon", ItemData.nWeaponID);
		nCloth = ObscuredPrefs.GetInt ("CurrentCloth", ItemData.nClothID);
		nPet = ObscuredPrefs.GetInt ("CurrentPet", -1);

		nWeapon_Idx = ObscuredPrefs.GetInt ("Weapon_Idx", -1);
		nCloth_Idx = ObscuredPrefs.GetInt ("Cloth_Idx", -1);
		nPet_Idx = ObscuredPrefs.GetInt ("Pet_Idx", -1);

		nDailyLoopCount = ObscuredPrefs.GetInt ("DailyLoopCount", 1);

		nWeaponCard = ObscuredPrefs.GetInt ("WeaponCard", 0);
		nClothCard = ObscuredPrefs.GetInt ("ClothCard", 0);
		nPetCard = ObscuredPrefs.GetInt ("PetCard", 0);
		nClothNormalCard = ObscuredPrefs.GetInt ("ClothNormalCard", 0);
		nWeaponNormalCard = ObscuredPrefs.GetInt ("WeaponNormalCard", 0);

		nDailyPackOffset = ObscuredPrefs.GetInt ("DailyPackOffset", -1);
		nOpenPackageState = ObscuredPrefs.GetInt ("OpenPackageState", -1);

		nCurrOffGoldCount = ObscuredPrefs.GetInt ("CurrOffGoldCount", 0);
		nMaxOffGoldCount = ObscuredPrefs.GetInt ("MaxOffGoldCount", 20000);

		fDamageToWorldBoss = ObscuredPrefs.GetFloat ("DamageToWorldBoss", 0.0f);
		fDamageToLoonGolem = ObscuredPrefs.GetFloat ("DamageToLoonGolem", 0.0f);

		// When no nickname is stored, it builds the same seconds-since-startup default as
		// InitData.
		strNickName = ObscuredPrefs.GetString ("NickName", string.Format ("LittleMage:{0}", Convert.ToInt32 (Time.time)));

		strSkillSlot1 = ObscuredPrefs.GetString ("SkillSlot1", string.Empty);
		strSkillSlot2 = ObscuredPrefs.GetString ("SkillSlot2", string.Empty);
		strSkillSlot3 = ObscuredPrefs.GetString ("SkillSlot3", string.Empty);
		strSkillSlot4 = ObscuredPrefs.GetString ("SkillSlot4", string.Empty);
		strSkillSlot5 = ObscuredPrefs.GetString ("SkillSlot5", string.Empty);
		strSkillSlot6 = ObscuredPrefs.GetString ("SkillSlot6", string.Empty);

		strPrevCheckedDate = ObscuredPrefs.GetString ("PrevCheckedDate", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));

		strSocialID = ObscuredPrefs.GetString ("SocialID", string.Empty);
		strArchiveState_Local = ObscuredPrefs.GetString ("ArchiveState_Local", string.Empty);
		strArchiveParams_Local = ObscuredPrefs.GetString ("ArchiveParams_Local", string.Empty);
		strDailyPackState = ObscuredPrefs.GetString ("DailyPackState", "0000000000");
		strDailyPackPrevGetDate = ObscuredPrefs.GetString ("DailyPackPrevGetDate", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		strCreateDate = ObscuredPrefs.GetString ("CreateDate", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));

		strPrevGamePostCheckDate = ObscuredPrefs.GetString ("PrevGamePostCheckDate", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		IsRecovUserState = ObscuredPrefs.GetInt ("IsRecovUserState", 0);

		// Replaces the arrays with new ones built from stored values, defaulting to 1 and 2 as in
		// InitData.
		nRemainDD = new ObscuredInt[2] { ObscuredPrefs.GetInt ("RemainDD_0", 1), ObscuredPrefs.GetInt ("RemainDD_1", 1) };
		nRemainDD_AR = new ObscuredInt[2] { ObscuredPrefs.GetInt ("RemainDD_AR_0", 2), ObscuredPrefs.GetInt ("RemainDD_AR_1", 2) };

		string sTemp_Playing_FirstTime = ObscuredPrefs.GetString ("Playing_FirstTime", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		string sTemp_Playing_Time = ObscuredPrefs.GetString ("Playing_Time", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		string sTemp_View_Ad_DD_ToDay = ObscuredPrefs.GetString ("View_Ad_DD_ToDay", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		string sTemp_Lobby_Double_Gold_Date = ObscuredPrefs.GetString ("Lobby_Double_Gold_Date", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		string sTemp_DontView_Day = ObscuredPrefs.GetString ("DontView_Day", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		string sTemp_DontBugReportView_Day = ObscuredPrefs.GetString ("DontBugReportView_Day", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		string sTemp_DailyView_Once = ObscuredPrefs.GetString ("DailyView_Once", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		Playing_FirstTime = DateTime.Parse (sTemp_Playing_FirstTime);
		Playing_Time = DateTime.Parse (sTemp_Playing_Time);
		View_Ad_DD_ToDay = DateTime.Parse (sTemp_View_Ad_DD_ToDay);
		Lobby_Double_Gold_Date = DateTime.Parse (sTemp_Lobby_Double_Gold_Date);
		DontView_Day = DateTime.Parse (sTemp_DontView_Day);
		DontBugReportView_Day = DateTime.Parse (sTemp_DontBugReportView_Day);
		DailyView_Once = DateTime.Parse (sTemp_DailyView_Once);

		// With no stored state it pads one '0' per achievement; otherwise each character is parsed
		// as one digit into dicArchs[i + 1], up to the shorter of the two lengths.
		if (string.IsNullOrEmpty (strArchiveState_Local)) {
			for (int i = 0; i < ArchiveDatas.dicArchs.Count; i++) {
				strArchiveState_Local += "0";
			}
		} else {
			for (int i = 0; i < ArchiveDatas.dicArchs.Count && i < strArchiveState_Local.GetDecrypted ().Length; i++) {
				int nArchiveState = int.Parse(Convert.ToString (strArchiveState_Local.GetDecrypted () [i]));
				ArchiveDatas.dicArchs [i + 1].nState = nArchiveState;
			}
		}
		if (string.IsNullOrEmpty (strArchiveParams_Local)) {
			for (int i = 0; i < ArchiveDatas.strArchiveParams.Length; i++) {
				strArchiveParams_Local += string.Format ("{0}:0", ArchiveDatas.strArchiveParams [i]);
				if (i < ArchiveDatas.strArchiveParams.Length - 1) {
					strArchiveParams_Local += ",";
				}
			}
		} else {
			// Each comma-separated entry must contain a ':' or reading index 1 throws; assigning
			// through the indexer adds names missing from the dictionary.
			string[] strArchiveTemp = strArchiveParams_Local.GetDecrypted().Split (',');
			for (int i = 0; i < strArchiveTemp.Length; i++) {
				string[] strArchiveTempTwo = strArchiveTemp [i].Split (':');
				string key = strArchiveTempTwo [0];
				string values = strArchiveTempTwo [1];
				ArchiveDatas.dicArchiveParams [key] = int.Parse (values);
			}
		}
		for (int i = 0; i < 28; i++) {
			liDayChecks [i] = ObscuredPrefs.GetInt (string.Format ("Day_{0}_check", i + 1), 0);
		}

		// 특별한 날
		string sTemp_SpecDD = ObscuredPrefs.GetString ("SpecialDailyDate", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		string sTemp_SpecDD_Start = ObscuredPrefs.GetString ("SpecialDailyStartDate", DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss"));
		strSpecialDailyDate = sTemp_SpecDD;
		strSpecialDailyStartDate = sTemp_SpecDD_Start;

		for (int i = 0; i < 7; i++) {
			liSpecialDayChecks [i] = ObscuredPrefs.GetInt (string.Format ("SpecialDay_{0}_check", i + 1), 0);
		}

		// Only names already in the dictionaries are reloaded, so item and skill registration
		// elsewhere has to run before Load to restore their values.
		List<ObscuredString> itemKeys = new List<ObscuredString>(dicItemState.Keys);
		List<ObscuredString> skillKeys = new List<ObscuredString>(dicSkillState.Keys);

		for (int i = 0; i < itemKeys.Count; i++)
		{
			string str = itemKeys [i].GetDecrypted ();
			SetItemState (str, ObscuredPrefs.GetInt (str, 0));
		}
		for (int i = 0; i < skillKeys.Count; i++)
		{
			string str = skillKeys [i].GetDecrypted ();
			SetSkillState (str, ObscuredPrefs.GetInt (str, 0));
		}

		// Loops over nMaxStageNum rather than the list count, so the list must hold at least that
		// many entries.
		for (int i = 0; i < nMaxStageNum; i++) {
			liClearState [i] = ObscuredPrefs.GetInt (string.Format ("Stage_{0}_State", i + 1), 0);
		}
		// Stage 1 is always unlocked, even on empty storage.
		if ((int)liClearState [0] == 0) {
			liClearState [0] = 1;
		}

		UserInventoryCtrl.LoadInventory_Bin ();
		// Rebuilt with Add after Clear so the seven keys exist again with the loaded step values
		// for DataSave to read.
		dicSteps.Clear ();
		dicSteps.Add((ObscuredString)"RunSpeedStep", nUpgradeRunSpeedStep);
		dicSteps.Add((ObscuredString)"MPRetentionStep", nUpgradeMpRetentionStep);
		dicSteps.Add((ObscuredString)"BlinkCoolStep", nUpgradeBlinkCoolStep);
		dicSteps.Add((ObscuredString)"GoldStep", nUpgradeGoldStep);
		dicSteps.Add((ObscuredString)"RangeStep", nUpgradeRangeStep);
		dicSteps.Add((ObscuredString)"HPPotionStep", nUpgradeHPPotionStep);
		dicSteps.Add((ObscuredString)"ReloadStep", nUpgradeReloadStep);

		HiddenStatus.Instance.Load ();
		CouponDB.Load ();
	}

	/// <summary>
	/// Adds the name or overwrites its value; the string converts implicitly to an ObscuredString
	/// key.
	/// </summary>
	public static void SetItemState(string _name, int _state)
	{
		ObscuredInt itemState = 0;
		if (dicItemState.TryGetValue(_name, out itemState))
		{
			dicItemState[_name] = _state;
		}
		else
		{
			dicItemState.Add(_name, _state);
		}
	}
	/// <summary>
	/// Returns 0 for unknown names, the same value ResetData writes for known ones.
	/// </summary>
	public static int GetItemState(string _name)
	{
		ObscuredInt itemState = 0;
		if (dicItemState.TryGetValue(_name, out itemState))
		{
			return itemState;
		}
		return 0;
	}
	/// <summary>
	/// Returns null when the ID is not in ItemData.dicItemDB, which InitData clears.
	/// </summary>
	public static ItemData GetItemData(int _id)
	{
		ItemData TempData = null;

		if (ItemData.dicItemDB.TryGetValue (_id, out TempData)) {
			return TempData;
		}
		return null;
	}
	public static void SetSkillState(string _name, int _state)
	{
		ObscuredInt skillState = 0;
		if (dicSkillState.TryGetValue(_name, out skillState))
		{
			dicSkillState[_name] = _state;
		}
		else
		{
			dicSkillState.Add(_name, _state);
		}
	}
	public static int GetSkillState(string _name)
	{
		ObscuredInt skillState = 0;
		if (dicSkillState.TryGetValue(_name, out skillState))
		{
			return skillState;
		}
		return 0;
	}

	/// <summary>
	/// Stage numbers are 1-based; 0 or anything above the list count throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public static void SetStageStage (int _stage, int _state)
	{
		liClearState [_stage - 1] = _state;
	}

	public static int GetStageState (int _stage)
	{
		return liClearState [_stage - 1];
	}

	/// <summary>
	/// Reuses an active object tagged Player when FindPlayer returns one; otherwise it instantiates
	/// the cloth prefab and, when _inroby is true, attaches and initializes AutoPlayerInRoby.
	/// </summary>
	public static GameObject CreatePlayer(string _prefabname, bool _inroby = true)
	{
		GameObject pPlayer = FindPlayer ();
		if (pPlayer == null) {
			GameObject objPlayer = UnityEngine.Object.Instantiate<GameObject> (ItemStates.Instance.GetClothFromDictionary (_prefabname));
			objPlayer.name = _prefabname;
			if (_inroby) {
				AutoPlayerInRoby player = objPlayer.AddComponent<AutoPlayerInRoby> ();
				player.Init ();
			}
			return objPlayer;
		}
		return pPlayer;
	}
	/// <summary>
	/// Always instantiates a new object without looking for an existing player or adding the lobby
	/// component.
	/// </summary>
	public static GameObject CreatePVPPlayer(string _prefabname)
	{
		GameObject objPlayer = UnityEngine.Object.Instantiate<GameObject> (ItemStates.Instance.GetClothFromDictionary (_prefabname));
		objPlayer.name = _prefabname;
		return objPlayer;
	}
	public static GameObject CreatePlayer_Network(string _prefabname)
	{
		GameObject objPlayer = UnityEngine.Object.Instantiate<GameObject> (ItemStates.Instance.GetClothFromDictionary (_prefabname));
		return objPlayer;
	}
	/// <summary>
	/// Treats an inactive Player-tagged object the same as none, so CreatePlayer then builds a new
	/// one.
	/// </summary>
	public static GameObject FindPlayer()
	{
		GameObject findObjPlayer = GameObject.FindGameObjectWithTag ("Player");

		if (findObjPlayer && findObjPlayer.activeInHierarchy == false) {
			return null;
		} else if (findObjPlayer && findObjPlayer.activeInHierarchy == true) {
			return findObjPlayer;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Queues a mail in liPosts from the current game time, expiring seven days later; the default
	/// present string is Coin+1000/.
	/// </summary>
	public static void SendPost_LocalToLocal(string _body = "Thanks you, Playing My Game!", string _present = "Coin+1000/")
	{
		PostData postdata = new PostData ();

		DateTime dtNow = GameTime.Now;
		DateTime dtTimeLimit = dtNow.AddDays (7.0f);
		postdata.nIdx = 0;
		postdata.bRecv = false;
		postdata.RecvTime = dtNow.ToString ("yyyy-MM-dd HH:mm:ss");
		postdata.strSender = "LittleMage";
		postdata.strReciver = strUserID.GetDecrypted();
		postdata.strBody = _body;
		postdata.present = _present;
		postdata.MaxTime = dtTimeLimit.ToString ("yyyy-MM-dd HH:mm:ss");

		// The key is parsed back from the seconds-resolution string, so two posts in the same
		// second collide.
		DateTime key = DateTime.Parse (postdata.RecvTime);

		if (!liPosts.ContainsKey (key)) {
			liPosts.Add (key, postdata);
		} else {
			key = key.AddMinutes (1.0f);
			dtTimeLimit = key.AddDays (7.0f);
			postdata.RecvTime = key.ToString ("yyyy-MM-dd HH:mm:ss");
			postdata.MaxTime = dtTimeLimit.ToString ("yyyy-MM-dd HH:mm:ss");

			if (!liPosts.ContainsKey (key)) {
				liPosts.Add (key, postdata);
			}
		}
	}
	/// <summary>
	/// _idx is a position in time order, not a post's nIdx, and must be below liPosts.Count.
	/// </summary>
	public static void DelPost(int _idx)
	{
		liPosts.RemoveAt (_idx);
	}

	/// <summary>
	/// Adds the pet, with a blank PetData when none is given; for an existing pet it replaces the
	/// data only when _data is not null.
	/// </summary>
	public static void SetPetInfo(string _name, PetData _data = null)
	{
		if (liPets.IndexOfKey (_name) < 0) {
			if (_data != null) {
				liPets.Add (_name, _data);
			} else {
				liPets.Add (_name, new PetData ());
			}
		} else {
			if (_data != null) {
				liPets [_name] = _data;
			}
		}
	}
	public static PetData GetPetInfo(string _name)
	{
		if (liPets.IndexOfKey (_name) > -1) {
			return liPets [_name];
		}
		return null;
	}
	/// <summary>
	/// Step divided by nMaxPetAddonStep: step 7 with the default of 10 gives 0.7; unknown names
	/// give 0.
	/// </summary>
	public static float GetPetAddAttackRatio(string _name)
	{
		if (liPets.IndexOfKey (_name) > -1) {
			return (float)liPets [_name].nAddAttackStep / (float)nMaxPetAddonStep;
		}
		return 0.0f;
	}
	public static float GetPetAddNormalAttackRatio(string _name)
	{
		if (liPets.IndexOfKey (_name) > -1) {
			return (float)liPets [_name].nAddNormalRatioStep / (float)nMaxPetAddonStep;
		}
		return 0.0f;
	}
	/// <summary>
	/// Maps steps to a cooldown multiplier from 1.0 at step 0 down to 0.8 at step 10, for example
	/// step 5 gives 0.9; unknown names give 0.
	/// </summary>
	public static float GetPetAddCooldownRatio(string _name)
	{
		if (liPets.IndexOfKey (_name) > -1) {
			return 1.0f - ((float)liPets [_name].nAddCooldownStep / (float)nMaxPetAddonStep * 0.2f);
		}
		return 0.0f;
	}
	/// <summary>
	/// Random.Range with int arguments excludes the maximum, so each step is rolled in 0..10
	/// inclusive.
	/// </summary>
	public static void InitPetAddon(string _name)
	{
		if (liPets.IndexOfKey (_name) > -1) {
			PetData _petData = liPets [_name];
			_petData.nAddAttackStep = UnityEngine.Random.Range (0, 10 + 1);
			_petData.nAddNormalRatioStep = UnityEngine.Random.Range (0, 10 + 1);
			_petData.nAddCooldownStep = UnityEngine.Random.Range (0, 10 + 1);
		}
	}
	public static void DelPetInfo(string _name)
	{
		liPets.Remove (_name);
	}

	/// <summary>
	/// Quadratic Bézier point; at ratio 0.5 the result is 0.25 * start + 0.5 * mid + 0.25 * end.
	/// </summary>
	public static Vector3 Bazier_3(float _ratio, Vector3 _start, Vector3 _mid, Vector3 _end)
	{
		return Mathf.Pow (1 - _ratio, 2) * _start + 2 * _ratio * (1 - _ratio) * _mid + Mathf.Pow (_ratio, 2) * _end;
	}
	/// <summary>
	/// Cubic Bézier point with weights (1-t)^3, 3t(1-t)^2, 3t^2(1-t) and t^3, which sum to 1 for
	/// any t.
	/// </summary>
	public static Vector3 Bazier_4(float _ratio, Vector3 _v0, Vector3 _v1, Vector3 _v2, Vector3 _v3)
	{
		return Mathf.Pow (1 - _ratio, 3) * _v0 + 3 * _ratio * _v1 * Mathf.Pow (1 - _ratio, 2) + 3 * _v2 * Mathf.Pow (_ratio, 2) * (1 - _ratio) + _v3 * Mathf.Pow (_ratio, 3);
	}

	/// <summary>
	/// Returns a diagonal unit direction from the signs of b - a, with equal coordinates counted as
	/// positive: a (0,0) to b (3,-1) gives (1,-1) normalized, about (0.707,-0.707).
	/// </summary>
	public static Vector2 GetNormal2D_AtoB(Vector2 _a, Vector2 _b)
	{
		Vector2 _normal = Vector2.zero;
		if (_a.x > _b.x) {
			_normal.x = -1.0f;
		} else if (_a.x <= _b.x) {
			_normal.x = 1.0f;
		}
		if (_a.y > _b.y) {
			_normal.y = -1.0f;
		} else if (_a.y <= _b.y) {
			_normal.y = 1.0f;
		}
		return _normal.normalized;
	}

	/// <summary>
	/// The monster's fUnCritical is added to the player's critical chance and compared with
	/// Random.value in 0..1, so a sum of 1 or more always crits and 0 or less never does.
	/// </summary>
	public static bool IsPlayerCriticalAttack (GameObject _mob, GameObject _player = null)
	{
		if (_player == null)
			return false;

		float nTempRatio_Mob = 0.0f;
		float nTempRatio_Player = (float)_player.GetComponent<PlayerCtrl> ().info.fCritical;

		if (_mob != null && _mob.GetComponent<MonsterBase> () != null) {
			nTempRatio_Mob = (float)_mob.GetComponent<MonsterBase> ().info.fUnCritical;
			nTempRatio_Player += nTempRatio_Mob;
		}

		if (nTempRatio_Player > 0 && UnityEngine.Random.value <= nTempRatio_Player) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Power = (base HP + cloth HP + 2 per HP step) * 0.4 + (base attack + weapon attack + 0.1 per
	/// attack step) * 3 + weapon critical + 0.5 per critical step; with defaults and no gear, 20 *
	/// 0.4 + 4 * 3 = 20.
	/// </summary>
	public static float GetPlayerPower(GameObject _player = null)
	{
		float nTempValue = 0.0f;
		if (_player == null)
			return 1f;

		PlayerCtrl pPlayerCtrl = _player.GetComponent<PlayerCtrl> ();

		float nDefaultAtt = fDefaultPlayerAtt;
		float nDefaultHP = fDefaultPlayerHP;
		float nDefaultCritical = fDefaultPlayerCritical;

		float nWeq_Atk = 0.0f;
		float nWeq_Cri = 0.0f;
		float nCls_Hp = 0.0f;

		if (pPlayerCtrl.weapon != null) {
			nWeq_Atk = pPlayerCtrl.weapon.fAttack;
			// With an inventory index, the weapon's own fAttack is replaced by the level and
			// upgrade table value and its rolled critical is added.
			if (nWeapon_Idx > -1) {
				nWeq_Atk = AppData.GetWeaponAttack (pPlayerCtrl.weapon.nLevel, ItemStates.liInven [nWeapon_Idx].Upgrade);
				nWeq_Cri = ItemStates.liInven [nWeapon_Idx].Critical;
			}
		}
		// Cloth HP counts only when the equipped cloth ID is above the base cloth ID.
		if (nCloth > ItemData.nClothID) {
			nCls_Hp = (float)AppData.GetItemData (nCloth).fMaxHP;
			if (nCloth_Idx > -1) {
				nCls_Hp = AppData.GetClothHealthPoint (AppData.GetItemData (nCloth).nLevel, ItemStates.liInven [nCloth_Idx].Upgrade);
			}
		}

		float nTempHP = nStatusHPStep * 2;
		float nTempAtt = nStatusAttackPointStep * 0.1f;
		float nTempCri = nStatusCriticalStep * 0.5f;

		nTempValue = ((nDefaultHP + nCls_Hp + nTempHP) * 0.4f) + ((nDefaultAtt + nWeq_Atk + nTempAtt) * 3.0f) + (nWeq_Cri + nTempCri);
		return nTempValue;
	}
	/// <summary>
	/// Damage is 5% of power, so the default power of 20 deals 1.0; the tutorial mode overrides
	/// this with a fixed 10.
	/// </summary>
	public static float GetPlayerDm(GameObject _player = null)
	{
		float damageValue = 0.0f;
		if (_player == null)
			return 1f;

		float powerValue = GetPlayerPower (_player);

		damageValue = powerValue * 0.05f;

		if (eMainMode == MAIN_MODE.Main_Tutorial) {
			damageValue = 10.0f;
		}

		return damageValue;
	}
	/// <summary>
	/// Multiplies the basic damage by the skill's fDamageRatio; the early return of 1 applies only
	/// when both arguments are null.
	/// </summary>
	public static float GetPlayerSkillDm(GameObject _player = null, SkillBaseCtrl _skill = null)
	{
		float damageValue = 0.0f;
		if (_player == null && _skill == null)
			return 1f;

		damageValue = GetPlayerDm (_player);
		float Ratio = _skill.fDamageRatio;

		damageValue *= Ratio;

		return damageValue;
	}

	/// <summary>
	/// Builds type-seconds-startup-random, with the last three in hex: seconds since 1970-01-01
	/// 08:00 UTC by game time, whole seconds of Time.time and a random number below 1000000000.
	/// </summary>
	public static string GetUniqueObjectID (string _type)
	{
		System.Random rand = new System.Random();
		System.DateTime baseTime = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);

		double nowTime = (GameTime.Now - baseTime).TotalSeconds;

		string keyStr = string.Format ("{0}-{1:X}-{2:X}-{3:X}",  _type, Convert.ToInt32 (nowTime), Convert.ToInt32 (Time.time), rand.Next(1000000000));

		return keyStr;
	}
	public static string GetUUID ()
	{
		// Same scheme as GetUniqueObjectID, with the system language and platform string in front
		// instead of a type.
		System.Random rand = new System.Random();
		System.DateTime baseTime = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);

		double nowTime = (GameTime.Now - baseTime).TotalSeconds;

		string keyStr = string.Format ("{0}-{1}-{2:X}-{3:X}-{4:X}",  Application.systemLanguage, strPlattform, Convert.ToInt32 (nowTime), Convert.ToInt32 (Time.time), rand.Next(1000000000));

		return keyStr;
	}

	/// <summary>
	/// Builds NNNN-NNNN-XXXX-XXXX, where each X is 65 plus 0..25, so 'A' to 'Z', and each N group
	/// is 1000..9999; a _sign other than -1 replaces the second number group.
	/// </summary>
	public static string GetCouponID (int _sign = -1)
	{
		string str1 = string.Empty;
		string str2 = string.Empty;
		for(int i = 0; i < 4; ++i) {
			str1 += Convert.ToChar(UnityEngine.Random.Range(0, 26) + 65);
		}
		for(int i = 0; i < 4; ++i) {
			str2 += Convert.ToChar(UnityEngine.Random.Range(0, 26) + 65);
		}

		string id = string.Empty;
		if (_sign == -1) {
			id = string.Format ("{0:####}-{1:####}-{2}-{3}", UnityEngine.Random.Range(1000, 10000), UnityEngine.Random.Range(1000, 10000), str1, str2);
		} else {
			id = string.Format ("{0:####}-{1:####}-{2}-{3}", UnityEngine.Random.Range(1000, 10000), _sign, str1, str2);
		}
		return id;
	}
	/// <summary>
	/// FileMode.Create overwrites any existing file; the body is written as one line in UTF-8.
	/// </summary>
	public static void CreateFile(string _path_name, string _body)
	{
		FileStream pFile = new FileStream (_path_name, FileMode.Create, FileAccess.Write);
		StreamWriter write = new StreamWriter (pFile, Encoding.UTF8);

		write.WriteLine (_body);
		write.Flush ();
		write.Close ();
		pFile.Close ();
	}

	/// <summary>
	/// True when the distance is within _min; the float.Epsilon default makes it true only for
	/// practically identical points.
	/// </summary>
	public static bool IsSamePosition (Vector2 _a, Vector2 _b, float _min = float.Epsilon)
	{
		return (Vector2.Distance (_a, _b) <= _min);
	}
	/// <summary>
	/// Bands: 0-999 Bronze, 1000-1999 Silver, 2000-2499 Gold, 2500-2999 Platinum, 3000-3499 Dia,
	/// 3500-3999 Master, 4000 and up GrandMaster; 2750 gives Platinum, and negative values stay
	/// Bronze.
	/// </summary>
	public static PVP_RANK GetTier (int _rp)
	{
		PVP_RANK ret = PVP_RANK.RANK_Bronze;
		if (0 <= _rp && _rp < 1000)	{
			ret = PVP_RANK.RANK_Bronze;
		} else if (1000 <= _rp && _rp < 2000) {
			ret = PVP_RANK.RANK_Silver;
		} else if (2000 <= _rp && _rp < 2500) {
			ret = PVP_RANK.RANK_Gold;
		} else if (2500 <= _rp && _rp < 3000) {
			ret = PVP_RANK.RANK_Platinum;
		} else if (3000 <= _rp && _rp < 3500) {
			ret = PVP_RANK.RANK_Dia;
		} else if (3500 <= _rp && _rp < 4000) {
			ret = PVP_RANK.RANK_Master;
		} else if (4000 <= _rp && _rp < 4500) {
			ret = PVP_RANK.RANK_GrandMaster;
		} else if (4500 <= _rp) {
			ret = PVP_RANK.RANK_GrandMaster;
			ServerlessManager.Instance.bUsingCautionPopup = false;
			ServerlessManager.Instance.Get_From_Server_UserPVPRank (new ServerlessManager.Getter((object result) =>
				{
					float values = (float)result;
					if (values <= 0.01f)
					{
						ePVPRanking = PVP_RANK.RANK_Ranker500;
					}
				}), null);
		}
		return ret;
	}
	public static void SetStageClearRec (int _stage, float _time)
	{
		string strstagetime = string.Format ("stage_{0}_rec_time", _stage);
		ObscuredPrefs.SetFloat (strstagetime, _time);
	}
	/// <summary>
	/// Returns 9999999 when no record is stored, so any real clear time compares as better.
	/// </summary>
	public static float GetStageClearRec (int _stage)
	{
		string strstagetime = string.Format ("stage_{0}_rec_time", _stage);
		float ftime = 9999999f;
		if (ObscuredPrefs.HasKey (strstagetime)) {
			ftime = ObscuredPrefs.GetFloat (strstagetime);
		}
		return ftime;
	}
	/// <summary>
	/// Returns [attack, critical, HP] as boxed floats; with defaults and no gear or steps that is
	/// [4, 0, 20], and gear bonuses require valid inventory indexes.
	/// </summary>
	public static object[] GetPlayerStatus ()
	{
		object[] arrstatus = new object[3];
		float fatt = fDefaultPlayerAtt;
		float fcritical = fDefaultPlayerCritical;
		float fhp = fDefaultPlayerHP;
		if (nWeapon > ItemData.nWeaponID) {
			fatt += AppData.GetWeaponAttack (AppData.GetItemData (nWeapon).nLevel, ItemStates.liInven [nWeapon_Idx].Upgrade);
			fcritical += ItemStates.liInven [nWeapon_Idx].Critical;
		}
		if (nCloth > ItemData.nClothID) {
			fhp += AppData.GetClothHealthPoint (AppData.GetItemData (nCloth).nLevel, ItemStates.liInven [nCloth_Idx].Upgrade);
		}

		arrstatus [0] = fatt + ((int)nStatusAttackPointStep * 0.1f);
		arrstatus [1] = fcritical + ((int)nStatusCriticalStep * 0.5f);
		arrstatus [2] = fhp + ((int)nStatusHPStep * 2f);
		return arrstatus;
	}

	/// <summary>
	/// _level indexes a five-entry table (0..4) and the bonus grows linearly with upgrade: level 2,
	/// upgrade 3 gives 0.9 * 3 = 2.7.
	/// </summary>
	public static float GetWeaponUpgradeAttack(int _level, int _upgrade)
	{
		ObscuredFloat[] arrUpgAttack = new ObscuredFloat[] { 0.3f, 0.6f, 0.9f, 1.2f, 1.5f };
		return (float)arrUpgAttack [_level] * _upgrade;
	}
	/// <summary>
	/// Base attack by level plus the upgrade bonus: level 2, upgrade 3 gives 8.0 + 2.7 = 10.7.
	/// </summary>
	public static float GetWeaponAttack(int _level, int _upgrade)
	{
		ObscuredFloat[] arrAttMax = new ObscuredFloat[] { 3.0f, 5.0f, 8.0f, 12.0f, 17.5f };
		return (float)arrAttMax [_level] + GetWeaponUpgradeAttack (_level, _upgrade);
	}

	public static float GetWeaponMinCritical (int _level)
	{
		ObscuredFloat[] arrMins = new ObscuredFloat[] {1.0f, 2.0f, 3.0f, 4.0f, 5.0f};
		return arrMins [_level];
	}
	public static float GetWeaponMaxCritical (int _level)
	{
		ObscuredFloat[] arrMaxs = new ObscuredFloat[] {4.0f, 8.0f, 12.0f, 16.0f, 20.0f};
		return arrMaxs[_level];
	}
	/// <summary>
	/// The float overload of Random.Range includes both ends, so level 0 rolls a critical in
	/// 1.0..4.0.
	/// </summary>
	public static float SetWeaponCritical (int _level)
	{
		return UnityEngine.Random.Range (GetWeaponMinCritical (_level), GetWeaponMaxCritical (_level));
	}

	public static float GetClothUpgardeHP(int _level, int _upgrade)
	{
		ObscuredFloat[] arrUpgHP = new ObscuredFloat[] { 0.5f, 1.0f, 1.5f, 2.0f, 2.5f };
		return (float)arrUpgHP [_level] * _upgrade;
	}
	/// <summary>
	/// Base HP by level plus 0.5 to 2.5 HP per upgrade: level 1, upgrade 4 gives 12.0 + 1.0 * 4 =
	/// 16.0.
	/// </summary>
	public static float GetClothHealthPoint(int _level, int _upgrade)
	{
		ObscuredFloat[] arrHealth = new ObscuredFloat[] { 7.5f, 12.0f, 18.5f, 27.0f, 37.5f };
		return (float)arrHealth [_level] + GetClothUpgardeHP (_level, _upgrade);
	}
	/// <summary>
	/// Fifteen entries, indexes 0..14, matching nMaxItemUpgradeCount; upgrades 0-4 give 1.0 and
	/// upgrade 7 gives 0.4, and any index outside that range throws.
	/// </summary>
	public static float GetUpgradePercent(int _upgrade)
	{
		ObscuredFloat[] arrUpgradePer = new ObscuredFloat[] { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 0.8f, 0.6f, 0.4f, 0.2f, 0.1f, 0.05f, 0.04f, 0.03f, 0.02f, 0.01f };
		return arrUpgradePer [_upgrade].GetDecrypted();
	}
	/// <summary>
	/// Base skill ratio plus the per-step increment times the pet's step; 0 for unknown pets.
	/// </summary>
	public static float GetPetSkillRatio(string _name)
	{
		PetData _data = GetPetInfo (_name);
		float nRatio = 0.0f;
		if (_data != null) {
			nRatio = _data.fSkillRatio + (_data.fSkillRatioStep * _data.nStep);
		}
		return nRatio;
	}
	/// <summary>
	/// Base cooldown minus the per-step reduction times the step, then scaled by the addon
	/// multiplier when _add is true.
	/// </summary>
	public static float GetPetSkillCooltime(string _name, bool _add = true)
	{
		PetData _data = GetPetInfo (_name);
		float nCooltime = 0.0f;
		if (_data != null) {
			nCooltime = _data.fCooltime - _data.fCooltimeStep * _data.nStep;
			if (_add) {
				nCooltime *= GetPetAddCooldownRatio (_name);
			}
		}
		return nCooltime;
	}
	/// <summary>
	/// DateTime.MinValue means no boost; once the end time has passed the field is cleared back to
	/// MinValue, so only the first call after expiry sees the old date.
	/// </summary>
	public static bool IsDoubleGold()
	{
		if (Lobby_Double_Gold_Date.Equals (DateTime.MinValue)) {
			return false;
		}
		DateTime dtNow = GameTime.Now;

		bool bExpire = (Lobby_Double_Gold_Date >= dtNow);

		if (Lobby_Double_Gold_Date < dtNow) {
			Lobby_Double_Gold_Date = DateTime.MinValue;
		}

		return bExpire;
	}
	/// <summary>
	/// Returns a negative span once the end time has passed or when the field holds MinValue.
	/// </summary>
	public static TimeSpan GetDoubleGoldRemainTime()
	{
		DateTime dtNow = GameTime.Now;
		return Lobby_Double_Gold_Date - dtNow;
	}
	/// <summary>
	/// Claims at most one package day per calendar day while the offset is -1..8, and resets the
	/// whole package once the offset reaches 9.
	/// </summary>
	public static void CheckDailyPackage()
	{
		if (-1 < nDailyPackOffset && nDailyPackOffset < 9) {
			DateTime dtNow = GameTime.Now;
			DateTime dtPrev = DateTime.Parse (strDailyPackPrevGetDate);
			// Times are dropped so that any earlier calendar date counts as a new day, regardless
			// of the hour.
			DateTime _dtNow = new DateTime (dtNow.Year, dtNow.Month, dtNow.Day);
			DateTime _dtPrev = new DateTime (dtPrev.Year, dtPrev.Month, dtPrev.Day);

			if (_dtPrev < _dtNow) {
				int nOffsetTemp = nDailyPackOffset + 1;

				string strTemp = strDailyPackState.GetDecrypted ();
				// Reads the flag of the day about to be claimed; a '0' means it has not been
				// claimed yet.
				int nOpenState = int.Parse (string.Format ("{0}", strTemp [nOffsetTemp]));

				if (nOpenState == 0) {
					int nCoinVal = 0;
					int nRubyVal = 0;

					// Days 4 and 9, counted from 0, give 20000 coins and 14 rubies; the others
					// give 10000 and 7.
					if (nOffsetTemp == 4 || nOffsetTemp == 9) {
						nCoinVal = 20000;
						nRubyVal = 14;
					} else {
						nCoinVal = 10000;
						nRubyVal = 7;
					}

					strTemp = string.Empty;
					// Marks days 0..offset as claimed: claiming day 4 gives 1111100000.
					for (int i = 0; i < 10; i++) {
						strTemp += string.Format("{0}", (i <= nOffsetTemp) ? 1 : 0);
					}

					string strPresent = string.Format ("{0}+{1}/{2}+{3}/", ItemData.nCoinID, nCoinVal, ItemData.nRubyID, nRubyVal);
					SendPost_LocalToLocal (LocalizedDiscription.GetDiscript ("disc_GetDailyPack"), strPresent);

					nDailyPackOffset = nOffsetTemp;
					strDailyPackState = strTemp;
					strDailyPackPrevGetDate = dtNow.ToString ("yyyy-MM-dd HH:mm:ss");

					// The mailbox is saved before the full Save and the server calls, so the new
					// post is on disk even if the later steps fail.
					GameObject.Find ("postbox").GetComponent<PostBox> ().Save_Bin ();
					Save ();
					if ((int)AppData.eLoginState > 0) {
						ServerlessManager.Instance.bUsingCautionPopup = false;
						ServerlessManager.Instance.Insert_In_Server_UserPostBoxLasted (null, null);
						ServerlessManager.Instance.bUsingCautionPopup = false;
						ServerlessManager.Instance.Update_To_Server_UserPackage (null, null);
					}
					MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_GetDailyPack"), null, null, true);
				}
			}
		} else if (nDailyPackOffset >= 9) {
			nDailyPackOffset = -1;
			strDailyPackState = "0000000000";
			strDailyPackPrevGetDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");
			Save ();
			if ((int)AppData.eLoginState > 0) {
				ServerlessManager.Instance.bUsingCautionPopup = false;
				ServerlessManager.Instance.Update_To_Server_UserPackage (null, null);
			}
			SecMessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_GetDailyPack"), null, null, true);
		}
	}
	/// <summary>
	/// The scale is rounded before multiplying: dpi 420 gives 2.625, rounded to 3, so 10 dp is 30
	/// px; a dpi of 0 gives 0.
	/// </summary>
	public static int DPToPixel (int _dp)
	{
		float d = Screen.dpi / 160.0f;
		int nPix = _dp * Mathf.RoundToInt(d);

		return nPix;
	}

	// New Contents (SP)
	public static ObscuredString strSpecialDailyDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");
	/// <summary>
	/// Special-day fields that InitData resets and DataSave and Load store under the SpecialDaily*
	/// and SpecialDay_N_check keys.
	/// </summary>
	public static ObscuredString strSpecialDailyStartDate = DateTime.MinValue.ToString ("yyyy-MM-dd HH:mm:ss");
	/// <summary>
	/// Seven special-day flags; InitData keeps the list at exactly seven entries, which
	/// IsAllSpecialCheck and Load rely on.
	/// </summary>
	public static List<ObscuredInt> liSpecialDayChecks = new List<ObscuredInt> ();
}
