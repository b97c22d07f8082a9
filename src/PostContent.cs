/*
 * Drives one row of the mail list UI for a single PostData. Init stores the post, calls SplitForm
 * to break its present string into id/count pairs in liIdCounts, and fills the body, remaining
 * time, button label and up to three reward icons. CheckThis marks the post received, saves the
 * post box, then grants each pair: ids at or above nCoinID add to AppData counters, while lower
 * ids go through NormalPost into the inventory. Local data is saved and mirrored to the server
 * when the login state is above guest. liIdCounts is shared state that SplitForm must fill before
 * CheckThis or IsHaveEquipmentItem reads it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;


public class PostContent : MonoBehaviour
{
    public Text txtBody;
    public Text txtMax;
    public Button btnRecv;
    public GameObject[] icons;

    public PostBox.PostDatas.PostData post;

    /// <summary>
    /// Each entry is one '/' segment of post.present split on '+': "1001+3/2000+5" gives
    /// [["1001","3"],["2000","5"]], where index 0 is the id and index 1 the count.
    /// </summary>
    public List<string[]> liIdCounts = new List<string[]>();
    
    /// <summary>
    /// Shown by NormalPost after an item is added to or stacked into the inventory.
    /// </summary>
    private ActionAfterSuccessConvertData afterrecv = new ActionAfterSuccessConvertData(delegate()
    {
        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_YouGotIt"));
    }
    );
    private ActionAfterFailed failed_recv_update_server = new ActionAfterFailed(delegate()
    {
        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_YouGotIt"));
    }
    );

    
    public void Init(int _num, PostBox.PostDatas.PostData _post)
    {
        

        if (_post != null)
        {
            post = _post;
            string strPresent = post.present;
            SplitForm();

            // Both times go through DateTime.Parse using the current culture. A gap of 50 h 30 min
            // gives Days 2, Hours 2 and Minutes 30 in the label below.
            TimeSpan ts = (System.DateTime.Parse(post.MaxTime) - System.DateTime.Parse(post.RecvTime));
            string strPresentInfo = string.Empty;
            // There are three fixed slots, so icons needs at least three entries. Pairs beyond the
            // third are not shown, and slots without a pair are hidden.
            for (int i = 0; i < 3; ++i)
            {
                GameObject icon = icons[i];
                Image imgIcon = icon.transform.Find("icon").gameObject.GetComponent<Image>();
                Text txtCount = icon.transform.Find("Text").gameObject.GetComponent<Text>();

                if (i < liIdCounts.Count)
                {
                    string[] liPresent = liIdCounts[i];
                    // int.Parse throws on a non-numeric id, unlike CheckThis, which uses TryParse.
                    int nID = int.Parse(liPresent[0]);
                    // Ids at or above nCoinID are named through PostBoxPopup's dicIDName keyed by
                    // the id string. Lower ids use the localized key "disc_" plus the item's
                    // strName.
                    if (nID >= ItemData.nCoinID)
                    {
                        // A segment without '+' has no index 1, so it throws here.
                        strPresentInfo += string.Format("{0} {1}{2} ", PostBoxPopup.instance.dicIDName[liPresent[0]], liPresent[1], LocalizedDiscription.GetDiscript("disc_Count"));
                    }
                    else
                    {
                        strPresentInfo += string.Format("{0} {1}{2} ", LocalizedDiscription.GetDiscript(string.Format("disc_{0}", AppData.GetItemData(nID).strName)), liPresent[1], LocalizedDiscription.GetDiscript("disc_Count"));
                    }

                    imgIcon.gameObject.SetActive(true);
                    imgIcon.overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(liPresent[0]);
                    txtCount.gameObject.SetActive(true);
                    txtCount.text = liPresent[1];
                }
                else
                {
                    imgIcon.gameObject.SetActive(false);
                    txtCount.gameObject.SetActive(false);
                }
            }
            txtBody.text = string.Format("{0}", post.strBody);
            txtMax.text = string.Format("{0}{1} {2}{3} {4}{5}", ts.Days, LocalizedDiscription.GetDiscript("disc_Timer_Days"), ts.Hours, LocalizedDiscription.GetDiscript("disc_Timer_Hour2"), ts.Minutes, LocalizedDiscription.GetDiscript("disc_Timer_Minute"));
            btnRecv.GetComponentInChildren<Text>().text = string.Format("{0}", post.bRecv ? LocalizedDiscription.GetDiscript("disc_Geted") : LocalizedDiscription.GetDiscript("disc_Get"));
        }
        else
        {
            txtBody.text = string.Format("{0}", "null data");
            txtMax.text = string.Format("{0}", "null data");
            btnRecv.GetComponentInChildren<Text>().text = string.Format("{0}", "null data");
            for (int i = 0; i < 3; ++i)
            {
                GameObject icon = icons[i];
                // GetComponentInChildren checks the slot object itself before its children, so
                // this branch may hide a different Image than the "icon" child used above.
                Image imgIcon = icon.GetComponentInChildren<Image>();
                Text txtCount = icon.GetComponentInChildren<Text>();

                imgIcon.gameObject.SetActive(false);
                txtCount.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clearing first lets Init be called repeatedly without duplicating pairs. Segments of one
    /// character or less are dropped, so "1001+3/" yields only [["1001","3"]].
    /// </summary>
    public void SplitForm()
    {
        if (post == null)
            return;

        liIdCounts.Clear();

        List<string> liPresent = new List<string>(post.present.Split('/'));
        for (int i = 0; i < liPresent.Count; ++i)
        {

            if (liPresent[i].Length > 1)
            {
                string[] arrCounts = liPresent[i].Split('+');
                liIdCounts.Add(arrCounts);
            }
        }
    }
    
    public void CheckThis()
    {
        // bRecv is set before anything else, so a second tap on an already received post does
        // nothing.
        if (!post.bRecv)
        {
            post.bRecv = true;
            SoundManager.Instance.Play("sfx_reward&achieve_01");

            ActionAfterSuccessConvertData receive = delegate()
            {
                for (int i = 0; i < liIdCounts.Count; ++i)
                {
                    if (liIdCounts[i].Length > 1)
                    {
                        string[] textPresent = liIdCounts[i];
                        string presentID = textPresent[0];
                        string presentCounts = textPresent[1];

                        int n_presentID = -1;
                        int n_presentCounts = 0;

                        // An unparsable id becomes -1; if it reaches NormalPost, -1 is skipped
                        // there.
                        if (!int.TryParse(presentID, out n_presentID))
                            n_presentID = -1;

                        if (!int.TryParse(presentCounts, out n_presentCounts))
                            n_presentCounts = 0;

                        // Ids matching a known currency constant add their count to that AppData
                        // counter. The status loon ids, and any other id at or above nCoinID,
                        // grant nothing.
                        if (n_presentID >= ItemData.nCoinID)
                        {
                            if (n_presentID.Equals(ItemData.nCoinID))
                            {
                                AppData.nCoin += n_presentCounts;
                            }
                            else if (n_presentID.Equals(ItemData.nLoonID))
                            {
                                AppData.nRoon += n_presentCounts;
                            }
                            else if (n_presentID.Equals(ItemData.nPetRStone))
                            {
                                AppData.nRevolutionStone += n_presentCounts;
                            }
                            else if (n_presentID.Equals(ItemData.nStatusLoon_Lv1))
                            {

                            }
                            else if (n_presentID.Equals(ItemData.nStatusLoon_Lv2))
                            {

                            }
                            else if (n_presentID.Equals(ItemData.nStatusLoon_Lv3))
                            {

                            }
                            else if (n_presentID.Equals(ItemData.nRnd_Weapon))
                            {
                                AppData.nWeaponCard += n_presentCounts;
                            }
                            else if (n_presentID.Equals(ItemData.nRnd_Cloth))
                            {
                                AppData.nClothCard += n_presentCounts;
                            }
                            else if (n_presentID.Equals(ItemData.nRubyID))
                            {
                                AppData.nRuby += n_presentCounts;
                            }
                            else if (n_presentID.Equals(ItemData.nStatusPointID))
                            {
                                AppData.nStatusPoint += n_presentCounts;
                            }
                            else if (n_presentID.Equals(ItemData.nRnd_Cloth_Normal))
                            {
                                AppData.nClothNormalCard += n_presentCounts;
                            }
                            else if (n_presentID.Equals(ItemData.nRnd_Weapon_Normal))
                            {
                                AppData.nWeaponNormalCard += n_presentCounts;
                            }
                        }
                        else
                        {
                            NormalPost(n_presentID, n_presentCounts);
                        }
                    }
                }
                // Saved once after all pairs are applied. The server update runs only when the
                // login enum is ordered above LOGIN_GUEST.
                AppData.Save();
                if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
                {
                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Update_To_Server_UserInfomation();
                }
                btnRecv.GetComponentInChildren<Text>().text = string.Format("{0}", post.bRecv ? LocalizedDiscription.GetDiscript("disc_Geted") : LocalizedDiscription.GetDiscript("disc_Get"));
            };

            // Finds the lobby object by name; if it is missing, GetComponent is called on null.
            GameObject o = GameObject.Find("RobyScene");
            PostBox postbox = o.GetComponent<RobySceneCtrl>().postbox.GetComponent<PostBox>();

            // The post box is saved with bRecv already true before receive() applies the rewards.
            postbox.Save_Bin();

            receive();
            PostBoxPopup.instance.Reflesh();
        }
    }

    /// <summary>
    /// True as soon as any pair has an id below nCoinID, meaning it would go through NormalPost.
    /// Pairs with fewer than two parts are ignored.
    /// </summary>
    public bool IsHaveEquipmentItem()
    {
        bool bResult = false;
        for (int i = 0; i < liIdCounts.Count; ++i)
        {
            if (liIdCounts[i].Length > 1)
            {
                string[] textPresent = liIdCounts[i];
                string presentID = textPresent[0];
                string presentCounts = textPresent[1];

                int n_presentID = -1;
                int n_presentCounts = 0;

                if (!int.TryParse(presentID, out n_presentID))
                    n_presentID = -1;

                if (!int.TryParse(presentCounts, out n_presentCounts))
                    n_presentCounts = 0;
                
                if (n_presentID < ItemData.nCoinID)
                {
                    bResult = true;
                    break;
                }
            }
        }
        return bResult;
    }

    private void NormalPost(int _id, int _count)
    {
        
        List<UserInventory.Inventory.InventoryCell> liInvenCells = ItemStates.Instance.GetDivCell_InventoryList(ItemStates.liInven);
        // The check adds the whole count to the current cell count even when the item would stack.
        // For example, 48 cells plus 3 against a capacity of 50 is rejected with a warning and
        // nothing is added.
        if (liInvenCells.Count + _count > AppData.nInventoryCapacity)
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Inventory_Caution"));
            return;
        }


        if (_id != -1)
        {
            ItemData p_item = AppData.GetItemData(_id);
            if (p_item != null)
            {
                UserInventory.Inventory.InventoryCell p_cell_Inven = ItemStates.liInven.Find(c => c.nID == _id);
                if (p_cell_Inven != null)
                {
                    // Only cells whose id is nEtcID or at least nCoinID stack. Other ids fall
                    // through and get a new cell even when one already exists.
                    if (p_cell_Inven.nID == ItemData.nEtcID || p_cell_Inven.nID >= ItemData.nCoinID)
                    {
                        p_cell_Inven.nCount += _count;
                        p_cell_Inven.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                        if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
                        {
                            ServerlessManager.Instance.Update_To_Server_UserInventoryCell(p_cell_Inven);
                        }
                        afterrecv();
                        return;
                    }
                }
                
                p_cell_Inven = new UserInventory.Inventory.InventoryCell();
                // Uses the list count before the add, so the new cell takes the next index.
                p_cell_Inven.nIdx = ItemStates.liInven.Count;
                p_cell_Inven.nID = _id;
                p_cell_Inven.Upgrade = 0;
				p_cell_Inven.nCount = _count;
                p_cell_Inven.Critical = AppData.SetWeaponCritical(AppData.GetItemData(p_cell_Inven.nID).nLevel);
                p_cell_Inven.UserID = AppData.strUserID;
                p_cell_Inven.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                ItemStates.liInven.Add(p_cell_Inven);

                // The previous state is read before it is set to 1, so the pet branch below can
                // detect a first acquisition.
                int nPrevState = AppData.GetItemState(p_item.strName);
                AppData.SetItemState(p_item.strName, 1);

                if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
                {
                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Insert_In_Server_UserInventoryCell(p_cell_Inven);
                }

                

                // Ids at or above nPetID are handled as pets. Addon setup, the PetDB save and the
                // server insert happen only when the item's state was 0 before this grant.
                if (p_cell_Inven.nID >= ItemData.nPetID)
                {
                    string strPetName = p_item.strName;

                    if(nPrevState == 0)
                    {
                        AppData.InitPetAddon(strPetName);

                        PetDB db = GameObject.Find("PetDB").GetComponent<PetDB>();
                        db.Save_Bin();

                        if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
                        {
                            ServerlessManager.Instance.bUsingCautionPopup = false;
                            ServerlessManager.Instance.Insert_In_Server_UserPetInfo(strPetName, AppData.GetPetInfo(strPetName));
                        }
                    }
                }

                afterrecv();
            }
        }
    }
}
