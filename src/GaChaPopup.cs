/*
 * Runs the draw-result popup. Show resets the cards and buttons and plays the charge, flash and
 * burst sequence in Anim_before, which then writes the drawn items into the local inventory and
 * enables the confirm button. Players turn cards one at a time through AfterAnim_single and
 * AfterAnim_multi, or all at once, and each counted reveal raises nClick, which decides when the
 * redraw and confirm buttons appear. A redraw charges three quarters of nCost in coins or rubies,
 * checks inventory room, and asks ServerlessManager for new items, falling back to the local
 * LetsGaChaBox rolls when the server call fails. Ok tears the popup down and returns to the shop
 * page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SimpleJSON;
using System.Linq;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 가챠 팝업
/// </summary>
public class GaChaPopup : MonoBehaviour
{
    //인스턴스 생성
    public static GaChaPopup instance = null;

    //이펙트 이미지 할당  - 뒷면 앞면 
    public Sprite sprBack, sprIcon;
    /// <summary>
    /// Front sprites for the ten multi-draw cards, indexed the same as imgIcons; AfterAnim_multi
    /// reads sprIcons[_idx], so a ten-draw needs at least ten entries here.
    /// </summary>
    public List<Sprite> sprIcons = new List<Sprite>();
    //해당 아이템 이미지 , 이름 텍스트
    public Image imgIcon;
    /// <summary>
    /// ResetUI and AfterAnim_All loop over indices 0 to 9, so this array needs at least ten cards
    /// even for single draws, where they are only hidden. Each card expects a spark child at index
    /// 0 and a child named front.
    /// </summary>
    public Image[] imgIcons;
    public Text txtName;

    //아이템 이름
    public string strName = "";

    //가챠 횟수
    public int nCount = 1;

    //가챠 팝업 버튼 스프라이트
    public Sprite[] sprRE;

    //가챠 결과 창 연출 후 보관함으로 들어가는 연출
    public GameObject After_Eff;

    //가챠 연출
    public GameObject effect_get;
    //가챠 연출 배경
    public GameObject bg_get;
    //버튼
    public GameObject[] outs;

    //가챠 조준창
    public GameObject MCircle, InLight, MCircle_glow;

    //모두 확인하기 버튼
    public GameObject AllButton, ReButton, OkButton;

    //보관함을 변경했을 때 글이 가려져서 검정화면을 만들어 준다. 크기를 변경해 주었다가 OK버튼 눌렀을 때 원래대로 돌리기
    public GameObject Back, Resize;

    //ServerLess 리턴
    public ServerlessManager.Getter procAct;
    //아이템 최소, 최대 범위
    public int nMin, nMax;
    //다시 뽑기 코스트
    public int nCost = 0;

    //type; (0 - weapon , 1 - cloth)
    public int type;
    //아이템 코드
    public int code;
    //가챠 종류
    //( 0 -> 일반 
    //  1 -> 프리미엄 ) 
    public int normOrPrim;

    //바로 가챠하는 팝업 으로부터 왔는지
    public bool bAD, bCard;

    //클릭한 횟수
    private int nClick = 0;

    //인벤토리 확장 후 다시 뽑기 여부 (AddInven 에서 설정)
    private bool bAfterResize = false;

    //codes 0 - 9
    public ObscuredInt[] codes = new ObscuredInt[10];

    //Awake
    void Awake()
    {
        // The static instance is set before the object deactivates itself below, so other popups
        // can still reach it and call Show.
        instance = this;

        //위치 초기화
        transform.position = Vector3.zero;
        transform.localPosition = Vector3.zero;
        //멀티 가챠 연출 창 위치 초기화
        effect_get.transform.position = Vector3.zero;

        effect_get.SetActive(false);
        // InLight's particle system is stopped before the object is hidden; Anim_before calls Play
        // on it again for each draw.
        InLight.GetComponent<ParticleSystem>().Stop();
        bg_get.SetActive(false);

        InLight.SetActive(false);
        MCircle.SetActive(false);
        MCircle_glow.SetActive(false);

        After_Eff.SetActive(false);

        AllButton.SetActive(false);
        ReButton.SetActive(false);
        OkButton.SetActive(false);

        Resize.SetActive(false);

        // The popup starts hidden; ResetUI reactivates it when Show, ReGacha or Ok runs.
        gameObject.SetActive(false);

        // Depends on ShopPopup.instance already being assigned when this Awake runs; both shop
        // canvases start hidden and Ok hides them again.
        ShopPopup.instance.GachaCanvas_Main.SetActive(false);
        ShopPopup.instance.EffectCanvas_Main.SetActive(false);
    }

    //UI 초기화
    public void ResetUI()
    {
        // Activates the popup itself and returns every effect, button and card to its face-down
        // state; Show, ReGacha and Ok all call it, so state set during a draw is cleared here.
        gameObject.SetActive(true);

        effect_get.SetActive(false);
        bg_get.SetActive(false);

        InLight.SetActive(false);
        MCircle.SetActive(false);
        MCircle_glow.SetActive(false);

        After_Eff.SetActive(false);

        AllButton.SetActive(false);
        ReButton.SetActive(false);
        OkButton.SetActive(false);

        Resize.SetActive(false);


        // nClick counts revealed cards; resetting it here keeps the redraw and confirm buttons
        // hidden until the new cards are turned.
        nClick = 0;

        for (int i = 0; i < outs.Length; i++)
        {
            outs[i].SetActive(false);
        }

        // A front child with alpha 0 marks a card as unrevealed; AfterAnim_All relies on that
        // exact color to pick which cards still need turning.
        imgIcon.GetComponent<Button>().interactable = true;
        imgIcon.sprite = sprBack;
        imgIcon.color = Color.white;
        imgIcon.gameObject.transform.Find("front").gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0);

        for (int i = 0; i < 10; i++)
        {
            // The ten small cards are shown only for a ten-draw; for any other nCount they stay
            // hidden but are still reset.
            imgIcons[i].gameObject.SetActive(nCount == 10);
            imgIcons[i].GetComponent<Button>().interactable = true;
            imgIcons[i].sprite = sprBack;
            imgIcons[i].color = Color.white;
            imgIcons[i].gameObject.transform.Find("front").gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }

        txtName.text = LocalizedDiscription.GetDiscript("disc_CardTouch");
        // Layouts: a single draw puts Ok and redraw side by side, while a ten-draw centres Ok and
        // AllButton at the same spot with redraw to the left.
        if (nCount == 1)
        {
            OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(136, -289);
            ReButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-98, -289);
        }
        else if (nCount == 10)
        {
            OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -289);
            ReButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-234, -289);
            AllButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -289);
        }

        // Ok stays non-interactable until ItemToLocalInventory has written the results, which
        // happens at the end of Anim_before.
        OkButton.GetComponent<Button>().interactable = false;
    }

    public void SetReButtonSpr(int _idx)
    {
        // Swaps the redraw button's icon through overrideSprite, leaving the base sprite
        // untouched; _idx must be a valid index into sprRE.
        ReButton.transform.Find("Image").gameObject.GetComponent<Image>().overrideSprite = sprRE[_idx];
    }

    public void Show()
    {
        ResetUI();

        // The label shows the redraw price, three quarters of nCost truncated and formatted with
        // group separators: nCost 12000 shows 9000, as "9,000" under an English culture.
        ReButton.transform.Find("Text (1)").gameObject.GetComponent<Text>().text = $"{(int)(nCost * 0.75f):N0}";

        // When nCost equals 999999 the redraw button is hidden and Back is stretched to a full
        // 1280x720 opaque black panel; Ok hides it again under the same condition.
        if (nCost == 999999)
        {
            ReButton.SetActive(false);	
            Back.SetActive(true);
            Back.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            Back.transform.localScale = new Vector3(1, 1, 1);
            Back.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
            Back.GetComponent<Image>().color = new Color(0, 0, 0, 1);
        }

        // The draw sequence runs as a coroutine, so Show returns at once; the inventory is written
        // only when Anim_before finishes.
        StartCoroutine(Anim_before());
        CollectionPopup.instance.Alram.SetActive(true);
    }

    //각각의 인벤토리로 분배
    public void ItemToLocalInventory()
    {
        // Collects only newly created cells; these are the ones passed to the server insert, while
        // stack increments change existing cells in place.
        List<UserInventory.Inventory.InventoryCell> liAddCells = new List<UserInventory.Inventory.InventoryCell>();

        #region 하나 뽑기면 이 부분만 하면 된다

        // A drawn item stacks onto an existing cell only when the same user already owns that ID
        // and the ID equals nEtcID or is at least nCoinID; every other item gets its own new cell
        // even if already owned.
        var Idx = ItemStates.liInven.Find(c => c.nID == code && c.UserID.Equals(AppData.strUserID));

        if (Idx != null && (Idx.nID == ItemData.nEtcID || Idx.nID >= ItemData.nCoinID))
        {
            Idx.nCount++; // 갯수 1 증가시킴
            Idx.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            AppData.SetItemState(AppData.GetItemData(Idx.nID).strName, 1);
        }
        else
        {
            UserInventory.Inventory.InventoryCell cell = new UserInventory.Inventory.InventoryCell();
            // nIdx takes the list count before the add, so it equals the new cell's position in
            // liInven.
            cell.nIdx = ItemStates.liInven.Count;
            cell.nID = code;
            cell.Upgrade = 0;
            cell.nCount = 1;
            // Critical is rolled from the item's level when the cell is created; stacked items
            // keep the value of their existing cell.
            cell.Critical = AppData.SetWeaponCritical(AppData.GetItemData(cell.nID).nLevel);
            cell.UserID = AppData.strUserID;
            cell.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            ItemStates.liInven.Add(cell);
            liAddCells.Add(cell);
            AppData.SetItemState(AppData.GetItemData(cell.nID).strName, 1);
        }

        #endregion

        #region 멀티 뽑기
        // A ten-draw stores code plus all ten codes entries, so up to eleven new cells; ReGacha's
        // capacity check of +11 matches that count.
        if (nCount == 10)
        {
            for (int i = 0; i < codes.Length; ++i)
            {
                var x = ItemStates.liInven.Find(c => c.nID == codes[i] && c.UserID.Equals(AppData.strUserID));

                if (x != null && (x.nID == ItemData.nEtcID || x.nID >= ItemData.nCoinID))
                {
                    x.nCount++; // 갯수 1 증가시킴
                    x.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    AppData.SetItemState(AppData.GetItemData(x.nID).strName, 1);
                }
                else
                {
                    UserInventory.Inventory.InventoryCell cell = new UserInventory.Inventory.InventoryCell();
                    cell.nIdx = ItemStates.liInven.Count;
                    cell.nID = codes[i];
                    cell.Upgrade = 0;
                    cell.nCount = 1;
                    cell.Critical = AppData.SetWeaponCritical(AppData.GetItemData(cell.nID).nLevel);
                    cell.UserID = AppData.strUserID;
                    cell.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    ItemStates.liInven.Add(cell);
                    liAddCells.Add(cell);
                    AppData.SetItemState(AppData.GetItemData(cell.nID).strName, 1);
                }
            }
        }
        #endregion
        // The local save runs in every case; the server insert is attempted only for login states
        // above guest, and the binary inventory file is written after both.
        AppData.Save();
        //인벤토리 DB 저장
        if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            //서버에 저장 하는 방식으로 변경하였다.
            ServerlessManager.Instance.Insert_In_Server_UserInventory_Range(liAddCells);


        }

        AppData.UserInventoryCtrl.SaveInventory_Bin();

        // From here the player can leave the result screen.
        OkButton.GetComponent<Button>().interactable = true;

    }

    public void AfterAnim_single()
    {
        // The sprite goes onto the front child before the flip starts, so the fade in BackToFront
        // reveals the drawn item; disabling the button stops a second reveal of the same card.
        Image imgs = imgIcon.transform.Find("front").gameObject.GetComponent<Image>();
        imgIcon.GetComponent<Button>().interactable = false;
        imgs.sprite = sprIcon;
        #region 효과
        StartCoroutine(BackToFront(imgIcon));
        #endregion


        // The callback runs after both spark tweens finish, so the name and buttons change only
        // when the spark ends.
        StartCoroutine(CardSpark(imgIcon, delegate {
            //이름
            txtName.text = LocalizedDiscription.GetDiscript($"disc_{strName}");

            // Only a single draw counts this card in nClick; in a ten-draw the large card is
            // turned but not counted.
            if (nCount == 1)
            {
                nClick += 1;

                // Pets (code at or above nPetID) and draws opened with bAD or bCard get only a
                // centred Ok and no redraw.
                if (code >= ItemData.nPetID || bAD || bCard)
                {
                    ReButton.SetActive(false);
                    OkButton.SetActive(true);
                    OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -289);
                }
                else
                {
                    if (nCost != 999999)
                    {
                        // For nCount 1 the threshold nCount - 1 is 0, so both buttons appear after
                        // the first reveal.
                        ReButton.SetActive(nClick >= nCount - 1);
                    }
                    OkButton.SetActive(nClick >= nCount - 1);

                    if (nCost == 999999)
                    {
                        OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -289);
                    }
                }
            }
        }));
    }

    /// <summary>
    /// Turns ten-draw card _idx the same way as AfterAnim_single, with its sprite from
    /// sprIcons[_idx].
    /// </summary>
    public void AfterAnim_multi(int _idx)
    {
        Image imgs = imgIcons[_idx].transform.Find("front").gameObject.GetComponent<Image>();
        imgIcons[_idx].GetComponent<Button>().interactable = false;
        imgs.sprite = sprIcons[_idx];

        StartCoroutine(BackToFront(imgIcons[_idx]));

        StartCoroutine(CardSpark(imgIcons[_idx], delegate {
            // Each small card adds one to nClick; with nCount 10 the threshold is 9, so after the
            // ninth small card the redraw and Ok buttons appear and AllButton is hidden, while
            // before that AllButton stays visible.
            nClick += 1;

            if (bAD || bCard)
            {
                AllButton.SetActive(false);
                ReButton.SetActive(false);
                OkButton.SetActive(true);
                OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -289);
            }
            else
            {
                if (nCost != 999999)
                {
                    ReButton.SetActive(nClick >= nCount - 1);
                }
                OkButton.SetActive(nClick >= nCount - 1);
                AllButton.SetActive(nClick < nCount - 1);

                // Once the threshold is reached Ok and redraw move to the side-by-side layout; the
                // 999999 case below re-centres Ok because redraw stays hidden there.
                if (nClick >= nCount - 1){
                    OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(136, -289);
                    ReButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-98, -289);
                }

                if (nCost == 999999)
                {
                    OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -289);
                }
            }
        }));
    }

    //모두 확인하기 눌렀을 때 연출
    public void AfterAnim_All()
    {
        //뒷면인 것을 체크해 모두 확인하기를 눌렀을 때 확인을 안한 카드들만 처리한다.
        if (imgIcon.transform.Find("front").gameObject.GetComponent<Image>().color.Equals(new Color(1, 1, 1, 0)))
        {
            // Only cards whose front is still fully transparent white are flipped, so pressing it
            // after some reveals turns just the rest and no card is counted twice.
            AfterAnim_single();
        }

        // Each matching small card starts its own coroutines, so all remaining reveals play at the
        // same time.
        for (int i = 0; i < 10; i++)
        {
            if (imgIcons[i].transform.Find("front").gameObject.GetComponent<Image>().color.Equals(new Color(1, 1, 1, 0)))
            {
                AfterAnim_multi(i);
            }
        }
    }

    public void ReGacha()
    {
        // The redraw costs 75% of nCost, truncated: nCost 300 gives 225, nCost 1001 gives 750.
        // notSufficient is the balance left after paying, so 500 coins against 225 gives 275 and
        // the draw may go ahead.
        int recost = (int)(nCost * 0.75f);
        int notSufficient = 0;

        // normOrPrim 0 pays in coins, any other value in rubies.
        if (normOrPrim == 0)
        {
            notSufficient = AppData.nCoin - recost;
        }
        else
        {
            notSufficient = AppData.nRuby - recost;
        }

        if (notSufficient >= 0)
        {
            // The UI is reset before the confirmation appears, so the previous results are cleared
            // even if the player then declines.
            ResetUI();
            bool isFullFlag = false;
            // Ok is passed to the message popup as a second callback along with false; the confirm
            // delegate below runs the room check and the draw.
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_MoreGacha"),
                delegate () {
                    // Room is measured on the list GetDivCell_InventoryList returns from liInven,
                    // and currency is deducted only after the room check passes.
                    List<UserInventory.Inventory.InventoryCell> liTemp = ItemStates.Instance.GetDivCell_InventoryList(ItemStates.liInven);
                    if (nCount == 1)
                    {
                        // A single draw needs one free slot.
                        if (liTemp.Count + 1 <= AppData.nInventoryCapacity)
                        {
                            if (normOrPrim == 0)
                            {
                                AppData.nCoin -= recost;
                            }
                            else
                            {
                                AppData.nRuby -= recost;
                            }

                            ReGacha1();
                            return;
                        }
                        else
                        {
                            isFullFlag = true;
                        }
                    }
                    else if (nCount == 10)
                    {

                        // A ten-draw needs eleven free slots, matching the eleven items
                        // ItemToLocalInventory adds for it.
                        if (liTemp.Count + 11 <= AppData.nInventoryCapacity)
                        {
                            if (normOrPrim == 0)
                            {
                                AppData.nCoin -= recost;
                            }
                            else
                            {
                                AppData.nRuby -= recost;
                            }
                            ReGachan();
                            return;
                        }
                        else
                        {
                            isFullFlag = true;
                        }

                    }


                    // When there is no room, no currency is taken and the Resize panel shows the
                    // full-bag and expand message.
                    if (isFullFlag)
                    {
                        Resize.SetActive(true);
                        Resize.transform.Find("Text").gameObject.GetComponent<Text>().text = $"{LocalizedDiscription.GetDiscript("disc_FullBagpack")}\n{LocalizedDiscription.GetDiscript("disc_AddInven")}";
                        return;
                    }
                }, Ok, false);
        }
        else
        {
            // Not enough of the relevant currency: only a caution message is shown and nothing is
            // reset.
            if (normOrPrim == 0)
            {
                TrdMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript($"disc_Coin_Caution"));
            }
            else
            {
                TrdMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript($"disc_Ruby_Caution"));
            }
           
        }
    }

    public void AddInven()
    {
        // Growth is allowed only if one more step of nOnceAddSizeInventoryCapacity stays within
        // nMaxInventoryCapacity: capacity 90, step 10, max 100 passes, while 95 would not.
        if (AppData.nInventoryCapacity + AppData.nOnceAddSizeInventoryCapacity <= AppData.nMaxInventoryCapacity)
        {
            // The flag tells AfterResize to rerun the draw once the inventory popup has handled
            // the expansion.
            bAfterResize = true;

            // CollectionPopup is opened only if not already active, then asked to add inventory
            // and closed again, in that order.
            if (!CollectionPopup.instance.isActiveAndEnabled)
                CollectionPopup.instance.Show();

            CollectionPopup.instance.OnBtnAddInventory();

            CollectionPopup.instance.OnBtnClose();
		
        }
        else
        {
            // Clearing the flag keeps AfterResize from drawing when the expansion was refused.
            bAfterResize = false;
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript($"disc_AddInven_Caution"), Ok);
        }
    }

    public void AfterResize()
    {
        // Redraws with the current nCount when AddInven set the flag; other counts fall through
        // and nothing happens.
        if (bAfterResize)
        {
            if (nCount == 1)
            {
                ReGacha1();
                return;
            }
            if (nCount == 10)
            {
                ReGachan();
                return;
            }
        }


    }

    public void NoResize()
    {
        // Declining the expansion restores the outs buttons that ResetUI hid.
        for (int i = 0; i < outs.Length; i++)
        {
            outs[i].SetActive(true);
        }
    }

    public void ReGacha1()
    {
        // type 0 asks the server for a weapon, type 1 for cloth; any other type sends no request.
        // The result goes to procAct, and AfterFailedGet_1 runs if the server call fails.
        if (type == 0)
        {
            ServerlessManager.Instance.Get_From_Server_Weapon(nMin, nMax, normOrPrim, procAct, AfterFailedGet_1);
        }

        if (type == 1)
        {
            ServerlessManager.Instance.Get_From_Server_Cloth(nMin, nMax, normOrPrim, procAct, AfterFailedGet_1);
        }
    }

    public void ReGachan()
    {
        // The multi-item versions of the same requests, with AfterFailedGet_n as the failure path.
        if (type == 0)
        {
            ServerlessManager.Instance.Get_From_Server_Weapons(nMin, nMax, normOrPrim, procAct, AfterFailedGet_n);
        }

        if (type == 1)
        {
            ServerlessManager.Instance.Get_From_Server_Clothes(nMin, nMax, normOrPrim, procAct, AfterFailedGet_n);
        }
    }
    //서버 가챠 결과 실패시 클라이언트 결과값 가지고 결과 창 띄워주기
    public void AfterFailedGet_1()
    {
        // Stays -1 when type is neither 0 nor 1, and that -1 is still passed to procAct.
        int ClientGotItem = -1;

        if (type == 0)
        {
            ClientGotItem = LetsGaChaBox_Weapon(nMin, nMax, normOrPrim);
        }
        else if (type == 1)
        {
            ClientGotItem = LetsGaChaBox_Cloth(nMin, nMax, normOrPrim);
        }

        // The local roll goes through the same procAct as a server result, so the rest of the flow
        // handles both alike.
        procAct.Invoke(ClientGotItem);
    }

    public void AfterFailedGet_n()
    {
        List<int> ClientGotItems = new List<int>();

        // Ten local rolls with the same range and gacha kind as the server request.
        for (int i = 0; i < 10; ++i)
        {

            if (type == 0)
            {
                ClientGotItems.Add(LetsGaChaBox_Weapon(nMin, nMax, normOrPrim));
            }
            else if (type == 1)
            {
                ClientGotItems.Add(LetsGaChaBox_Cloth(nMin, nMax, normOrPrim));
            }
        }

        //리스트는 항목이 11개여야한다.
        int j = ClientGotItems[ClientGotItems.Count - 1];
        // The tenth roll is duplicated to make eleven entries, so the eleventh item always matches
        // the tenth.
        ClientGotItems.Add(j);

        // procAct receives a List<int> here but a single value in AfterFailedGet_1.
        procAct.Invoke(ClientGotItems);
    }

    #region 이펙트 관련

    //결과 연출
    IEnumerator CardSpark(Image _img, System.Action _after)
    {
        // Child 0 is the spark overlay and must carry at least two UITweenColor components; the
        // first plays, then the second, each waited for its own duration in scaled time.
        GameObject child = _img.gameObject.transform.GetChild(0).gameObject;
        child.SetActive(true);
        UITweenColor[] acts = child.GetComponents<UITweenColor>();

        child.GetComponent<Image>().color = acts[0].startColor;
        acts[0].enabled = true;
        acts[0].Restart();
        yield return new WaitForSeconds(acts[0].duration);
        acts[0].enabled = false;

        acts[1].enabled = true;
        acts[1].Restart();
        yield return new WaitForSeconds(acts[1].duration);
        acts[1].enabled = false;

        // The overlay is put back to the first tween's start color before hiding, so the next
        // spark on this card starts from the same state.
        child.GetComponent<Image>().color = acts[0].startColor;
        child.SetActive(false);

        // _after runs only if the coroutine completes; if the object is disabled mid-spark, Unity
        // stops the coroutine and the callback is skipped.
        _after();
    }

    //카드 뒤집기
    IEnumerator BackToFront(Image _img)
    {
        // The card's own tween fades the back out, then child index 1's tween fades the front in;
        // callers set the sprite on the child named front, so that child should stay at index 1
        // for the drawn item to show.
        UITweenColor backact = _img.gameObject.GetComponent<UITweenColor>();
        GameObject child = _img.gameObject.transform.GetChild(1).gameObject;
        UITweenColor frontact = child.GetComponent<UITweenColor>();

        _img.color = backact.startColor;
        child.GetComponent<Image>().color = frontact.startColor;
        backact.enabled = true;
        backact.Restart();
        yield return new WaitForSeconds(backact.duration);
        // The turn sound plays between the two halves of the flip.
        SoundManager.Instance.Play("sfx_gacha_cardturn_01");
        backact.enabled = false;

        frontact.enabled = true;
        frontact.Restart();
        yield return new WaitForSeconds(frontact.duration);
        frontact.enabled = false;

        // Both images are snapped to their end colors so the final look does not depend on where
        // the tweens stopped.
        _img.color = backact.endColor;
        child.GetComponent<Image>().color = frontact.endColor;
    }

    //가챠 연출
    IEnumerator Anim_before()
    {
        // Timeline: 1.8 s of looping charge sound with rotating circles, then the flash starts and
        // the circles vanish 0.2 s later, then after 0.5 s more the burst particles play, about
        // 2.5 s before the cards.
        InLight.SetActive(true);
        MCircle.SetActive(true);
        MCircle_glow.SetActive(true);

        MCircle.transform.localPosition = Vector3.zero;
        InLight.transform.localPosition = Vector3.zero;
        MCircle_glow.transform.localPosition = Vector3.zero;

        InLight.GetComponent<ParticleSystem>().Play();
        MCircle.GetComponent<UITweenColor>().enabled = true;
        MCircle.GetComponent<UITweenRotate>().enabled = true;
        MCircle_glow.GetComponent<UITweenColor>().enabled = true;
        MCircle_glow.GetComponent<UITweenRotate>().enabled = true;
        MCircle_glow.GetComponent<UITweenColor>().Restart();
        MCircle_glow.GetComponent<UITweenRotate>().Restart();
        // Looping is enabled before Play and disabled before Stop, so the charge sound repeats
        // through the whole 1.8 s wait.
        SoundManager.Instance.Loop("sfx_gacha_01", true);
        SoundManager.Instance.Play("sfx_gacha_01");
        yield return new WaitForSeconds(1.8f);

        SoundManager.Instance.Loop("sfx_gacha_01", false);
        SoundManager.Instance.Stop("sfx_gacha_01");
        SoundManager.Instance.Play("sfx_gacha_02");
        // FlashBang waits its own 0.2 s, so the white flash begins just as the circles are hidden.
        StartCoroutine(FlashBang());
        yield return new WaitForSeconds(0.2f);

        InLight.GetComponent<ParticleSystem>().Stop();
        InLight.SetActive(false);
        MCircle.SetActive(false);
        MCircle_glow.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        effect_get.SetActive(true);

        ParticleSystem[] chiparr = effect_get.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < chiparr.Length; ++i)
        {
            chiparr[i].Play();
        }

        After_Eff.SetActive(true);

        // Items below nPetID get a scale tween on the big card, waited for twice its duration
        // before the scale is forced back to one, and then wait for a tap; pets are turned at once
        // through AfterAnim_single.
        if (code < ItemData.nPetID)
        {
            imgIcon.GetComponent<UITweenScale>().enabled = true;
            imgIcon.GetComponent<UITweenScale>().Restart();

            AllButton.SetActive(false);
            ReButton.SetActive(false);
            OkButton.SetActive(false);
            yield return new WaitForSeconds(imgIcon.GetComponent<UITweenScale>().duration * 2);
            imgIcon.GetComponent<UITweenScale>().enabled = false;
            imgIcon.transform.localScale = Vector3.one;

            // AllButton appears only in a ten-draw.
            if (nCount == 10)
            {
                AllButton.SetActive(true);
            }
        }
        else
        {
            AfterAnim_single();
        }

        // The inventory is written only after the whole animation, which is also when Ok becomes
        // interactable.
        ItemToLocalInventory();
    }

    //플래시 번쩍
    IEnumerator FlashBang()
    {
        // Two phases: a 0.05 s rise from the 85% black overlay to white, a 0.125 s hold, then a 1
        // s fade back. ratio grows across each phase and Color.Lerp clamps its t to 1, so each
        // phase reaches its target early: in the rise, at 60% of the time ratio is 1.9 and t is
        // 1.14, already white.
        float timer = 0;
        float mtimer = 0.05f;

        yield return new WaitForSeconds(0.2f);
        bg_get.SetActive(true);
        while (timer < mtimer)
        {
            float ratio = Mathf.Lerp(1, 2.5f, timer / mtimer);
            bg_get.GetComponent<Image>().color = Color.Lerp(new Color(0, 0, 0, 0.85f), Color.white, (timer / mtimer) * ratio);
            yield return null;
            timer += Time.deltaTime;
        }

        yield return new WaitForSeconds(0.125f);
        timer = 0;
        mtimer = 1;
        while (timer < mtimer)
        {
            // In the fade ratio goes from 1 to 2, so t reaches 1 at about 0.62 s and the rest of
            // the second holds the dark color.
            float ratio = Mathf.Lerp(1, 2f, timer / mtimer);
            bg_get.GetComponent<Image>().color = Color.Lerp(Color.white, new Color(0, 0, 0, 0.85f), (timer / mtimer) * ratio);
            yield return null;
            timer += Time.deltaTime;
        }

        // The overlay is reset to its dark color before hiding so the next flash starts from the
        // same value.
        bg_get.GetComponent<Image>().color = new Color(0, 0, 0, 0.85f);
        bg_get.SetActive(false);

    }
    #endregion

    #region 가챠 시스템
    //가챠 시스템 옷
    // _normOrPrim : 0 = normal , 1 = premium
    // _normOrPrim에 따라 확률변경 일반 = normal확룰, 프리미엄 = premium 확률
    public static ObscuredInt LetsGaChaBox_Cloth(int _min, int _max, int _normOrPrim)
    {
        // Normal draws pick among rarities 0 to 3 weighted 80/15/4/1 percent; premium adds rarity
        // 4 and uses 43/40/12/4/1.
        int code = -1;
        //나올 등급 개수
        List<int> rarity = new List<int> { 0, 1, 2, 3 };
        //나올 등급 확률
        List<float> weight = new List<float> { 0.8f, 0.15f, 0.04f, 0.01f };

        if (_normOrPrim == 1)
        {
            rarity = new List<int> { 0, 1, 2, 3, 4 };
            weight = new List<float> { 0.43f, 0.4f, 0.12f, 0.04f, 0.01f };
        }
        // Both lists are sliced identically by GetRange(_min, _max), which takes _max entries
        // starting at _min: premium with _min 1 and _max 3 leaves rarities 1, 2, 3 weighted 0.4,
        // 0.12, 0.04. _min + _max must not exceed 4 for normal or 5 for premium, or GetRange
        // throws.
        int l_checker = ItemStates.Instance.RandomBox(rarity.GetRange(_min, _max).ToArray(),
                                            weight.GetRange(_min, _max).ToArray());
        // The chosen rarity picks which cloth list RandomBox draws from; code stays -1 only if the
        // rarity is outside 0 to 4.
        switch (l_checker)
        {
            case 0:
                code = ItemStates.Instance.RandomBox(ItemList.CommonClothList);
                break;
            case 1:
                code = ItemStates.Instance.RandomBox(ItemList.UnCommonClothList);
                break;
            case 2:
                code = ItemStates.Instance.RandomBox(ItemList.RearClothList);
                break;
            case 3:
                code = ItemStates.Instance.RandomBox(ItemList.UniqueClothList);
                break;
            case 4:
                code = ItemStates.Instance.RandomBox(ItemList.LegendClothList);
                break;
        }

        return code;
    }

    //가챠 시스템 무기
    public static ObscuredInt LetsGaChaBox_Weapon(int _min, int _max, int _normOrPrim)
    {
        // Same rarity tables and slicing as LetsGaChaBox_Cloth, but drawing from the weapon lists.
        int code = -1;
        //나올 등급 개수
        List<int> rarity = new List<int> { 0, 1, 2, 3 };
        //나올 등급 확률
        List<float> weight = new List<float> { 0.8f, 0.15f, 0.04f, 0.01f };

        if (_normOrPrim == 1)
        {
            rarity = new List<int> { 0, 1, 2, 3, 4 };
            weight = new List<float> { 0.43f, 0.4f, 0.12f, 0.04f, 0.01f };
        }
        int l_checker = ItemStates.Instance.RandomBox(rarity.GetRange(_min, _max).ToArray(),
                                                        weight.GetRange(_min, _max).ToArray());
        switch (l_checker)
        {
            case 0:
                code = ItemStates.Instance.RandomBox(ItemList.CommonWeaponList);
                break;
            case 1:
                code = ItemStates.Instance.RandomBox(ItemList.UnCommonWeaponList);
                break;
            case 2:
                code = ItemStates.Instance.RandomBox(ItemList.RearWeaponList);
                break;
            case 3:
                code = ItemStates.Instance.RandomBox(ItemList.UniqueWeaponList);
                break;
            case 4:
                code = ItemStates.Instance.RandomBox(ItemList.LegendWeaponList);
                break;
        }

        return code;
    }
    #endregion

    //확인 눌렀을 때
    public void Ok()
    {
        // Undoes the full-screen Back panel that Show set up for the 999999 case.
        if (nCost == 999999)
        {
            Back.SetActive(false);
            Back.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            Back.transform.localScale = new Vector3(1, 1, 1);
            Back.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
            Back.GetComponent<Image>().color = new Color(0, 0, 0, 1);
        }

        // ResetUI reactivates this object while clearing the cards; the shop's gacha and effect
        // canvases are hidden right after and the current shop page is redrawn.
        ResetUI();

        effect_get.SetActive(false);
        bg_get.SetActive(false);
        for (int i = 0; i < outs.Length; i++)
        {
            outs[i].SetActive(true);
        }

        ShopPopup.instance.GachaCanvas_Main.SetActive(false);
        ShopPopup.instance.EffectCanvas_Main.SetActive(false);
        ShopPopup.instance.OnBtnPage(ShopPopup.instance.nPage);
    }
}
