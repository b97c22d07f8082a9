/*
 * Shop row that spends rubies to push AppData.Lobby_Double_Gold_Date forward, by nDay days or by
 * one calendar month when nDay is 30. The row hides Lists after a purchase, and also after the
 * shortage message is dismissed.
 */
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class ShopRubyDoubleContent : MonoBehaviour
{
    public int nDay = 1;
    public int nCost = 0;

    public Text txtPrice;

    public GameObject Lists;

    void Start()
    {
        txtPrice.text = string.Format("{0}", nCost);
    }

    public void Buy()
    {
        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AskBuy1"), () =>
        {
            BuyProc();
        }, null, false);
    }

    public void BuyProc()
    {
        int nBuffer = AppData.nRuby - nCost;
        if (nBuffer >= 0)
        {
            AppData.nRuby -= nCost;

            // An unset date (DateTime.MinValue) starts from GameTime.Now. A date that is already
            // set is extended from its stored value, so repeated purchases stack.
            if (AppData.Lobby_Double_Gold_Date.Equals(DateTime.MinValue))
            {
                AppData.Lobby_Double_Gold_Date = GameTime.Now;
            }

            // 30 is handled as a calendar month: AddMonths(1) from 31 January gives the last day
            // of February, not a date 30 days later.
            if (nDay != 30)
            {
                CustomFlagUser.Instance.Counting(string.Format("etc_lobby_double_gold{0}", nDay));
                CustomFlagUser.Instance.Counting_Buy(string.Format("etc_lobby_double_gold{0}", nDay));

                AppData.Lobby_Double_Gold_Date = AppData.Lobby_Double_Gold_Date.AddDays(nDay);
            }
            else
            {
                CustomFlagUser.Instance.Counting(string.Format("etc_lobby_double_gold{0}", 30));
                CustomFlagUser.Instance.Counting_Buy(string.Format("etc_lobby_double_gold{0}", 30));

                AppData.Lobby_Double_Gold_Date = AppData.Lobby_Double_Gold_Date.AddMonths(1);
            }

            Lists.SetActive(false);

            if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE)
            {
                ServerlessManager.Instance.Update_To_Server_UserInfomation();
            }

            // AppData.Save runs only in the popup's callback, after the server update has already
            // been requested.
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_BuyComplete"), () =>
            {
                AppData.Save();
            }, null, true);
        }
        else
        {
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), () => {
                Lists.SetActive(false);
            }, null, true);
        }
    }
}
