/*
 * Daily check-in board: RefleshCheck draws one cell per day from AppData.liDayChecks and
 * DailyInfo.liDailyIDCount, then calls CheckDayPresent, which claims the first unchecked day when
 * bOnce is set. A claim marks the day, bumps nCheck_Days, records the time, mails the reward as a
 * local post, saves, syncs with the server when logged in and redraws.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DateCheckPopup : Popup {

	public static DateCheckPopup instance = null;
	
	public GameObject[] cells;

	public bool bOnce;

	public int nState; // 0 init, 1 start, 2 done

    void Awake()
    {
        instance = this;
        nState = 0;
    }

    public override void Show()
    {
        base.Show();
        RefleshCheck();
        nState = 1;
    }

    public void RefleshCheck()
    {
        for (int i = 0; i < cells.Length; i++)
        {
            GameObject back = cells[i].transform.Find("back").gameObject;
            GameObject check = cells[i].transform.Find("check").gameObject;
            GameObject icon = cells[i].transform.Find("icon").gameObject;

            Text txtday	= cells[i].transform.Find("Text").gameObject.GetComponent<Text>();
            Text txtcnt	= cells[i].transform.Find("count").gameObject.GetComponent<Text>();
			
            // A nonzero entry means the day is claimed: its check mark shows and the icon and
            // background hide.
            check.SetActive(AppData.liDayChecks[i] != 0);
            icon.SetActive(!check.activeInHierarchy);
            back.SetActive(!check.activeInHierarchy);

            txtday.text = string.Format("{0}", i + 1);

            string strID = "9001";
            // Each entry is an id string and a count string, both parsed with int.Parse.
            string[] temp = DailyInfo.liDailyIDCount[i];
            strID = temp[0];
            int nID = int.Parse(strID);
            int nCount = int.Parse(temp[1]);

            // Ids at or above nCoinID use the etc-icon table; lower ids are looked up by item name
            // among the shop icons.
            if(ItemData.nCoinID <= nID)
            {
                icon.GetComponent<Image>().overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(strID);
            }
            else
            {
                string itemName = AppData.GetItemData(nID).strName;
                Sprite temp2 = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals( string.Format("icon_{0}", itemName)));
                icon.GetComponent<Image>().overrideSprite = temp2 ?? temp2;
            }

			string strText = string.Empty;

			// Ids between nWeaponID and nCoinID get no label, and the nRnd_ ranges show xN.
			// nCoinID, nRubyID, nPetRStone and nLoonID show grouped digits, so 150000 becomes
			// 150,000. Ids in no range keep an empty label.
			if (ItemData.nWeaponID < nID && nID < ItemData.nPetID) {
				strText = string.Empty;
			}
			else if (ItemData.nPetID <= nID && nID < ItemData.nCoinID) {
				strText = string.Empty;
			}
			else if (ItemData.nRnd_Common <= nID && nID <= ItemData.nRnd_Legend ) {
				strText = string.Format("x{0}", nCount);
			}
			else if (ItemData.nRnd_Common_Weapon <= nID && nID <= ItemData.nRnd_Weapon ) {
				strText = string.Format("x{0}", nCount);
			}
			else if (ItemData.nRnd_Cloth_Normal <= nID && nID <= ItemData.nRnd_Weapon_Normal ) {
				strText = string.Format("x{0}", nCount);
			}
			else if (ItemData.nCoinID == nID || ItemData.nRubyID == nID || ItemData.nPetRStone == nID || ItemData.nLoonID == nID) {
				strText = string.Format("{0:#,##0}", nCount);
			}

			txtcnt.text = strText;
        }

        CheckDayPresent();
    }

    public void CheckDayPresent()
    {

        // bOnce is cleared first, so the redraw at the end, which calls back here, cannot claim a
        // second day.
        if (bOnce)
        {
            // The first 0 entry is the next day to claim; if none is left, nothing is granted.
            int idx = AppData.liDayChecks.IndexOf(0);
            if (idx > -1)
            {
                bOnce = false;
                string[] presentids = DailyInfo.liDailyIDCount[idx];
                AppData.liDayChecks[idx] = 1;
                AppData.nCheck_Days++;
                AppData.strPrevCheckedDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_DailyPresent_Title"), string.Format("{0}+{1}/", presentids[0], presentids[1]));
                GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
				AppData.Save();

				if ((int)AppData.eLoginState > 0) {
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Insert_In_Server_UserPostBoxLasted();
					ServerlessManager.Instance.Update_To_Server_DailyState();
				}

                RefleshCheck();
            }
        }
    }

    public void CheckWeekPresent()
    {
        // A week counts only when nCheck_Days is a multiple of 7, including 0: 14 increments
        // nCheck_Weeks, 15 does not.
        if (AppData.nCheck_Days % 7 == 0)
        {
            AppData.nCheck_Weeks++;
        }
        RefleshCheck();
    }

    public void CheckMonthPresent()
    {
        if (AppData.nCheck_Days % 28 == 0)
        {
            AppData.nCheck_Months++;
            AppData.nDailyLoopCount++;
        }
        RefleshCheck();
    }

    public void OnBtnClose()
    {
        nState = 2;
	    Close();
    }
}
