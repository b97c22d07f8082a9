/*
 * Runs a seven-slot special daily check-in. Show stamps the view time and calls RefleshCheck,
 * which works out the day offset from the stored start date, updates and draws each cell's state,
 * and then calls CheckDayPresent while the offset is under 7. CheckDayPresent acts only while
 * bOnce is set: it grants the reward for the last cell in state 1, saves, syncs when logged in,
 * and refreshes again.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialDateCheckPopup : Popup
{
	static public SpecialDateCheckPopup instance = null;

	public GameObject[] cells;
	public Sprite[] sprState;
	public int nState;
	public bool bOnce;

	/// <summary>
	/// Reward ID and count pairs, indexed by day slot; CheckDayPresent sends one as "ID+count/".
	/// </summary>
	List<ObscuredString[]> liIDCounts = new List<ObscuredString[]>()
	{
		new ObscuredString[2]{"9001","3000"},
        new ObscuredString[2]{"9002","3"},
        new ObscuredString[2]{"9020","1"},
        new ObscuredString[2]{"9001","3000"},
        new ObscuredString[2]{"9019","30"},
        new ObscuredString[2]{"9020","1"},
        new ObscuredString[2]{"2009","1"},
    };



    void Awake()
	{
		instance = this;
		nState = 0;
	}

	public override void Show()
	{
		AppData.DailyView_Once = GameTime.Now;

		base.Show();

		nState = 1;

		RefleshCheck();
	}

	public void RefleshCheck()
	{
		DateTime startday = DateTime.Parse(AppData.strSpecialDailyStartDate);
		DateTime curday = GameTime.Now;
		// Whole calendar days between the start date and now, ignoring the time of day.
		int nDayCalcActual = (curday.Date - startday.Date).Days;

        if (nDayCalcActual < 0) // 월초에서 월말까지 체크용
        {
            // A negative offset is shifted by the start's day of month: a start on the 5th viewed
            // three days earlier gives -3 + 5 = 2.
            nDayCalcActual = (nDayCalcActual + startday.Day);
        }

		for ( int i = 0; i < cells.Length; ++i )
		{
			// Only unset cells change: earlier days become 2 and today becomes 1, so states
			// already saved stay as they are.
			if( nDayCalcActual > i && AppData.liSpecialDayChecks[i] == 0 )
			{
				AppData.liSpecialDayChecks[i] = 2;
			}
			else if( nDayCalcActual == i && AppData.liSpecialDayChecks[i] == 0 )
			{
				AppData.liSpecialDayChecks[i] = 1;
			}

			GameObject objState = cells[i].transform.Find("check").gameObject;
			if (AppData.liSpecialDayChecks[i] == 0) // 날짜 미도래
			{
				objState.SetActive(false);
			}
			else if (AppData.liSpecialDayChecks[i] == 1)
			{
				objState.SetActive(true);
				objState.GetComponent<Image>().overrideSprite = sprState[0];
			}
			else if( AppData.liSpecialDayChecks[i] == 2 )
			{
				objState.SetActive(true);
				objState.GetComponent<Image>().overrideSprite = sprState[1];
			}
		}


		if ( nDayCalcActual < 7 )
		{
			CheckDayPresent();
		}
	}


	public void CheckDayPresent()
	{
		if (bOnce)
		{
			int lastIndexActual = AppData.liSpecialDayChecks.LastIndexOf(1);
			if ( lastIndexActual > -1)
			{
				// Cleared before the nested RefleshCheck so the repeat call cannot grant a second
				// reward.
				bOnce = false;
				ObscuredString[] strResult = liIDCounts[lastIndexActual];
				AppData.strSpecialDailyDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_SpecialDailyPresent_Title"), string.Format("{0}+{1}/", strResult[0], strResult[1]));
				GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
				AppData.Save();

				if (AppData.eLoginState > 0)
				{
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Insert_In_Server_UserPostBoxLasted();

					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_SpecialDailyState();
				}

				RefleshCheck(); // 갱신반영 및 실체크
			}

		}
	}

	public void OnBtnClose()
	{
		Close();
		nState = 2;
	}
}
