/*
 * Mailbox popup that lists the unreceived posts in AppData.liPosts and grants their currency
 * rewards. Show redraws the list at once and loads the local post file. It then asks the server
 * for game-wide posts and, for logins above guest, the user's own posts, redrawing after each
 * answer. OnAllGet adds the rewards of every listed row to AppData counters, marks those posts
 * received, saves locally and to the server, and redraws so received rows drop out. Close resends
 * the user's post box to the server before hiding. Other scripts reach it through the static
 * instance set in Awake.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PostBoxPopup : Popup
{
    public static PostBoxPopup instance = null;

    public GameObject contents;
    public GameObject ori;

    /// <summary>
    /// Maps reward id strings to localized names; it is rebuilt in Awake, so the names follow the
    /// language active at that moment.
    /// </summary>
    public Dictionary<string, string> dicIDName = new Dictionary<string, string>();

    private void Awake()
    {
        instance = this;

        dicIDName = new Dictionary<string, string> {
           {"9001", LocalizedDiscription.GetDiscript("disc_Coin")},
           {"9002", LocalizedDiscription.GetDiscript("disc_Loon")},
           {"9003", LocalizedDiscription.GetDiscript("disc_PetStone")},
           {"9004", LocalizedDiscription.GetDiscript("disc_Common_C_Card")},
           {"9005", LocalizedDiscription.GetDiscript("disc_UnCommon_C_Card")},
           {"9006", LocalizedDiscription.GetDiscript("disc_Rear_C_Card")},
           {"9007", LocalizedDiscription.GetDiscript("disc_Unique_C_Card")},
           {"9008", LocalizedDiscription.GetDiscript("disc_Legend_C_Card")},
           {"9009", LocalizedDiscription.GetDiscript("disc_StatusLoon1")},
           {"9010", LocalizedDiscription.GetDiscript("disc_StatusLoon2")},
           {"9011", LocalizedDiscription.GetDiscript("disc_StatusLoon3")},
           {"9012", LocalizedDiscription.GetDiscript("disc_Common_W_Card")},
           {"9013", LocalizedDiscription.GetDiscript("disc_UnCommon_W_Card")},
           {"9014", LocalizedDiscription.GetDiscript("disc_Rear_W_Card")},
           {"9015", LocalizedDiscription.GetDiscript("disc_Unique_W_Card")},
           {"9016", LocalizedDiscription.GetDiscript("disc_Legend_W_Card")},
           {"9017", LocalizedDiscription.GetDiscript("disc_Primium_C_Card")},
           {"9018", LocalizedDiscription.GetDiscript("disc_Primium_W_Card")},
           {"9019", LocalizedDiscription.GetDiscript("disc_Ruby")},
           {"9020", LocalizedDiscription.GetDiscript("disc_StatusPoint")},
           {"9022", LocalizedDiscription.GetDiscript("disc_Normal_C_Card")},
           {"9023", LocalizedDiscription.GetDiscript("disc_Normal_W_Card")},
        };
        
    }

    public override void Show()
    {
        base.Show();
        Reflesh();
        
        GameObject robyscene = GameObject.Find("RobyScene");
        robyscene.GetComponent<RobySceneCtrl>().postbox.GetComponent<PostBox>().Load_Bin();

        // Fetches the user's own posts only above guest login. Success redraws and then fires
        // check and delete requests without callbacks; failure, or a guest login, just redraws.
        Action actMine = () =>
        {
            if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
            {
                ServerlessManager.Instance.Get_From_Server_MyPostList(() =>
                {
                    Reflesh();
                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Check_To_Server_MyPostList(null, null);

                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Delete_In_Server_MyPostList(null, null);
                },
                () =>
                {
                    Reflesh();
                });
            }
            else
            {
                Reflesh();
            }
        };

        // actMine runs whether the game post request succeeds or fails, so the user's own posts
        // are still fetched; only success records the post-office check date.
        ServerlessManager.Instance.Get_From_Server_GamePostList(() =>
        {
            actMine();
            ServerlessManager.Instance.bUsingCautionPopup = false;
            ServerlessManager.Instance.Update_To_Server_PostOfficeCheckDate(null, null);
        },
        () =>
        {
            actMine();
        });
    }

    public void Reflesh()
    {
        {// 이전 것들 모두 삭제
            int count = contents.transform.childCount;
            List<GameObject> li = new List<GameObject>();
            for (int i = 0; i < count; ++i)
            {
                li.Add(contents.transform.GetChild(i).gameObject);
            }            
            for (int i = 0; i < li.Count; ++i)
            {
                // Destroy only takes effect at the end of the frame, so each old row is detached
                // first to leave the child list immediately. The children are copied into a list
                // beforehand because detaching shifts the child indices.
                li[i].transform.SetParent(null);
                Destroy(li[i]);
            }            
        }

        // The height reserves 150 units per post, received or not, while rows are spaced 125 apart
        // below a top offset of half the height minus 50. With 4 posts the height is 600, baseY is
        // 250 and shown rows sit at 250, 125, 0 and -125.
        contents.GetComponent<RectTransform>().sizeDelta = new Vector2(0.0f, AppData.liPosts.Count * 150.0f);
        float baseY = contents.GetComponent<RectTransform>().sizeDelta.y / 2.0f - 50.0f;
        int childIndex = 0;
        // After the clearing above this count is 0, so the check below is true and every shown
        // post gets a new row instantiated from the ori template.
        int childCount = contents.transform.childCount;
        foreach (var ii in AppData.liPosts)
        {
            GameObject target = null;
            // Received posts get no row and do not advance childIndex, so rows stay packed and are
            // numbered from 1.
            if(ii.Value.bRecv == false)
            {
                if (AppData.liPosts.Count >= childCount)
                {
                    target = Instantiate(ori, contents.transform);
                }
                else
                {
                    target = contents.transform.GetChild(childIndex).gameObject;
                }

                target.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, baseY - (125.0f * childIndex));

                target.GetComponent<PostContent>().Init(childIndex + 1, ii.Value);
                ++childIndex;
            }
        }
    }

    /// <summary>
    /// Claims every unreceived row whose post holds no equipment item; posts with equipment are
    /// skipped here.
    /// </summary>
    public void OnAllGet()
    {
        for (int i = 0; i < contents.transform.childCount; ++i)
        {
            GameObject target = contents.transform.GetChild(i).gameObject;
            if (target != null)
            {
                PostContent content = target.GetComponent<PostContent>();
                PostBox.PostDatas.PostData ppi = content.post;
                if (ppi.bRecv == false && content.IsHaveEquipmentItem() == false)
                {
                    for (int k = 0; k < content.liIdCounts.Count; ++k)
                    {
                        // Each entry is an id and count pair. Entries with fewer than two parts
                        // are ignored, an unparsable id becomes -1 and an unparsable count becomes
                        // 0.
                        if (content.liIdCounts[k].Length > 1)
                        {
                            string[] iicc = content.liIdCounts[k];
                            string iccII = iicc[0];
                            string iccCC = iicc[1];
                            int iid = -1;
                            int icc = 0;
                            if (int.TryParse(iccII, out iid) == false)
                                iid = -1;

                            if (int.TryParse(iccCC, out icc) == false)
                                icc = 0;

                            // Only ids at or above the coin id count as rewards. For those, the
                            // post is marked received even when the id matches no branch below, as
                            // with the nStatusLoon ids, so nothing is granted for them.
                            if (iid >= ItemData.nCoinID)
                            {
                                if (iid.Equals(ItemData.nCoinID))
                                {
                                    AppData.nCoin += icc;
                                }
                                else if (iid.Equals(ItemData.nLoonID))
                                {
                                    AppData.nRoon += icc;
                                }
                                else if (iid.Equals(ItemData.nPetRStone))
                                {
                                    AppData.nRevolutionStone += icc;
                                }
                                else if (iid.Equals(ItemData.nStatusLoon_Lv1) || iid.Equals(ItemData.nStatusLoon_Lv2) || iid.Equals(ItemData.nStatusLoon_Lv3))
                                {
                                    // 이제 못받는 것들
                                }
                                else if (iid.Equals(ItemData.nRnd_Weapon))
                                {
                                    AppData.nWeaponCard += icc;
                                }
                                else if (iid.Equals(ItemData.nRnd_Cloth))
                                {
                                    AppData.nClothCard += icc;
                                }
                                else if (iid.Equals(ItemData.nRubyID))
                                {
                                    AppData.nRuby += icc;
                                }
                                else if (iid.Equals(ItemData.nStatusPointID))
                                {
                                    AppData.nStatusPoint += icc;
                                }
                                else if (iid.Equals(ItemData.nRnd_Cloth_Normal))
                                {
                                    AppData.nClothNormalCard += icc;
                                }
                                else if (iid.Equals(ItemData.nRnd_Weapon_Normal))
                                {
                                    AppData.nWeaponNormalCard += icc;
                                }

                                // The sound plays once per rewarding entry, so a post with three
                                // such entries plays it three times.
                                ppi.bRecv = true;
                                SoundManager.Instance.Play("sfx_reward&achieve_01");
                            }
                        }
                    }

                    // The button label follows the post's bRecv flag after all its entries are
                    // processed.
                    content.btnRecv.GetComponentInChildren<Text>().text = $"{(ppi.bRecv ? LocalizedDiscription.GetDiscript("disc_Geted") : LocalizedDiscription.GetDiscript("disc_Get"))}";
                }
            }
        }

        // AppData counters and the post file are both saved locally before the server update; only
        // logins above guest send user information to the server.
        AppData.Save();
        {
            GameObject robyscene = GameObject.Find("RobyScene");
            robyscene.GetComponent<RobySceneCtrl>().postbox.GetComponent<PostBox>().Save_Bin();

            if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
            {
                ServerlessManager.Instance.bUsingCautionPopup = false;
                ServerlessManager.Instance.Update_To_Server_UserInfomation(null, null);
            }
        }

       
        // Redrawing drops the rows just marked received.
        Reflesh();
    }

    public override void Close()
    {
        // Above guest login the server post box is deleted and, only when that succeeds, inserted
        // again. The popup hides right away without waiting for either request.
        if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            ServerlessManager.Instance.Delete_In_Server_UserPostBox(() =>
            {
                ServerlessManager.Instance.Insert_In_Server_UserPostBox(null, null);
            },
            null);
        }
        base.Close();
    }   
}
