/*
 * Shop row that spends AppData.nRuby on coins, AppData.nRevolutionStone, a status point reset or a
 * nickname change, as chosen by nType. Buy asks for confirmation and then runs BuyProc. BuyProc
 * checks the balance, applies the effect, counts the purchase through CustomFlagUser, saves,
 * pushes user data to the server when logged in and shows a completion message.
 */
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class ShopRubyContent : MonoBehaviour
{
    public int nCost = 0;
    public int nCount = 0;
    public int nType = ItemData.nCoinID;

    // Use this for initialization
    void Start ()
    {
        // Writes nCost into the label of the first child button.
        this.GetComponentInChildren<Button>().GetComponentInChildren<Text>().text = string.Format("{0}", nCost);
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
        // The balance is checked once before any branch, and nothing is deducted when it is short.
        // For example, 100 rubies against an nCost of 120 gives -20, which shows the ruby caution
        // message.
        int nBuffer = AppData.nRuby - nCost;
        if (nBuffer >= 0)
        {
            if (nType == ItemData.nCoinID)
            {
                AppData.nRuby -= nCost;
                SoundManager.Instance.Play("sfx_gold_buy_01");
                AppData.nCoin += nCount;
                CustomFlagUser.Instance.Counting(string.Format("coin_{0}", nCount));
                CustomFlagUser.Instance.Counting_Buy(string.Format("coin_{0}", nCount));
            }
            else if (nType == ItemData.nPetRStone)
            {
                AppData.nRuby -= nCost;
                SoundManager.Instance.Play("sfx_jem&stone_buy_01");
                AppData.nRevolutionStone += nCount;
                CustomFlagUser.Instance.Counting(string.Format("petstone_{0}", nCount));
                CustomFlagUser.Instance.Counting_Buy(string.Format("petstone_{0}", nCount));
            }
            else if (nType == ItemData.nStatusPointID)
            {
                // Spent steps are returned as points: steps of 3, 2 and 0 set nStatusPoint to 5
                // (the old value is replaced by the sum) and zero all three steps. When no steps
                // were spent, a caution is shown and no rubies are taken.
                int zCount = AppData.nStatusAttackPointStep + AppData.nStatusCriticalStep + AppData.nStatusHPStep;
                if (zCount <= 0)
                {
                    SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Status_Caution"), null, null, true);
                    return;
                }

                AppData.nRuby -= nCost;
                AppData.nStatusPoint = zCount;
                AppData.nStatusAttackPointStep = AppData.nStatusCriticalStep = AppData.nStatusHPStep = 0;

                CustomFlagUser.Instance.Counting("etc_stat_initialize");
                CustomFlagUser.Instance.Counting_Buy("etc_stat_initialize");

                // This branch saves, syncs and reports on its own and then returns, so it skips
                // the shared tail below.
                AppData.Save();

                if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE)
                {
                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Update_To_Server_UserInfomation();
                }

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_BuyComplete"), null, null, true);
                return;
            }
            else if (nType == ItemData.nNickname)
            {
                // Rubies are taken only when the nickname popup invokes procOK, and the new name
                // is read from NicknameChangeCautionPopup.instance.strNick at that moment. This
                // branch syncs through Update_To_Server_UserString rather than the user
                // information call.
                NicknameChangeCautionPopup.instance.procOK = delegate ()
                {
                    AppData.nRuby -= nCost;

                    AppData.strNickName = NicknameChangeCautionPopup.instance.strNick;

                    CustomFlagUser.Instance.Counting("etc_chage_nicname");
                    CustomFlagUser.Instance.Counting_Buy("etc_chage_nicname");

                    AppData.Save();

                    if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE)
                    {
                        ServerlessManager.Instance.bUsingCautionPopup = false;
                        ServerlessManager.Instance.Update_To_Server_UserString();
                    }

                    SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ChangeNickComplete"), null, null, true);
                };

                NicknameChangePopup.instance.Show();
            }
            
            // Shared save, sync and completion message for every type other than nickname and
            // status point.
            if(nType != ItemData.nNickname && nType != ItemData.nStatusPointID)
            {
                AppData.Save();

                if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE)
                {
                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Update_To_Server_UserInfomation();
                }

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_BuyComplete"), null, null, true);
            }
            
        }
        else
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), null, null, true);
        }
    }
}
