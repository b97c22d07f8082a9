/*
 * Runs the shop popup: pages held in bodys, each a ScrollRect whose viewport children act as
 * sub-tab contents. Show turns on the gacha and effect canvases, hides the ad banner unless ads
 * were removed, then opens page 0 and starts a per-frame currency refresh. Close undoes those
 * steps and returns to the lobby music and state. OnBtnSubTab swaps a page's ScrollRect.content to
 * the chosen sub-tab. The Reflesh methods work on whichever content is assigned at that moment.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.ObscuredTypes;


public class ShopPopup : Popup
{
    public static ShopPopup instance = null;

    public UnityEngine.UI.Text txtCoin;
    public UnityEngine.UI.Text txtRuby;
    public List<Sprite> itemicons;
    public Sprite tempIcon;
    public Sprite[] btnOn;
    public Sprite[] btnOff;
    public Sprite[] taponoff;
    public Sprite[] sprCard;
    /// <summary>
    /// Current page index into bodys; OnBtnSubTab reads it to find the active ScrollRect.
    /// </summary>
    public int nPage;
    /// <summary>
    /// Sub-tab index kept across page changes, since OnBtnPage reapplies it to the new page.
    /// </summary>
    public int nTab;
    public GameObject[] btns;
    public GameObject[] bodys;
    public GameObject GachaCanvas_Main;
    public GameObject EffectCanvas_Main;
    public GameObject[] GachaCanvas;
    public GameObject[] EffectCanvas;

    public GameObject here_post;
    public GameObject new_post;


    void Awake()
    {
        instance = this;
    }

    public override void Show()
    {
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Shop;

        for (int i = 0; i < GachaCanvas.Length; i++)
            GachaCanvas[i].SetActive(true);
        for (int i = 0; i < EffectCanvas.Length; i++)
            EffectCanvas[i].SetActive(true);

        // The banner is hidden only while ads are not removed; Close shows it again under the same
        // condition.
        if (!(bool)AppData.bDelAD)
            AdMobManager.Instance.HideBanner();

        base.Show();
        StartCoroutine(EffectOn());
        StartCoroutine(RefleshCoin());
    }

    public void Close()
    {
        for (int i = 0; i < GachaCanvas.Length; i++)
            GachaCanvas[i].SetActive(false);
        for (int i = 0; i < EffectCanvas.Length; i++)
            EffectCanvas[i].SetActive(false);

        Hide();

        SoundManager.Instance.Stop("bgm_shop_01");
        SoundManager.Instance.Play("bgm_lobi_01");

        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;

        if (!(bool)AppData.bDelAD)
            AdMobManager.Instance.ShowBanner();
    }

    /// <summary>
    /// Enables both backgrounds and opens page 0 on the next coroutine step after Show.
    /// </summary>
    IEnumerator EffectOn()
    {
        this.transform.Find("bg").gameObject.SetActive(true);
        this.transform.Find("bg2").gameObject.SetActive(true);

        OnBtnPage(0);

        yield return null;
    }

    /// <summary>
    /// Loops with no exit, refreshing coin and ruby labels and the post marker once per frame for
    /// as long as the coroutine keeps running.
    /// </summary>
    IEnumerator RefleshCoin()
    {
        while (true)
        {
            yield return null;

            txtCoin.text = string.Format("{0}", AppData.nCoin);
            txtRuby.text = string.Format("{0}", AppData.nRuby);

            here_post.SetActive(new_post.activeInHierarchy);
        }
    }

    public void OnBtnPage(int _page)
    {
        nPage = _page;
        for (int i = 0; i < bodys.Length; i++)
            bodys[i].SetActive(i == nPage);
        for (int i = 0; i < btns.Length; i++)
            btns[i].GetComponent<Image>().sprite = i == nPage ? btnOn[0] : btnOff[0];

        OnBtnSubTab(nTab);

        // Page 0 also shows any stored purchase-failure log from InAppManager as a message.
        if (_page == 0 && InAppManager.Instance.failed_log.Length > 0)
            MessagePopup.instance.ShowMsg(InAppManager.Instance.failed_log);
    }

    /// <summary>
    /// From Buy_3 onward the first package entry is hidden and the rest slide left in 303-unit
    /// steps from its old spot: with initpos.x = 100, child 1 goes to 100, child 2 to 403 and child
    /// 3 to 706.
    /// </summary>
    public void RefleshPackagePage()
    {
        if (AppData.nOpenPackageState >= AppData.OpenPackageState.Buy_3)
        {
            RectTransform ContentParent = bodys[0].GetComponent<ScrollRect>().content;
            GameObject ContentDowngrade = ContentParent.gameObject;

            RectTransform temp = ContentDowngrade.transform.GetChild(0).GetComponent<RectTransform>();
            Vector2 initpos = temp.anchoredPosition;
            temp.gameObject.SetActive(false);
            for (int i = 1; i < ContentDowngrade.transform.childCount; ++i)
            {
                temp = ContentDowngrade.transform.GetChild(i).GetComponent<RectTransform>();
                temp.anchoredPosition = new Vector2(initpos.x + 303f * (i - 1), initpos.y);
            }
        }
    }

    /// <summary>
    /// Refreshes every child of page 0's current content that has a ShopOpenPackageContent and
    /// skips the others.
    /// </summary>
    public void RefleshOpenPackage()
    {
        RectTransform ContentParent = bodys[0].GetComponent<ScrollRect>().content;

        GameObject ContentDowngrade = ContentParent.gameObject;
        for (int i = 0; i < ContentDowngrade.transform.childCount; ++i)
        {
            if (ContentDowngrade.transform.GetChild(i).gameObject.GetComponent<ShopOpenPackageContent>() != null)
            {
                ContentDowngrade.transform.GetChild(i).gameObject.GetComponent<ShopOpenPackageContent>().Reflesh();
            }
        }
    }

    public void RefleshDailyPackage()
    {
        RectTransform ContentParent = bodys[0].GetComponent<ScrollRect>().content;

        GameObject ContentDowngrade = ContentParent.gameObject;
        for (int i = 0; i < ContentDowngrade.transform.childCount; ++i)
        {
            if (ContentDowngrade.transform.GetChild(i).gameObject.GetComponent<ShopDailyPackageContent>() != null)
            {
                ContentDowngrade.transform.GetChild(i).gameObject.GetComponent<ShopDailyPackageContent>().Reflesh();
            }
        }
    }

    /// <summary>
    /// Acts only on the first child of page 5's current content and only if it has a
    /// ShopIAPContent.
    /// </summary>
    public void RefleshDelAD()
    {
        RectTransform ContentParent = bodys[5].GetComponent<ScrollRect>().content;
        GameObject ContentDowngrade = ContentParent.gameObject;

        var ShopIAPContent_iap = ContentDowngrade.transform.GetChild(0).gameObject.GetComponent<ShopIAPContent>();
        if (ShopIAPContent_iap != null)
        {
            ShopIAPContent_iap.Reflesh();
        }
    }

    public void OnBtnSubTab(int _tab)
    {
        // 없을땐 viewport가 없음
        if (bodys[nPage].GetComponent<ScrollRect>().viewport.childCount >= 1)
        {
            GameObject ViewportObject = bodys[nPage].GetComponent<ScrollRect>().viewport.gameObject;

            GameObject subtaps = bodys[nPage].GetComponent<RectTransform>().Find("subtaps").gameObject;

            // A page with one sub-tab button or none always uses tab 0, whatever was requested.
            if (subtaps.transform.childCount > 1)
                nTab = _tab;
            else
                nTab = 0;

            // The content becomes the viewport child at nTab and is scrolled back to its start.
            bodys[nPage].GetComponent<ScrollRect>().content = ViewportObject.GetComponent<RectTransform>().GetChild(nTab).gameObject.GetComponent<RectTransform>();
            bodys[nPage].GetComponent<ScrollRect>().content.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            // An empty tab resets nTab to 0 and shows a fixed message, leaving tab visibility and
            // sprites as they were.
            if (bodys[nPage].GetComponent<ScrollRect>().content.childCount <= 0)
            {
                nTab = 0;
                MessagePopup.instance.ShowMsg("준비중입니다!");
            }
            else
            {
                // Only the selected tab's content stays active; the selected button gets
                // taponoff[0] and the rest taponoff[1].
                for (int i = 0; i < ViewportObject.GetComponent<RectTransform>().childCount; i++)
                    ViewportObject.GetComponent<RectTransform>().GetChild(i).gameObject.SetActive(i == nTab);

                for (int i = 0; i < subtaps.GetComponent<RectTransform>().childCount; i++)
                    subtaps.GetComponent<RectTransform>().GetChild(i).gameObject.GetComponent<Image>().sprite = i == nTab ? taponoff[0] : taponoff[1];
                // 텍스트는 수정할 필요없으므로 조금 투명하게
                for (int i = 0; i < subtaps.GetComponent<RectTransform>().childCount; i++)
                    subtaps.GetComponent<RectTransform>().GetChild(i).gameObject.GetComponentInChildren<Text>().color = i == nTab ? Color.white : new Color(1, 1, 1, 0.5f);
            }
        }

        // A "card" child in the viewport shows the player's card counts for the page.
        Transform tr = bodys[nPage].GetComponent<ScrollRect>().viewport.Find("card");
        // Unity's Object-to-bool conversion is true only for a live object, so the double negation
        // is a null or destroyed check.
        if (!!tr)
        {
            tr.gameObject.SetActive(true);

            Image img = tr.transform.Find("img").gameObject.GetComponent<Image>();
            UnityEngine.UI.Text txt = tr.transform.Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>();

            // Page 2 shows premium and normal counts: weapon cards on tab 0 (sprCard 0 and 3),
            // cloth cards on tab 1 (sprCard 1 and 4).
            if (nPage == 2)
            {
                Image img2 = tr.transform.Find("img (1)").gameObject.GetComponent<Image>();
                UnityEngine.UI.Text txt2 = tr.transform.Find("Text (1)").gameObject.GetComponent<UnityEngine.UI.Text>();


                if (nTab == 0)
                {
                    img.overrideSprite = sprCard[0];
                    txt.text = string.Format("{0} x{1}", LocalizedDiscription.GetDiscript("disc_Primium"), AppData.nWeaponCard);
                    img2.overrideSprite = sprCard[3];
                    txt2.text = string.Format("{0} x{1}", LocalizedDiscription.GetDiscript("disc_Normal"),AppData.nWeaponNormalCard);
                }
                else if(nTab == 1)
                {
                    img.overrideSprite = sprCard[1];
                    txt.text = string.Format("{0} x{1}", LocalizedDiscription.GetDiscript("disc_Primium"), AppData.nClothCard);
                    img2.overrideSprite = sprCard[4];
                    txt2.text = string.Format("{0} x{1}", LocalizedDiscription.GetDiscript("disc_Normal"), AppData.nClothNormalCard);
                }
            }
            else if(nPage == 3)
            {
                // Page 3 shows only the pet card count on tab 0; other tabs keep whatever text the
                // card already held.
                if(nTab == 0)
                {
                    img.overrideSprite = sprCard[2];
                    txt.text = string.Format("{0} x{1}", LocalizedDiscription.GetDiscript("disc_Pet_Card_Title"), AppData.nPetCard);
                }
            }
        }
    }
}
