/*
 * Builds and drives a tabbed archive list. On first wake it creates one row per archive entry in
 * each tab's scroll view, numbering entries with a counter that continues across tabs, and it
 * creates three hidden reward slots. Show and each tab press go through OnBtnTab, which binds the
 * tab's rows to archive IDs ordered by state and hides some rows. Claiming a reward in
 * OnPresentPopup sets the current archive to state 2, lays out its rewards, posts them to the
 * local postbox and syncs non-guest logins to the server. OffPresentPopup then reruns OnBtnTab.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ArchivePopup : Popup
{
    #region Inspector
    /// <summary>
    /// 아카이브(무기|갑옷|펫|???) 그룹별 개수
    /// </summary>
    public int[]     nListCount;

    /// <summary>
    /// 아카이브별 각 정보의 갯수.
    /// </summary>
    public int[]    nContentCount;

    /// <summary>
    /// { btn_resolutionItem, btn_armor, btn_pet }
    /// </summary>
    public GameObject[] btnTap;
    /// <summary>
    /// One scroll view per tab, indexed like nContentCount. Awake fills each one with rows, and
    /// OnBtnTab shows only the selected one.
    /// </summary>
    public GameObject[] sclArchive;
    public GameObject ori_Content;
    public GameObject presentpopup;
    public GameObject ori_PresentContent;
    /// <summary>
    /// Tab button sprites: index 1 for the selected tab, index 0 for the others.
    /// </summary>
    public Sprite[] sprBtn;
    #endregion

    /// <summary>
    /// Per tab, the ArchiveContent rows in creation order. OnBtnTab rebinds them in place rather
    /// than reordering them.
    /// </summary>
    public List<List<ArchiveContent>> liArcs = new List<List<ArchiveContent>>();

    /// <summary>
    /// Per tab, the anchored position Awake gave each row, in the same order as liArcs.
    /// </summary>
    public List<List<Vector2>> sorted_poss = new List<List<Vector2>>();

    /// <summary>
    /// Archive whose reward OnPresentPopup grants; when it is null that method does nothing.
    /// </summary>
    public ArchiveDatas.ArchiveData current_arc;

    /// <summary>
    /// Per-tab counts that RefleshContent turns into an alert marker on each of the three tab
    /// buttons.
    /// </summary>
    public int[] news = new int[3];

    public string[] keys;

    public int[] maxs;

    /// <summary>
    /// Selected tab, kept so OffPresentPopup can rebuild the same tab.
    /// </summary>
    private int nTab = 0;

    /// <summary>
    /// 싱글톤 설정
    /// </summary>
    private void Awake()
    {
        instance = this;

        // Running 1-based ID minus one, carried across tabs. If tab 0 has 5 entries it uses IDs 1
        // to 5, and tab 1 starts at 6. Each of these IDs must be a key in ArchiveDatas.dicArchs.
        int gral = 0;
        // Rows are built only while the first scroll view is still empty, so they are not created
        // twice.
        if (sclArchive[0].GetComponent<ScrollRect>().content.childCount == 0)
        {
            for (int j = 0; j < nContentCount.Length; j++)
            {
                // Integer division comes before scaling: 7 entries give 7/2 = 3, so 360 units.
                // contentYpos is then 360/2 - 50.5 = 129.5.
                float sizeY = (nContentCount[j] / 2) * 120.0f;
                float contentYpos = sizeY / 2.0f - 50.5f;

                sclArchive[j].GetComponent<ScrollRect>().content.sizeDelta = new Vector2(0, sizeY);
                List <ArchiveContent> temp_arcCon = new List<ArchiveContent>();
                List<Vector2> temp_vec = new List<Vector2>();

                int row = 0;
                for (int i = 0; i < nContentCount[j]; i++)
                {
                    GameObject obj = Instantiate(ori_Content, sclArchive[j].GetComponent<ScrollRect>().content);

                    // Rows step down 109 units each from contentYpos. The row counter moves only
                    // on root entries, so an entry with a predecessor takes the next free row's
                    // position and shares it with the entry after it.
                    Vector2 pos_vec = new Vector2(-0.0f, contentYpos - 109 * row);
                    obj.GetComponent<RectTransform>().anchoredPosition = pos_vec;

                    // Stores the tab index on the archive data before Init is called.
                    ArchiveDatas.dicArchs[gral + 1].nCategori = j;

                    obj.GetComponent<ArchiveContent>().Init(gral + 1);
                    temp_arcCon.Add(obj.GetComponent<ArchiveContent>());
                    temp_vec.Add(pos_vec);


                    gral++;

                    ArchiveContent arcCon = obj.GetComponent<ArchiveContent>();
                    // nPrevID -1 marks an entry without a predecessor. Only these stay visible at
                    // build time; follow-up entries start hidden.
                    if (arcCon.arc.nPrevID == -1)
                    {
                        row++;
                    }
                    else
                    {
                        obj.SetActive(false);
                    }
                }
                liArcs.Add(temp_arcCon);
                sorted_poss.Add(temp_vec);
            }
            
        }

        // The three reward slots are created once and hidden. OnPresentPopup fills at most this
        // many.
        if (presentpopup.transform.Find("area").childCount == 0)
        {
            for (int j = 0; j < 3; j++)
            {
                GameObject present = Instantiate(ori_PresentContent, presentpopup.transform.Find("area"));

                present.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 팝업창 활성화
    /// </summary>
    public override void Show()
    {
        // Sets the lobby state before base.Show. The popup always opens on tab 0 with the reward
        // view hidden.
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Archive;
        base.Show();

        presentpopup.SetActive(false);

        OnBtnTab(0);
    }

    public void RefleshContent()
    {
        for (int i = 0; i < 3; i++)
        {
            // Each tab button shows its "alram" child only when its news count is positive.
            btnTap[i].transform.Find("alram").gameObject.SetActive(news[i] > 0);
        }
    }

    /// <summary>
    /// Adds 120 units for each entry in the given order whose predecessor has a nonzero state; root
    /// entries add nothing. Three follow-up entries with predecessor states 1, 0 and 2 give 240.
    /// </summary>
    public float GetThisContentsSizeY(int _idx, List<ArchiveContent> sorted)
    {
        float sizeY = 0;
        for (int i = 0; i < nContentCount[_idx]; i++)
        {
            GameObject obj = sorted[i].gameObject;

            ArchiveContent arcon = obj.GetComponent<ArchiveContent>();

            int archiveid = i + 1;
            if (arcon.arc.nPrevID != -1)
            {
                archiveid = arcon.arc.nPrevID;

                if (ArchiveDatas.dicArchs[archiveid].nState != 0)
                {
                    sizeY += 120;
                }
            }
        }
        return sizeY;
    }

    /// <summary>
    /// event OnBtnTab
    /// 심화교구, 갑옷, 펫 아카이브 탭버튼
    /// </summary>
    /// <param name="_idx">{ 심화교구, 갑옷, 펫 }</param>
    public void OnBtnTab(int _idx)
    {
        nTab = _idx;

        for (int i = 0; i < nContentCount.Length; i++)
        {
            sclArchive[i].SetActive( i == nTab);
            btnTap[i].GetComponent<Button>().image.overrideSprite = sprBtn[i == nTab ? 1 : 0];
        }


        // IDs of this tab's entries, ordered by state from highest to lowest. OrderByDescending is
        // stable, so entries with equal state keep creation order. States 0, 2, 1 on IDs 4, 5, 6
        // give 5, 6, 4.
        var sortfunc = liArcs[nTab].OrderByDescending(a => a.GetComponent<ArchiveContent>().arc.nState).Select(a => a.GetComponent<ArchiveContent>().arc.nID);
        List<int> list = sortfunc.ToList();


        for (int i = 0; i < nContentCount[nTab]; i++)
        {
            GameObject obj = liArcs[nTab][i].gameObject;

            ArchiveContent ArchiveContent = obj.GetComponent<ArchiveContent>();

            int archiveid = i + 1;

            obj.SetActive(true); //원본과 정렬된 리스트 잋관성을 위해 전체 다 활성화 해놨음.(정렬 -> 해금된전꺼(보상 들어간것)->안꺼 -> 닫힌것(해금 안 된것))

            // Row i is rebound to the i-th sorted ID, so rows keep their positions while their
            // contents move.
            ArchiveContent.Init(list[i]);

            if (ArchiveContent.arc.nPrevID != -1)
            {
                archiveid = ArchiveContent.arc.nPrevID;
                // A follow-up entry stays hidden while its predecessor's state is 0.
                if (ArchiveDatas.dicArchs[archiveid].nState == 0)
                {
                    obj.SetActive(false);
                }
                
            }

            // Entries in state 2, which OnPresentPopup sets on claim, are hidden.
            if (ArchiveContent.arc.nState == 2)
            {
                obj.SetActive(false);
            }
        }

        // Alert markers are refreshed after every tab change.
        RefleshContent();
    }

    public void OnPresentPopup()
    {
        if (current_arc != null)
        {
            // State 2 is set first, so the next OnBtnTab hides this entry.
            current_arc.nState = 2;
            presentpopup.SetActive(true);

            // Slots sit 80 units apart from beginX. With 3 rewards beginX is -160 and the slots
            // are at -160, -80 and 0; with 1 reward the slot is at 0.
            float beginX = -80 * (current_arc.liProductIDs.Count - 1);
            SoundManager.Instance.Play("sfx_reward&achieve_01");

            string contents = string.Empty;


            // The loop runs over the existing slots, not the rewards. Rewards beyond the slot
            // count get no slot, and unused slots are hidden.
            for (int i = 0; i < presentpopup.transform.Find("area").childCount; i++)
            {
                if (i < current_arc.liProductIDs.Count)
                {
                    GameObject presentitem = presentpopup.transform.Find("area").GetChild(i).gameObject;

                    if (presentitem != null)
                    {
                        int type   = current_arc.liProductIDs[i];
                        int amount = current_arc.liProductCounts[i];
                        presentitem.SetActive(true);
                        // Only IDs outside the nRnd_Common to nRnd_Legend range go into the post
                        // text, each as "type+amount/". Rewards inside that range still get a slot
                        // on screen.
                        if ((type < ItemData.nRnd_Common || type > ItemData.nRnd_Legend))
                            contents += string.Format("{0}+{1}/", type, amount);

                        presentitem.GetComponent<RectTransform>().anchoredPosition = new Vector2(beginX + (80 * i), 0);
                        presentitem.transform.Find("icon").gameObject.GetComponent<Image>().overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(type.ToString());
                        presentitem.GetComponentInChildren<Text>().text = string.Format("{0}", amount);
                    }
                }
                else
                {
                    presentpopup.transform.Find("area").GetChild(i).gameObject.SetActive(false);
                }
            }

            // The collected text becomes the body of a local post, and the postbox is saved right
            // after.
            AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_ArcReward_Title"), contents);

            GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();

            if (AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_GUEST)
            {
                // bUsingCautionPopup is cleared before each of the three server calls: the latest
                // postbox entry, then archive states, then archive params.
                ServerlessManager.Instance.bUsingCautionPopup = false;
                ServerlessManager.Instance.Insert_In_Server_UserPostBoxLasted(null, null);

                ServerlessManager.Instance.bUsingCautionPopup = false;
                ServerlessManager.Instance.Update_To_Server_UserArchiveStates(null, null);

                ServerlessManager.Instance.bUsingCautionPopup = false;
                ServerlessManager.Instance.Update_To_Server_UserArchiveParams(null, null);
            }
        }
    }

    public void OffPresentPopup()
    {
        presentpopup.SetActive(false);
        // Reruns the current tab so the claimed entry disappears.
        OnBtnTab(nTab);
    }

    public override void Close()
    {
        base.Close();
        // Brings the banner back on leaving, unless ads are removed, the banner is already
        // showing, or a tutorial is running.
        if (!AppData.bDelAD && !AdMobManager.Instance.IsShowBanner() && !AppData.bTutorial)
        {
            AdMobManager.Instance.ShowBanner();
        }

        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
    }

    /// <summary>
    /// Set in Awake to the instance that woke most recently.
    /// </summary>
    public static ArchivePopup instance = null;
}
