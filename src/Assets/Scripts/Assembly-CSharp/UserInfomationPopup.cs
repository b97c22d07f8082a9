/*
 * Shows the player's profile in a popup, all read from AppData on each Reflesh: nickname, unspent
 * status points and the three stat steps. It also shows PVP points, rank, tier and record, plus
 * the world boss rank with its top-percent figure. A detail panel lists the stat totals returned
 * by AppData.GetPlayerStatus. Each of the three stat buttons spends one point, saves, syncs with
 * the server when eLoginState is positive and redraws. Nickname change, and stat reset when any
 * step is spent, close this popup, open page 5 of the shop popup and then invoke a button's
 * listeners.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UserInfomationPopup : Popup
{
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened popup.
	/// </summary>
	public static UserInfomationPopup instance = null;

	/// <summary>
	/// Indexed by AppData.ePVPRanking, the same index used for the eight tier names in Reflesh.
	/// </summary>
	public Sprite[] sprTier;

	/// <summary>
	/// Entries 0 to 3 are for world boss ranks 1 to 4; the last entry covers every other rank.
	/// </summary>
	public Sprite[] sprTro;

	public GameObject UserStatusPanel;

	public GameObject UserPVPPanel;

	public GameObject UserWBPanel;

	public GameObject UserInfoDetailPanel;

	public Text txtNick;

	public Text txtHaveSP;

	public Text txtAP;

	public Text txtCP;

	public Text txtHP;

	public Text txtPVPRP;

	public Text txtPVPRank;

	public Text txtTier;

	public Text txtPVPWins;

	public Text txtPVPDraw;

	public Text txtPVPLoses;

	public Text txtWBRank;

	public Text txtWBPercent;

	public Image imgPVPTier;

	public Image imgWBTro;

	public Button btnChangeNick;

	public Button btnResetStat;

	private void Awake()
	{
		instance = this;
		// The detail panel starts hidden and is opened only through OnDetail.
		UserInfoDetailPanel.SetActive(false);
	}

	public override void Show()
	{
		base.Show();
		Reflesh();
	}

	public void Reflesh()
	{
		// Rebuilt from localized text on each call; ePVPRanking must stay within 0 to 7 to index
		// it.
		string[] strTiers = new string[8]
		{
			LocalizedDiscription.GetDiscript("disc_Tier_1"),
			LocalizedDiscription.GetDiscript("disc_Tier_2"),
			LocalizedDiscription.GetDiscript("disc_Tier_3"),
			LocalizedDiscription.GetDiscript("disc_Tier_4"),
			LocalizedDiscription.GetDiscript("disc_Tier_5"),
			LocalizedDiscription.GetDiscript("disc_Tier_6"),
			LocalizedDiscription.GetDiscript("disc_Tier_7"),
			LocalizedDiscription.GetDiscript("disc_Tier_8")
		};
		txtNick.text = $"{AppData.strNickName}";
		txtHaveSP.text = $"{LocalizedDiscription.GetDiscript("disc_HaveStatus")} : {(int)AppData.nStatusPoint}";
		txtAP.text = $"{(int)AppData.nStatusAttackPointStep}";
		txtCP.text = $"{(int)AppData.nStatusCriticalStep}";
		txtHP.text = $"{(int)AppData.nStatusHPStep}";
		txtPVPRP.text = $"{LocalizedDiscription.GetDiscript("disc_Point")} : {(int)AppData.nRankPoint}";
		txtPVPRank.text = $"{LocalizedDiscription.GetDiscript("disc_Rank")} : {(int)AppData.nPVP_RANK}";
		txtTier.text = $"{strTiers[(int)AppData.ePVPRanking]}";
		txtPVPWins.text = $"{LocalizedDiscription.GetDiscript("disc_Wins")} : {(int)AppData.nPVPWins}";
		txtPVPDraw.text = $"{LocalizedDiscription.GetDiscript("disc_Draws")} : {(int)AppData.nPVPDraws}";
		txtPVPLoses.text = $"{LocalizedDiscription.GetDiscript("disc_Loses")} : {(int)AppData.nPVPLoses}";
		txtWBRank.text = $"{LocalizedDiscription.GetDiscript("disc_Rank")} : {(int)AppData.nWorldBoss_RANK}";
		// Rank over total users as a percentage with one decimal, e.g. rank 5 of 200 users gives
		// 2.5%. The float casts avoid integer division, and a user count of zero yields infinity
		// or NaN rather than an exception.
		txtWBPercent.text = $"{LocalizedDiscription.GetDiscript("disc_Top")} : {(float)(int)AppData.nWorldBoss_RANK / (float)(int)AppData.nMAXUser * 100f:0.0}%";
		imgPVPTier.overrideSprite = sprTier[(int)AppData.ePVPRanking];
		// Rank 3 selects sprTro[2]; rank 0 or rank 12 falls to the last sprite.
		imgWBTro.overrideSprite = sprTro[(((int)AppData.nWorldBoss_RANK > 0 && (int)AppData.nWorldBoss_RANK <= 4) ? ((int)AppData.nWorldBoss_RANK - 1) : (sprTro.Length - 1))];
	}

	public void OnDetail()
	{
		UserInfoDetailPanel.SetActive(true);
		RefleshDetail();
	}

	public void RefleshDetail()
	{
		Text txtBody = UserInfoDetailPanel.transform.Find("txtBody").gameObject.GetComponent<Text>();
		float AddBody = 0f;
		float AddCritical = 0f;
		float AddHP = 0f;
		object[] playerStatus = AppData.GetPlayerStatus();
		AddBody = (float)Convert.ToDouble(playerStatus[0]);
		AddCritical = (float)Convert.ToDouble(playerStatus[1]);
		AddHP = (float)Convert.ToDouble(playerStatus[2]);
		// Critical is shown with a percent sign and the other two as plain values, all to one
		// decimal.
		txtBody.text = $"{LocalizedDiscription.GetDiscript("disc_Attack")} : {AddBody:0.0}\n{LocalizedDiscription.GetDiscript("disc_Critical")} : {AddCritical:0.0}%\n{LocalizedDiscription.GetDiscript("disc_HP")} : {AddHP:0.0}";
	}

	public void OffDetail()
	{
		UserInfoDetailPanel.SetActive(false);
	}

	public void RefleshAfterStatusUP()
	{
		Reflesh();
		// The detail text is recomputed only while its panel is open.
		if (UserInfoDetailPanel.activeSelf)
		{
			RefleshDetail();
		}
	}

	public void OnUpAPStep()
	{
		// Nothing happens when no points are left, so the point count is never taken below zero
		// here.
		if ((int)AppData.nStatusPoint > 0)
		{
			AppData.nStatusPoint = (ObscuredInt)((int)AppData.nStatusPoint - 1);
			AppData.nStatusAttackPointStep = (ObscuredInt)((int)AppData.nStatusAttackPointStep + 1);
			SoundManager.Instance.Play("sfx_stat_up_01");
			CustomFlagUser.Instance.Counting("stat_point_str");
			CustomFlagUser.Instance.Counting_Retention("stat_point_str");
			// Saved locally before the server update, which runs only when eLoginState is
			// positive.
			AppData.Save();
			if ((int)AppData.eLoginState > 0)
			{
				ServerlessManager.Instance.Update_To_Server_UserInfomation(null, null);
			}
			RefleshAfterStatusUP();
		}
	}

	public void OnUpCPStep()
	{
		if ((int)AppData.nStatusPoint > 0)
		{
			AppData.nStatusPoint = (ObscuredInt)((int)AppData.nStatusPoint - 1);
			AppData.nStatusCriticalStep = (ObscuredInt)((int)AppData.nStatusCriticalStep + 1);
			CustomFlagUser.Instance.Counting("stat_point_critical");
			CustomFlagUser.Instance.Counting_Retention("stat_point_critical");
			AppData.Save();
			if ((int)AppData.eLoginState > 0)
			{
				ServerlessManager.Instance.Update_To_Server_UserInfomation(null, null);
			}
			RefleshAfterStatusUP();
		}
	}

	public void OnUpHPStep()
	{
		if ((int)AppData.nStatusPoint > 0)
		{
			AppData.nStatusPoint = (ObscuredInt)((int)AppData.nStatusPoint - 1);
			AppData.nStatusHPStep = (ObscuredInt)((int)AppData.nStatusHPStep + 1);
			CustomFlagUser.Instance.Counting("stat_point_hp");
			CustomFlagUser.Instance.Counting_Retention("stat_point_hp");
			AppData.Save();
			if ((int)AppData.eLoginState > 0)
			{
				ServerlessManager.Instance.Update_To_Server_UserInfomation(null, null);
			}
			RefleshAfterStatusUP();
		}
	}

	public void OnBtnChangeNick()
	{
		// Closes through the static instance, then opens the shop on page 5 before forwarding the
		// click to btnChangeNick's listeners.
		instance.Close();
		ShopPopup.instance.Show();
		ShopPopup.instance.OnBtnPage(5);
		btnChangeNick.onClick.Invoke();
	}

	public void OnBtnResetStatus()
	{
		// With no step spent in any stat there is nothing to reset, so a caution message shows and
		// the popup stays open.
		if ((int)AppData.nStatusAttackPointStep + (int)AppData.nStatusCriticalStep + (int)AppData.nStatusHPStep <= 0)
		{
			SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Status_Caution"), null, null, true);
			return;
		}
		instance.Close();
		ShopPopup.instance.Show();
		ShopPopup.instance.OnBtnPage(5);
		btnResetStat.onClick.Invoke();
	}

	public override void Close()
	{
		base.Close();
	}
}
