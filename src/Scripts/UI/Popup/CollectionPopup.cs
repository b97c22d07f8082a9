/*
 * Runs the lobby inventory screen. It lays out a grid of inventory cells and fills it from
 * ItemStates.liInven, filtered by tab and optionally sorted. From that grid the player can equip,
 * sell, upgrade and reroll items, and level up, evolve or reset pets. Most actions edit shared
 * state in AppData and ItemStates, save with AppData.Save, and push the change through
 * ServerlessManager when AppData.eLoginState is above zero. Then they rebuild the view with
 * SelectPage, RefleshContent and RefleshDetail. Handlers act on the grid cell in cursor, and each
 * cell's nIdx must equal its position in ItemStates.liInven.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overrides Show from Popup to pick the first tab, size the avatar viewer and play the opening
/// sound before the base Show runs; Close is inherited and used by OnBtnClose.
/// </summary>
public class CollectionPopup : Popup
{
    /// <summary>
    /// Index of the active tab in Taps: 0 is all items, 1 weapons, 2 cloth, 3 pets and 4 other
    /// items, as mapped in SelectPage. It is also the tab redrawn after most actions.
    /// </summary>
    public int nCursor;
    /// <summary>
    /// 0 while the sort bar is in use, 1 in sell mode; set by the mode buttons, CancelSelect,
    /// SelectPage and the sell callbacks.
    /// </summary>
    public int nSellOrSort;
    /// <summary>
    /// Written by RefleshDetail: 1 when the cursor's cell is the one held in the matching equip
    /// slot, with both product id and inventory index matching, else 0. OnBtnEqOrUnEqInDetail uses
    /// it to choose between equip and unequip.
    /// </summary>
    public int nEqOrUnEq;
    /// <summary>
    /// Index 0 is the selected-tab look and index 1 the unselected look, paired by position with
    /// Taps in SelectPage.
    /// </summary>
    public Sprite[] sprButton;
    public GameObject[] Taps;
    /// <summary>
    /// The grid cell GameObject the handlers act on; its CollectionContent supplies the item code,
    /// type, name and inventory cell. The sell paths set it to null after selling.
    /// </summary>
    public GameObject cursor;
    /// <summary>
    /// Grid cell of the item being upgraded; kept while the upgrade popup is open and cleared by
    /// HideItemUpgradePopup.
    /// </summary>
    public GameObject cursor_UpgradeOri;
    /// <summary>
    /// Grid cell of the chosen upgrade material. RefleshItemUpgradePopup shows the material only
    /// when both this and cell_add are set, and UpgradeSave clears it.
    /// </summary>
    public GameObject cursor_add;
    /// <summary>
    /// The three equip markers are reparented by RefleshContent onto the grid cell that holds the
    /// equipped weapon, cloth or pet.
    /// </summary>
    public GameObject cursor_equip_weapon;
    public GameObject cursor_equip_cloth;
    public GameObject cursor_equip_pet;
    /// <summary>
    /// Inventory cell being upgraded. RefleshInventoryIdx re-points it when the list is renumbered
    /// so it keeps tracking the same entry.
    /// </summary>
    public UserInventory.Inventory.InventoryCell cell_UpgradeOri;
    /// <summary>
    /// Inventory cell consumed as upgrade material. OnBtnItemUpgrade refuses while it is null, and
    /// UpgradeSave and HideItemUpgradePopup clear it.
    /// </summary>
    public UserInventory.Inventory.InventoryCell cell_add;
    /// <summary>
    /// Templates cloned by Awake and ProcAddInven: one line clone for every four cell clones.
    /// </summary>
    public GameObject ori_invencell;
    public GameObject ori_invenline;
    /// <summary>
    /// Scroll content of the grid. Line clones go under its child named lines, and cell clones are
    /// appended as its direct children. The cell code therefore skips child 0 and treats children
    /// from index 1 on as cells.
    /// </summary>
    public GameObject Contents;
    /// <summary>
    /// btnSort is the sort-choice menu toggled by OnBtnSortMode. btm_sort and btm_sell are the two
    /// bottom bars, and each mode change shows one of them and hides the other.
    /// </summary>
    public GameObject btnSort;
    public GameObject btnSell;
    public GameObject btm_sell;
    public GameObject btm_sort;
    public GameObject invenuppanel;
    public GameObject detailpanel;
    public GameObject evolutionpanel;
    public GameObject itemupgradepopup;
    /// <summary>
    /// Holds the petshop_eff particle shared by item upgrade, pet level-up and evolution. Each
    /// coroutine moves the particle to its own position before playing it.
    /// </summary>
    public GameObject EvolutionEffect;
    public GameObject Alram;
    public Sprite sprBasicWeaponSlot;
    public Sprite sprBasicClothSlot;
    public Sprite sprBasicPetSlot;
    public Sprite[] sprEvolutionPopupButton;
    /// <summary>
    /// Index 0 is shown for a failed evolution and index 1 for a success, chosen in
    /// EvolutionUIAnim.
    /// </summary>
    public Sprite[] sprEvolutionResult;
    /// <summary>
    /// Index 0 is an empty gauge segment and index 1 a filled one, used by the pet addon gauges in
    /// RefleshDetail.
    /// </summary>
    public Sprite[] sprGage;
    public Text txtNick;
    public Text txtCoin;
    public Text txtRuby;
    public Text txtAP;
    public Text txtCP;
    public Text txtHP;
    /// <summary>
    /// Shows the summed sell price of the selected cells, written by RefleshGoldFromSelected.
    /// </summary>
    public Text txtSellPrice;
    /// <summary>
    /// Shows the count of the list last drawn, over the inventory capacity.
    /// </summary>
    public Text txtCapacity;
    /// <summary>
    /// Show sizes it 400 high and 400 times the main camera aspect wide, so the render keeps the
    /// screen's proportions.
    /// </summary>
    public RawImage rimgViewer;
    /// <summary>
    /// Equipped-item panels, rebuilt every frame by CheckPlayer from AppData's equip ids and
    /// indices.
    /// </summary>
    public GameObject CurrentWeaponSlot;
    public GameObject CurrentClothSlot;
    public GameObject CurrentPetSlot;
    /// <summary>
    /// Mirrors whether new_post is active in the hierarchy, refreshed every frame by CheckPlayer.
    /// </summary>
    public GameObject here_post;
    public GameObject new_post;
    
    /// <summary>
    /// Tab that was active before the last SelectPage; HideItemUpgradePopup returns to it. It stays
    /// -1 until the first SelectPage.
    /// </summary>
    public int nPrevCursor = -1;
    /// <summary>
    /// True while the upgrade popup is open. RefleshContent then moves cursor onto whichever grid
    /// cell now holds cell_UpgradeOri.
    /// </summary>
    public bool bUpgradeMode = false;
    /// <summary>
    /// True from the upgrade roll in OnBtnItemUpgrade until UpgradeSave has rebuilt the view.
    /// </summary>
    public bool bItemUpgradeProc = false;

    /// <summary>
    /// True while the pet level-up particle plays in ProcLevSpark.
    /// </summary>
    public bool bPetUpgradeProc = false;
    /// <summary>
    /// True from a successful evolution roll until AfterEvolution runs; a failed roll does not set
    /// it.
    /// </summary>
    public bool bPetEvolutionProc = false;

    /// <summary>
    /// One toggle per sort key. Each press flips the flag before sorting, so from 0 the first press
    /// sorts descending and the next ascending.
    /// </summary>
    private int nAsc_level = 0;
    private int nAsc_get = 0;
    private int nAsc_name = 0;
    /// <summary>
    /// Stones needed for one pet level-up, indexed [pet nLevel - 1, nStep]. OnBtnPetLevelUp reads
    /// it only for nLevel 1 to 3 and nStep 1 to 9. Example: nLevel 2 and nStep 3 read row 1, column
    /// 3, which holds 12.
    /// </summary>
    public int[,] nLevelupStoneCosts = new int[3, 10]
    {
        {0, 1, 2, 3, 4, 5, 6, 7, 8, 9},
        {0, 10, 11, 12, 13, 14, 15, 16, 17, 18},
        {0, 19, 20, 21, 22, 23, 24, 25, 26, 27},
    };
    /// <summary>
    /// Evolution stone cost by the pet's current nLevel. Evolution requires nLevel 1 or 2, so level
    /// 1 costs 50, level 2 costs 100, and index 0 is not reached.
    /// </summary>
    public int[] nRevolutionStoneCosts = new int[3] { 0, 50, 100 };
    /// <summary>
    /// Evolution success chance by the same nLevel index. A level 1 pet succeeds when Random.value
    /// is below 0.5, and a level 2 pet when it is below 0.1.
    /// </summary>
    public float[] fRevolutionPercents = new float[3] { 1f, 0.5f, 0.1f };

    /// <summary>
    /// Snapshots of the equipped cells, taken just before a cell is removed from
    /// ItemStates.liInven. RefleshInventoryIdx reads their renumbered nIdx to restore the AppData
    /// equip indices. A snapshot is null for an empty slot, which leaves that index untouched at
    /// -1.
    /// </summary>
    private UserInventory.Inventory.InventoryCell prev_w_cell;
    private UserInventory.Inventory.InventoryCell prev_c_cell;
    private UserInventory.Inventory.InventoryCell prev_p_cell;
    /// <summary>
    /// Cells of the last drawn list that match the equipped slots, found by RefleshContent. When
    /// one is null, that slot's marker is hidden.
    /// </summary>
    private UserInventory.Inventory.InventoryCell equip_weapon = null;
    private UserInventory.Inventory.InventoryCell equip_cloth = null;
    private UserInventory.Inventory.InventoryCell equip_pet = null;

    /// <summary>
    /// The current tab's cells in inventory order. The sort handlers always sort from this list, so
    /// each sort starts from tab order rather than from the previous sort.
    /// </summary>
    public List<UserInventory.Inventory.InventoryCell> liCurrent_type;
    /// <summary>
    /// Result of the last sort; each sort handler replaces it with a new list, and SelectPage
    /// empties it.
    /// </summary>
    public List<UserInventory.Inventory.InventoryCell> liCurrent_sort;
    /// <summary>
    /// Grid cells picked for selling, each with a child named select that shows the highlight.
    /// SellSelected sells them and CancelSelect drops them.
    /// </summary>
    public List<GameObject> liCurrent_selected = new List<GameObject>();

    // 각 아이템 배경의 색깔
    private Color[] colIconBG_Level = new Color[5] // LEVEL -> 0 1 2 3 4
    {
        new Color32(255, 255, 255, 36),
        new Color32(113, 255, 125, 36),
        new Color32(104, 183, 255, 36),
        new Color32(255, 240, 34, 36),
        new Color32(255, 34, 34, 36)
    };

    /// <summary>
    /// Handle of the running CheckPlayer loop, kept so OnEnable can stop it before starting
    /// another.
    /// </summary>
    private Coroutine procCheckPlayer = null;

    /// <summary>
    /// Set to the live popup in Awake.
    /// </summary>
    public static CollectionPopup instance = null;

    /// <summary>
    /// Builds the grid only when the lines container is empty, so a popup that already holds rows
    /// is not filled twice. It then hides every sub-panel and equip marker, resets the evolution
    /// visuals and shows empty equip slots.
    /// </summary>
    private void Awake()
    {
        instance = this;
        if (Contents.transform.Find("lines").childCount == 0)
        {
            // Four cells per line, using integer division. Example: capacity 20 gives 5 lines and
            // 20 cells.
            int line_cnt = (int)AppData.nInventoryCapacity / 4;

            // 29.375 per cell makes 117.5 per line of four. Capacity 20 gives height 587.5,
            // firstline_y 190.75 and firstcell_x 193.75; each later line sits 113.5 lower.
            float height = 29.375f * (int)AppData.nInventoryCapacity;
            float firstline_y = height / 2 - 100 - 3;
            // firstcell_y is used as the x of column 0 and firstcell_x as the y of row 0, as the
            // Vector2 below shows; columns step 113 right and rows step 113 down.
            float firstcell_y = -168.8f;
            float firstcell_x = height / 2 - 100;

            float distline = 113.5f;
            float distx = 113f;
            float disty = 113f;

            Contents.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, height);

            for (int i = 0; i < line_cnt; ++i)
            {
                // Line backgrounds go under lines while cells go directly under Contents, so cell
                // children follow row-major order at child 1 + row * 4 + column.
                GameObject cell_line = GameObject.Instantiate(ori_invenline, Contents.transform.Find("lines"));
                cell_line.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, firstline_y - (distline * i));

                for (int j = 0; j < 4; ++j)
                {
                    GameObject cell = GameObject.Instantiate(ori_invencell, Contents.transform);
                    // Example with capacity 20: row 1, column 2 lands at (-168.8 + 226, 193.75 -
                    // 113), which is (57.2, 80.75).
                    cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(firstcell_y + (distx * j), firstcell_x - (disty * i));
                }
            }
        }

        // Starts in sort mode with the sort menu closed, and every sub-panel and marker hidden.
        btnSort.SetActive(false);
        btm_sort.SetActive(true);
        btm_sell.SetActive(false);
        invenuppanel.SetActive(false);
        detailpanel.SetActive(false);
        evolutionpanel.SetActive(false);
        itemupgradepopup.SetActive(false);

        cursor_equip_weapon.SetActive(false);
        cursor_equip_cloth.SetActive(false);
        cursor_equip_pet.SetActive(false);

        // Returns the evolution popup to the state EvolutionUIAnim animates from: before icon at
        // (0, 16) and opaque white, with the board, result image and fail text hidden.
        GameObject PetEvolutionPopup = evolutionpanel.transform.Find("PetEvolutionPopup").gameObject;
        
        GameObject Before_icon = PetEvolutionPopup.transform.Find("Before").Find("icon").gameObject;

        GameObject board = evolutionpanel.transform.Find("black").gameObject;
        GameObject sucess = board.transform.Find("EvolutionResult").gameObject;
        GameObject fail = board.transform.Find("txtFail").gameObject;

        Before_icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 16);
        Before_icon.GetComponent<Image>().color = Color.white;
        board.SetActive(false);
        sucess.SetActive(false);
        fail.SetActive(false);

        EvolutionEffect.SetActive(false);
        Alram.SetActive(false);

        // Empty slots use id -1, no name, the basic sprite and no inventory cell. CheckPlayer
        // fills them once ShopPopup.instance exists.
        CurrentWeaponSlot.GetComponent<CurrentEquipContent>().Init((int)ItemData.ItemType.Item_Weapon, -1, string.Empty
                                                                    , sprBasicWeaponSlot, null);
        CurrentClothSlot.GetComponent<CurrentEquipContent>().Init((int)ItemData.ItemType.Item_Cloth, -1, string.Empty
                                                                    , sprBasicClothSlot, null);
        CurrentPetSlot.GetComponent<CurrentEquipContent>().Init((int)ItemData.ItemType.Item_Pet, -1, string.Empty
                                                                    , sprBasicPetSlot, null);
    }

    /// <summary>
    /// Marks the lobby as in the collection screen and opens tab 0, before the base Show;
    /// OnBtnClose sets the lobby state back to main.
    /// </summary>
    public override void Show()
    {
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Collection;
        Alram.SetActive(false);

        SelectPage(0);

        // Example: with a camera aspect of about 1.78 the viewer becomes about 711 by 400.
        rimgViewer.GetComponent<RectTransform>().sizeDelta = new Vector2(400f * Camera.main.aspect, 400f);
        
        base.Show();
        GetComponent<CustomSoundSource>().Play(0);
    }

    /// <summary>
    /// Restarts CheckPlayer each time the popup becomes active. Stopping the old handle first keeps
    /// a single loop running.
    /// </summary>
    void OnEnable()
    {
        if (procCheckPlayer != null)
        {
            StopCoroutine(procCheckPlayer);
            procCheckPlayer = null;
        }

        if (procCheckPlayer == null)
        {
            procCheckPlayer = StartCoroutine(CheckPlayer());
        }
    }

    /// <summary>
    /// Per-frame refresh while the popup is enabled. Nick, coins and rubies are written before the
    /// wait, so they update even while ShopPopup.instance is still null. Status and the three slot
    /// panels update only once it exists.
    /// </summary>
    IEnumerator CheckPlayer()
    {
        while (true)
        {
            txtNick.text = string.Format("{0}", AppData.strNickName);
            txtCoin.text = string.Format("{0}", AppData.nCoin);
            txtRuby.text = string.Format("{0}", AppData.nRuby);
            
            here_post.SetActive(new_post.activeInHierarchy);

            yield return new WaitUntil(() => ShopPopup.instance != null);

            GetPlayerStatus();

            // A weapon slot counts as filled only when the id differs from the ItemData.nWeaponID
            // default and an index is set. The index reads ItemStates.liInven directly, so it must
            // be kept in step by RefleshInventoryIdx.
            if (AppData.nWeapon != ItemData.nWeaponID && AppData.nWeapon_Idx != -1)
            {
                CurrentWeaponSlot.GetComponent<CurrentEquipContent>().Init((int)ItemData.ItemType.Item_Weapon, (int)AppData.nWeapon, AppData.GetItemData((int)AppData.nWeapon).strName
                                                                            , sprBasicWeaponSlot, ItemStates.liInven[AppData.nWeapon_Idx]);
            }
            else
            {
                CurrentWeaponSlot.GetComponent<CurrentEquipContent>().Init((int)ItemData.ItemType.Item_Weapon, -1, string.Empty
                                                                            , sprBasicWeaponSlot, null);
            }

            if (AppData.nCloth != ItemData.nClothID && AppData.nCloth_Idx != -1)
            {
                CurrentClothSlot.GetComponent<CurrentEquipContent>().Init((int)ItemData.ItemType.Item_Cloth, (int)AppData.nCloth, AppData.GetItemData((int)AppData.nCloth).strName
                                                                            , sprBasicClothSlot, ItemStates.liInven[AppData.nCloth_Idx]);
            }
            else
            {
                CurrentClothSlot.GetComponent<CurrentEquipContent>().Init((int)ItemData.ItemType.Item_Cloth, -1, string.Empty
                                                                            , sprBasicClothSlot, null);
            }

            // Pets use -1 rather than a default id for an empty slot, matching what OnBtnUnEquip
            // writes.
            if (AppData.nPet != -1 && AppData.nPet_Idx != -1)
            {
                CurrentPetSlot.GetComponent<CurrentEquipContent>().Init((int)ItemData.ItemType.Item_Pet, (int)AppData.nPet, AppData.GetItemData((int)AppData.nPet).strName
                                                                            , sprBasicPetSlot, ItemStates.liInven[AppData.nPet_Idx]);
            }
            else
            {
                CurrentPetSlot.GetComponent<CurrentEquipContent>().Init((int)ItemData.ItemType.Item_Pet, -1, string.Empty
                                                                            , sprBasicPetSlot, null);
            }

            // One pass per frame.
            yield return null;
        }
    }

    public void GetPlayerStatus()
    {
        float fAttack = AppData.fDefaultPlayerAtt;
        float fCritical = AppData.fDefaultPlayerCritical;
        float fMaxHP = AppData.fDefaultPlayerHP;
        object[] _objs = AppData.GetPlayerStatus();
        fAttack = (float)Convert.ToDouble(_objs[0]);
        fCritical = (float)Convert.ToDouble(_objs[1]);
        fMaxHP = (float)Convert.ToDouble(_objs[2]);

        // Example: attack 12.34 shows as the localized label, then 12.3 in green; critical adds a
        // percent sign and HP shows no decimals.
        txtAP.text = string.Format("{0} : <color=#00ff5a>{1:0.0}</color>", LocalizedDiscription.GetDiscript("disc_Attack"), fAttack);
        txtCP.text = string.Format("{0} : <color=#00ff5a>{1:0.0}%</color>", LocalizedDiscription.GetDiscript("disc_Critical"), fCritical);
        txtHP.text = string.Format("{0} : <color=#00ff5a>{1:0}</color>", LocalizedDiscription.GetDiscript("disc_HP"), fMaxHP);
    }

    /// <summary>
    /// Switches to tab _idx: highlights its button, rebuilds liCurrent_type from the whole
    /// inventory or a ViewItems filter, and redraws the grid unsorted. It then returns to sort mode
    /// with the menu closed and records the previous tab in nPrevCursor. Only 0 to 4 select a list.
    /// </summary>
    public void SelectPage(int _idx)
    {
        nPrevCursor = nCursor;
        nCursor = _idx;
        int cnt1 = 0;
        foreach (GameObject tap in Taps)
        {
            // The button at nCursor gets sprButton[0] and every other button sprButton[1].
            tap.GetComponent<Button>().image.overrideSprite = sprButton[cnt1 == nCursor ? 0 : 1];
            ++cnt1;
        }

        liCurrent_type.Clear();
        liCurrent_sort.Clear();

        List<UserInventory.Inventory.InventoryCell> temp_list = null;

        if (nCursor == 0)
        {
            temp_list = ItemStates.liInven;
        }
        else if (nCursor == 1)
        {
            temp_list = ViewItems(ItemData.ItemType.Item_Weapon);
        }
        else if (nCursor == 2)
        {
            temp_list = ViewItems(ItemData.ItemType.Item_Cloth);
        }
        else if (nCursor == 3)
        {
            temp_list = ViewItems(ItemData.ItemType.Item_Pet);
        }
        else if (nCursor == 4)
        {
            temp_list = ViewItems(ItemData.ItemType.Item_Etc);
        }

        // Copying instead of assigning matters: for tab 0, temp_list is ItemStates.liInven itself,
        // and the Clear at the top of the next call would otherwise empty the inventory.
        for (int i = 0; i < temp_list.Count; ++i)
        {
            liCurrent_type.Add(temp_list[i]);
        }

        // The unsorted list is drawn; an earlier sort is not reapplied.
        RefleshContent(liCurrent_type);

        nSellOrSort = 0;
        btnSort.SetActive(false);
        btm_sort.SetActive(true);
        btm_sell.SetActive(false);
    }

    /// <summary>
    /// Passing true restores the chrome hidden by upgrade mode and resets upgrade state without
    /// reopening the detail panel.
    /// </summary>
    public void OnBtnClose()
    {
        HideItemUpgradePopup(true);
        Close();

        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
    }

    /// <summary>
    /// Toggles only the sort menu; both branches stay in sort mode with the sort bar shown.
    /// </summary>
    public void OnBtnSortMode()
    {
        if (btnSort.activeInHierarchy == false)
        {
            nSellOrSort = 0;
            btnSort.SetActive(true);
            btm_sort.SetActive(true);
            btm_sell.SetActive(false);
        }
        else
        {
            nSellOrSort = 0;
            btnSort.SetActive(false);
            btm_sort.SetActive(true);
            btm_sell.SetActive(false);
        }
    }

    /// <summary>
    /// The first press switches the bottom bar to sell and relabels the button. A press while the
    /// sell bar is already showing asks to sell the selected cells. Ignored while the upgrade popup
    /// is open.
    /// </summary>
    public void OnBtnSellMode()
    {
        if (itemupgradepopup.activeSelf == true)
        {
            return;
        }

        if (btm_sell.activeInHierarchy == false)
        {
            nSellOrSort = 1;

            btnSort.SetActive(false);
            btnSell.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_Sell");
            btm_sort.SetActive(false);
            btm_sell.SetActive(true);
        }
        else
        {
            nSellOrSort = 1;
            SellSelected();
        }
    }

    /// <summary>
    /// Fills the detail panel for the cursor's cell. Weapons and cloth use ItemDetailPopup and pets
    /// use PetDetailPopup; other types hide both and return. Weapons show attack with upgrade
    /// bonus, critical with its range and the reroll cost, and cloth shows HP. Pets show step,
    /// stage stars, addon gauges, skill text and a level-up or evolution button. The equip button
    /// label follows nEqOrUnEq.
    /// </summary>
    public void RefleshDetail()
    {
        if (cursor != null)
        {
            GameObject popup = null;

            GameObject popup_item = detailpanel.transform.Find("ItemDetailPopup").gameObject;
            GameObject popup_pet = detailpanel.transform.Find("PetDetailPopup").gameObject;
            CollectionContent collect = cursor.GetComponent<CollectionContent>();
            UserInventory.Inventory.InventoryCell cell = collect.Cell;
            ItemData data = AppData.GetItemData(collect.nCode);
            // The index lookup relies on nIdx matching the cell's position in ItemStates.liInven,
            // which RefleshInventoryIdx maintains.
            UserInventory.Inventory.InventoryCell org_cell = ItemStates.liInven[cell.nIdx];

            // Both are hidden first so only the one chosen below is visible.
            popup_item.SetActive(false);
            popup_pet.SetActive(false);

            if (data != null &&
                (data.eType == ItemData.ItemType.Item_Weapon ||
                 data.eType == ItemData.ItemType.Item_Cloth))
            {
                popup = popup_item;
            }
            else if (data != null &&
                (data.eType == ItemData.ItemType.Item_Pet))
            {
                popup = popup_pet;
            }

            if (popup == null)
                return;

            popup.SetActive(true);

            // Rarity labels indexed by ItemData.nLevel 0 to 4, in the same order as
            // colIconBG_Level.
            string[] arr_lvls = {
                LocalizedDiscription.GetDiscript("disc_Common"),
                LocalizedDiscription.GetDiscript("disc_UnCommon"),
                LocalizedDiscription.GetDiscript("disc_Rear") ,
                LocalizedDiscription.GetDiscript("disc_Unique"),
                LocalizedDiscription.GetDiscript("disc_Legend")
            };

            GameObject bg = popup.transform.Find("icon_bg").gameObject;
            GameObject icon = bg.transform.Find("icon").gameObject;

            GameObject info = popup.transform.Find("info_bg").gameObject;
            GameObject btn_use = popup.transform.Find("equip").gameObject;

            GameObject btitle = popup.transform.Find("title").gameObject;

            // Icons are looked up in ShopPopup.instance.itemicons by the sprite name icon_ plus
            // the item's strName; List.Find returns null when none matches.
            icon.GetComponent<Image>().overrideSprite = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals(string.Format("icon_{0}", data.strName)));

            if (data != null &&
                (data.eType == ItemData.ItemType.Item_Weapon ||
                 data.eType == ItemData.ItemType.Item_Cloth))
            {
                GameObject item_upgrade = bg.transform.Find("Text").gameObject;
                GameObject item_level = bg.transform.Find("itemlev").gameObject;

                GameObject popup_item_root = info.transform.Find("item").gameObject;
                popup_item_root.SetActive(true);

                // Example: a weapon upgraded twice shows +2 followed by its localized name.
                item_upgrade.GetComponent<Text>().text = string.Format("+{0} {1}", org_cell.Upgrade, LocalizedDiscription.GetDiscript(string.Format("disc_{0}", data.strName)));
                item_level.GetComponent<Text>().text = string.Format("{0}", arr_lvls[(int)data.nLevel]);

                GameObject ability = popup_item_root.transform.Find("status").gameObject;
                GameObject recriticalbtnroot = popup_item_root.transform.Find("recri").gameObject;

                bg.GetComponent<Image>().color = colIconBG_Level[(int)data.nLevel];

                btitle.GetComponent<Text>().text = LocalizedDiscription.GetDiscript("disc_ItemDetail_Title");

                nEqOrUnEq = 0;
                ability.GetComponent<Text>().text = string.Empty;
                if (data.eType == ItemData.ItemType.Item_Weapon)
                {
                    // Reroll ruby cost by item level 0 to 4. ResetWeaponCritical charges from its
                    // own copy of this table, so the shown and charged costs match only while both
                    // stay equal.
                    int[] costs = new int[5] { 4, 9, 15, 22, 30 };

                    recriticalbtnroot.SetActive(true);
                    recriticalbtnroot.transform.Find("Image").Find("Text").gameObject.GetComponent<Text>().text = string.Format("{0:0}", costs[(int)data.nLevel]);

                    // Base attack, then in brackets the bonus AppData.GetWeaponUpgradeAttack gives
                    // for this level and upgrade count.
                    ability.GetComponent<Text>().text += string.Format("{0} : {1:0.0} (+{2:0.0})\n", LocalizedDiscription.GetDiscript("disc_Attack"), data.fAttack, AppData.GetWeaponUpgradeAttack((int)data.nLevel, org_cell.Upgrade));
                    // The current rolled critical, then the minimum to maximum a weapon of this
                    // level can roll.
                    ability.GetComponent<Text>().text += string.Format("{0} : {1:0.0}% <color=#ffffff99>({2:0.0}% ~ {3:0.0}%)</color>", LocalizedDiscription.GetDiscript("disc_Critical"), org_cell.Critical, AppData.GetWeaponMinCritical((int)data.nLevel), AppData.GetWeaponMaxCritical((int)data.nLevel));

                    // Counts as equipped only when both the product id and the inventory index
                    // match, since several cells can share one product id.
                    if (data.nProductID == AppData.nWeapon && org_cell.nIdx == AppData.nWeapon_Idx)
                        nEqOrUnEq = 1;
                }
                else if (data.eType == ItemData.ItemType.Item_Cloth)
                {
                    recriticalbtnroot.SetActive(false);
                    ability.GetComponent<Text>().text += string.Format("{0} : {1:0} (+{2:0})\n", LocalizedDiscription.GetDiscript("disc_HP"), data.fMaxHP, AppData.GetClothUpgardeHP((int)data.nLevel, org_cell.Upgrade));

                    if (data.nProductID == AppData.nCloth && org_cell.nIdx == AppData.nCloth_Idx)
                        nEqOrUnEq = 1;
                }

                btn_use.GetComponentInChildren<Text>().text = (nEqOrUnEq == 0) ? LocalizedDiscription.GetDiscript("disc_Equip") : LocalizedDiscription.GetDiscript("disc_UnEquip");
            }
            else if (data != null &&
                (data.eType == ItemData.ItemType.Item_Pet))
            {
                GameObject popup_item_root = info.transform.Find("pet").gameObject;
                popup_item_root.SetActive(true);

                GameObject ability = popup_item_root.transform.Find("status").gameObject;
                GameObject info_pet = popup.transform.Find("petmode").gameObject;

                if (data.eType == ItemData.ItemType.Item_Pet)
                {
                    btitle.GetComponent<Text>().text = LocalizedDiscription.GetDiscript("disc_PetDetail_Title");

                    nEqOrUnEq = 0;
                    
                    if (data.nProductID == AppData.nPet && org_cell.nIdx == AppData.nPet_Idx)
                        nEqOrUnEq = 1;

                    string id = data.strName;

                    GameObject pet_step = info_pet.transform.Find("step").gameObject;
                    GameObject pet_name = info_pet.transform.Find("what").gameObject;

                    // Pet stats come from AppData.liPets keyed by the item's strName rather than
                    // from the cell, so every cell of one pet kind shows the same values.
                    PetDB.PetDatas.PetData pet_data = AppData.liPets[id];

                    string pet_name_ = LocalizedDiscription.GetDiscript(string.Format("disc_{0}", data.strName));
                    GameObject pet_lev_root = icon.transform.Find("lv").gameObject;
                    GameObject pet_step_root = icon.transform.Find("step").gameObject;
                    GameObject havevalue_root = bg.transform.Find("have").gameObject;
                    GameObject pet_att = popup_item_root.transform.Find("att").gameObject;
                    GameObject pet_aspd = popup_item_root.transform.Find("aspd").gameObject;
                    GameObject pet_cooldown = popup_item_root.transform.Find("cooldown").gameObject;

                    // Cuts the localized name at its first Lv, so that text must contain Lv. The
                    // step is then written back with two digits; for example, step 7 shows Lv.07.
                    pet_name_ = pet_name_.Remove(pet_name_.IndexOf("Lv"));
                    pet_step.GetComponent<Text>().text = string.Format("[{0}]", string.Format(LocalizedDiscription.GetDiscript("disc_Level"), pet_data.nLevel));
                    pet_name.GetComponent<Text>().text = string.Format("{0} Lv.{1:00}", pet_name_, pet_data.nStep);
                    ability.GetComponent<Text>().text = string.Format("{0} : {1} {2:0.0}%\n", LocalizedDiscription.GetDiscript("disc_Pet_BaseAttack"), LocalizedDiscription.GetDiscript("disc_SkillRatio"), pet_data.fNormalRatio * 100);

                    pet_lev_root.GetComponent<Text>().text = string.Format("Lv.{0}", pet_data.nStep);
                    // Stone balance shown beside the icon, read through GetDecrypted.
                    havevalue_root.GetComponent<Text>().text = string.Format("{0:0}", AppData.nRevolutionStone.GetDecrypted());
                    // Three stage stars, of which the first nLevel are shown; level 2 lights two.
                    for (int i = 0; i < 3; ++i)
                    {
                        pet_step_root.transform.GetChild(i).gameObject.SetActive(i < pet_data.nLevel);
                    }
                    // Ten-segment gauge per addon. Segments below the step count use the filled
                    // sprite; for example, nAddAttackStep 4 fills segments 0 to 3.
                    for (int i = 0; i < 10; ++i)
                    {
                        pet_att.transform.GetChild(i).gameObject.GetComponent<Image>().overrideSprite = i < pet_data.nAddAttackStep ? sprGage[1] : sprGage[0];
                        pet_aspd.transform.GetChild(i).gameObject.GetComponent<Image>().overrideSprite = i < pet_data.nAddNormalRatioStep ? sprGage[1] : sprGage[0];
                        pet_cooldown.transform.GetChild(i).gameObject.GetComponent<Image>().overrideSprite = i < pet_data.nAddCooldownStep ? sprGage[1] : sprGage[0];
                    }

                    // Type 1 passes nLevel into the skill description format; other types pass
                    // AppData.GetPetSkillRatio as a percent. An empty skill key gives empty text.
                    if (pet_data.nType != 1)
                    {
                        string ratio_skill = string.IsNullOrEmpty(pet_data.strSkillDst) ? string.Empty : string.Format(LocalizedDiscription.GetDiscript(pet_data.strSkillDst), AppData.GetPetSkillRatio(id) * 100);
                        string content_skill = string.IsNullOrEmpty(pet_data.strSkill) ? string.Empty : LocalizedDiscription.GetDiscript(pet_data.strSkill);

                        ability.GetComponent<Text>().text += string.Format("{0} : {1} {2} ({3} {4:0.0}{5})",
                                                                            LocalizedDiscription.GetDiscript("disc_SkillPopupButton"), content_skill, ratio_skill,
                                                                            LocalizedDiscription.GetDiscript("disc_CoolTime"), AppData.GetPetSkillCooltime(id, false), LocalizedDiscription.GetDiscript("disc_Timer_Second"));
                    }
                    else
                    {
                        string ratio_skill = string.IsNullOrEmpty(pet_data.strSkillDst) ? string.Empty : string.Format(LocalizedDiscription.GetDiscript(pet_data.strSkillDst), pet_data.nLevel);
                        string content_skill = string.IsNullOrEmpty(pet_data.strSkill) ? string.Empty : LocalizedDiscription.GetDiscript(pet_data.strSkill);

                        ability.GetComponent<Text>().text += string.Format("{0} : {1} {2} ({3} {4:0.0}{5})",
                                                                            LocalizedDiscription.GetDiscript("disc_SkillPopupButton"), content_skill, ratio_skill,
                                                                            LocalizedDiscription.GetDiscript("disc_CoolTime"), AppData.GetPetSkillCooltime(id, false), LocalizedDiscription.GetDiscript("disc_Timer_Second"));
                    }

                    GameObject BtnLevelup = info_pet.transform.Find("up").gameObject;
                    GameObject BtnEvolution = info_pet.transform.Find("evolution").gameObject;

                    // Below step 10 the level-up button shows with its cost. At step 10 with level
                    // 1 or 2, evolution shows with its stone cost. Otherwise the Full state shows.
                    if (pet_data.nStep < 10)
                    {
                        BtnLevelup.SetActive(true);
                        BtnEvolution.SetActive(false);

                        // Example: level 1, step 4 shows nLevelupStoneCosts[0, 4], which is 4;
                        // level 3, step 9 shows 27.
                        BtnLevelup.transform.Find("need").gameObject.GetComponent<Text>().text = string.Format("{0}", nLevelupStoneCosts[pet_data.nLevel - 1, pet_data.nStep]);
                    }
                    else if (1 <= pet_data.nLevel && pet_data.nLevel < 3)
                    {
                        BtnLevelup.SetActive(false);
                        BtnEvolution.SetActive(true);
                        BtnEvolution.transform.Find("Text").gameObject.SetActive(true);
                        BtnEvolution.transform.Find("stone").gameObject.SetActive(true);
                        BtnEvolution.transform.Find("need").gameObject.SetActive(true);
                        BtnEvolution.transform.Find("Full").gameObject.SetActive(false);

                        // Level 1 shows 50 and level 2 shows 100.
                        BtnEvolution.transform.Find("need").gameObject.GetComponent<Text>().text = string.Format("{0}", nRevolutionStoneCosts[pet_data.nLevel]);
                    }
                    else
                    {
                        BtnLevelup.SetActive(false);
                        BtnEvolution.SetActive(true);
                        BtnEvolution.transform.Find("Text").gameObject.SetActive(false);
                        BtnEvolution.transform.Find("stone").gameObject.SetActive(false);
                        BtnEvolution.transform.Find("need").gameObject.SetActive(false);
                        BtnEvolution.transform.Find("Full").gameObject.SetActive(true);
                    }

                    // Same condition as the evolution branch, so the Full button at level 3 is
                    // shown but cannot be pressed.
                    BtnEvolution.GetComponent<Button>().interactable = (pet_data.nStep >= 10 && pet_data.nLevel < 3) ? true : false;

                    btn_use.GetComponentInChildren<Text>().text = (nEqOrUnEq == 0) ? LocalizedDiscription.GetDiscript("disc_Equip") : LocalizedDiscription.GetDiscript("disc_UnEquip");
                }
            }
        }
    }

    /// <summary>
    /// Sells one unit of the cursor's cell after a confirmation. The item data and live cell are
    /// captured before the prompt. The callback adds the price, decrements nCount and unequips the
    /// cell if it is the equipped one. At zero it removes the cell and renumbers the inventory.
    /// </summary>
    public void SellInDetail()
    {
        if (cursor != null)
        {
            CollectionContent collect = cursor.GetComponent<CollectionContent>();
            ItemData data = AppData.GetItemData(collect.nCode);
            UserInventory.Inventory.InventoryCell cell = ItemStates.liInven[collect.Cell.nIdx];
            // Saves, returns to sort mode and redraws the current tab; it runs after the inventory
            // edits so removed cells disappear from the grid.
            Action after = () =>
            {
                AppData.Save();
                nSellOrSort = 0;
                btnSort.SetActive(false);
                btm_sort.SetActive(true);
                btm_sell.SetActive(false);

                RefleshGoldFromSelected();
                SelectPage(nCursor);
            };
            // The prompt shows the price with a plus sign, followed by the coin word.
            MessagePopup.instance.ShowMsg(string.Format("{0} +{1}{2}", LocalizedDiscription.GetDiscript("disc_Sell_Ask"), data.nPrice, LocalizedDiscription.GetDiscript("disc_Coin")), () =>
            {
                if (data != null && cell != null)
                {
                    AppData.nCoin += data.nPrice;
                    cell.nCount -= 1;

                    // OnBtnUnEquip reads cursor, so it must run before cursor is cleared; it
                    // changes nothing unless this cell is in an equip slot.
                    OnBtnUnEquip();
                    cursor = null;

                    if (cell.nCount <= 0)
                    {
                        // Snapshot the equipped cells before removal: Remove shifts later cells
                        // down, so the old indices would then name the wrong cells.
                        // RefleshInventoryIdx reads the snapshots' new nIdx afterwards.
                        prev_w_cell = AppData.nWeapon_Idx != -1 ? ItemStates.liInven[AppData.nWeapon_Idx] : null;
                        prev_c_cell = AppData.nCloth_Idx != -1 ? ItemStates.liInven[AppData.nCloth_Idx] : null;
                        prev_p_cell = AppData.nPet_Idx != -1 ? ItemStates.liInven[AppData.nPet_Idx] : null;

                        ItemStates.liInven.Remove(cell);

                        // The item's owned state drops to 0 only when no other cell with the same
                        // product id remains.
                        if (ItemStates.liInven.Find(c => c.nID == cell.nID) == null)
                        {
                            AppData.SetItemState(data.strName, 0);
                        }

                        RefleshInventoryIdx();
                    }
                }

                // The server copy is deleted when the count reached zero, otherwise updated with
                // the lower count.
                if (AppData.eLoginState > 0)
                {
                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    if (cell.nCount <= 0)
                        ServerlessManager.Instance.Delete_In_Server_UserInventoryCell(cell, null, null);
                    else
                        ServerlessManager.Instance.Update_To_Server_UserInventoryCell(cell, null, null);
                }

                // after() redraws first, then the detail panel closes.
                after();
                CloseItemDetailPanel();
            }, null);
        }
    }
    /// <summary>
    /// Asks once, then sells one unit of each cell in liCurrent_selected in order, repeating the
    /// unequip, removal and renumbering steps of SellInDetail for each. When logged in the server
    /// inventory is deleted through Delete_In_Server_UserInventory. The inventory binary is then
    /// saved and the view redrawn. Cancelling runs CancelSelect instead.
    /// </summary>
    public void SellSelected()
    {
        MessagePopup.instance.ShowMsg(
            LocalizedDiscription.GetDiscript("disc_SelectedSell_Ask"),
            () =>
            {
                for (int i = 0; i < liCurrent_selected.Count; ++i)
                {
                    GameObject item = liCurrent_selected[i];
                    if (item != null)
                    {
                        CollectionContent collect = item.GetComponent<CollectionContent>();
                        ItemData data = AppData.GetItemData(collect.nCode);
                        // Looked up on every pass by the current nIdx. RefleshInventoryIdx
                        // rewrites nIdx on the shared cell objects after each removal, so later
                        // entries still resolve to their own cell.
                        UserInventory.Inventory.InventoryCell cell = ItemStates.liInven[collect.Cell.nIdx];
                        if (data != null && cell != null)
                        {
                            AppData.nCoin += data.nPrice;
                            cell.nCount -= 1;

                            if (data.eType == ItemData.ItemType.Item_Weapon)
                            {
                                // Pointing cursor at this cell lets OnBtnUnEquip act on it;
                                // OnBtnUnEquip also runs RefleshDetail.
                                if (cell.nID == AppData.nWeapon && cell.nIdx == AppData.nWeapon_Idx)
                                {
                                    cursor = item;
                                    OnBtnUnEquip();
                                }
                            }
                            else if (data.eType == ItemData.ItemType.Item_Cloth)
                            {
                                if (cell.nID == AppData.nCloth && cell.nIdx == AppData.nCloth_Idx)
                                {
                                    cursor = item;
                                    OnBtnUnEquip();
                                }
                            }
                            else if (data.eType == ItemData.ItemType.Item_Pet)
                            {
                                if (cell.nID == AppData.nPet && cell.nIdx == AppData.nPet_Idx)
                                {
                                    cursor = item;
                                    OnBtnUnEquip();
                                }
                            }

                            if (cell.nCount <= 0)
                            {
                                // Same snapshot-before-remove order as in SellInDetail, repeated
                                // for each removal.
                                prev_w_cell = AppData.nWeapon_Idx != -1 ? ItemStates.liInven[AppData.nWeapon_Idx] : null;
                                prev_c_cell = AppData.nCloth_Idx != -1 ? ItemStates.liInven[AppData.nCloth_Idx] : null;
                                prev_p_cell = AppData.nPet_Idx != -1 ? ItemStates.liInven[AppData.nPet_Idx] : null;

                                ItemStates.liInven.Remove(cell);

                                if (ItemStates.liInven.Find(c => c.nID == cell.nID) == null)
                                {
                                    AppData.SetItemState(data.strName, 0);
                                }

                                RefleshInventoryIdx();
                            }
                        }

                        // Clears the highlight on the grid cell whether or not the sale happened.
                        item.transform.Find("select").gameObject.SetActive(false);
                    }
                }
                Action after = () =>
                {
                    // nSellOrSort stays 1 while the bars return to sort, and the button is
                    // relabelled for a new selection.
                    nSellOrSort = 1;
                    btnSort.SetActive(false);
                    btnSell.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_SelectSell");
                    btm_sort.SetActive(true);
                    btm_sell.SetActive(false);
                    AppData.Save();

                    RefleshGoldFromSelected();
                    SelectPage(nCursor);
                };
                // liCurrent_selected is emptied before after() runs, so RefleshGoldFromSelected
                // writes a zero total.
                cursor = null;
                liCurrent_selected.Clear();
                if (AppData.eLoginState > 0)
                {
                    ServerlessManager.Instance.Delete_In_Server_UserInventory(null, null);
                }
                // Writes the inventory binary before after() saves AppData and redraws.
                AppData.UserInventoryCtrl.SaveInventory_Bin();
                after();
            },
            CancelSelect);
    }

    /// <summary>
    /// Sums nPrice over selected cells whose code still has item data. Example: two cells priced 30
    /// and 45 give + 75 followed by the coin word.
    /// </summary>
    public void RefleshGoldFromSelected()
    {
        int cnt = 0;
        for (int i = 0; i < liCurrent_selected.Count; ++i)
        {
            GameObject item = liCurrent_selected[i];
            if (item != null)
            {
                CollectionContent collect = item.GetComponent<CollectionContent>();
                ItemData data = AppData.GetItemData(collect.nCode);
                if (data != null)
                {
                    cnt += data.nPrice;
                }
            }
        }

        txtSellPrice.text = string.Format("+ {0}{1}", cnt, LocalizedDiscription.GetDiscript("disc_Coin"));
    }

    /// <summary>
    /// Removes the highlight from every selected cell, empties the selection, zeroes the shown
    /// price and returns to sort mode. Ignored while the upgrade popup is open.
    /// </summary>
    public void CancelSelect()
    {
        if (itemupgradepopup.activeSelf == true)
        {
            return;
        }

        for (int i = 0; i < liCurrent_selected.Count; ++i)
        {
            liCurrent_selected[i].transform.Find("select").gameObject.SetActive(false);
        }

        liCurrent_selected.Clear();
        RefleshGoldFromSelected();

        nSellOrSort = 0;
        btnSort.SetActive(false);
        btm_sort.SetActive(true);
        btm_sell.SetActive(false);

        btnSell.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_SelectSell");
    }

    /// <summary>
    /// Flips nAsc_level, then sorts liCurrent_type by item level, with 0 meaning ascending and 1
    /// descending. It draws the result and closes the sort menu, and is ignored during an upgrade.
    /// </summary>
    public void OnBtnSort_Level()
    {
        if (itemupgradepopup.activeSelf == true)
        {
            return;
        }

        if (nAsc_level == 0)
        {
            nAsc_level = 1;
        }
        else
        {
            nAsc_level = 0;
        }

        if (liCurrent_type != null)
        {
            if (nAsc_level == 0)
            {
                liCurrent_sort = GetSortByLevel_Ascending(liCurrent_type);
            }
            else
            {
                liCurrent_sort = GetSortByLevel_Descending(liCurrent_type);
            }
        }

        RefleshContent(liCurrent_sort);
        btnSort.SetActive(false);
    }
    /// <summary>
    /// Same toggle pattern, sorting by acquisition time. Each dtGet string is parsed with
    /// DateTime.Parse in the current culture, so every cell's value must parse or the sort throws.
    /// </summary>
    public void OnBtnSort_Get()
    {
        if (itemupgradepopup.activeSelf == true)
        {
            return;
        }

        if (nAsc_get == 0)
        {
            nAsc_get = 1;
        }
        else
        {
            nAsc_get = 0;
        }

        if (liCurrent_type != null)
        {
            if (nAsc_get == 0)
            {
                liCurrent_sort = GetSortByGetDate_Ascending(liCurrent_type);
            }
            else
            {
                liCurrent_sort = GetSortByGetDate_Descending(liCurrent_type);
            }
        }

        RefleshContent(liCurrent_sort);
        btnSort.SetActive(false);
    }
    /// <summary>
    /// Same toggle pattern, sorting by strName, the item key rather than the localized name, with
    /// the default string comparer.
    /// </summary>
    public void OnBtnSort_Name()
    {
        if (itemupgradepopup.activeSelf == true)
        {
            return;
        }

        if (nAsc_name == 0)
        {
            nAsc_name = 1;
        }
        else
        {
            nAsc_name = 0;
        }

        if (liCurrent_type != null)
        {
            if (nAsc_name == 0)
            {
                liCurrent_sort = GetSortByName_Ascending(liCurrent_type);
            }
            else
            {
                liCurrent_sort = GetSortByName_Descending(liCurrent_type);
            }
        }

        RefleshContent(liCurrent_sort);
        btnSort.SetActive(false);
    }

    /// <summary>
    /// Opening the capacity panel is blocked while the upgrade popup is open.
    /// </summary>
    public void OnBtnInvenUpPanel()
    {
        if (itemupgradepopup.activeSelf == true)
        {
            return;
        }

        invenuppanel.SetActive(true);
    }
    public void OnBtnItemDetailPanel()
    {
        detailpanel.SetActive(true);
        RefleshDetail();
    }

    public void CloseInvenUpPanel()
    {
        invenuppanel.SetActive(false);
    }
    public void CloseItemDetailPanel()
    {
        detailpanel.SetActive(false);
    }

    /// <summary>
    /// Filters the whole inventory by item type, keeping list order. eType is read straight from
    /// AppData.GetItemData, so every cell id must have item data.
    /// </summary>
    public List<UserInventory.Inventory.InventoryCell> ViewItems(ItemData.ItemType _type)
    {
        IEnumerable<UserInventory.Inventory.InventoryCell> query = ItemStates.liInven.Where(item => AppData.GetItemData(item.nID).eType == _type);
        return query.ToList();
    }

    /// <summary>
    /// Upgrade material candidates: cells of _list with the same item level as _selected, excluding
    /// _selected and any cell in an equip slot. Example: for a level 2 sword at index 5 with the
    /// weapon slot at index 3, other level 2 cells stay and indices 5 and 3 drop out.
    /// </summary>
    public List<UserInventory.Inventory.InventoryCell> GetItems_SelectedLevels(List<UserInventory.Inventory.InventoryCell> _list, UserInventory.Inventory.InventoryCell _selected)
    {
        IEnumerable<UserInventory.Inventory.InventoryCell> query = _list.Where(item => (int)AppData.GetItemData(item.nID).nLevel == (int)AppData.GetItemData(_selected.nID).nLevel &&
                                                                                            item.nIdx != _selected.nIdx &&
                                                                                            item.nIdx != (int)AppData.nWeapon_Idx &&
                                                                                            item.nIdx != (int)AppData.nCloth_Idx &&
                                                                                            item.nIdx != (int)AppData.nPet_Idx);
        return query.ToList();
    }

    /// <summary>
    /// Name sorts use the item key strName; LINQ OrderBy is stable, so equal names keep the input
    /// order.
    /// </summary>
    public List<UserInventory.Inventory.InventoryCell> GetSortByName_Ascending(List<UserInventory.Inventory.InventoryCell> _list)
    {
        IOrderedEnumerable<UserInventory.Inventory.InventoryCell> query = _list.OrderBy((UserInventory.Inventory.InventoryCell item) => { return AppData.GetItemData(item.nID).strName; }); // 오름차순

        return query.ToList();
    }

    public List<UserInventory.Inventory.InventoryCell> GetSortByName_Descending(List<UserInventory.Inventory.InventoryCell> _list)
    {
        IOrderedEnumerable<UserInventory.Inventory.InventoryCell> query = _list.OrderByDescending((UserInventory.Inventory.InventoryCell item) => { return AppData.GetItemData(item.nID).strName; }); // 내림차순

        return query.ToList();
    }

    /// <summary>
    /// Both date sorts parse dtGet on every comparison key, so one unparsable value fails the whole
    /// sort.
    /// </summary>
    public List<UserInventory.Inventory.InventoryCell> GetSortByGetDate_Ascending(List<UserInventory.Inventory.InventoryCell> _list)
    {
        IOrderedEnumerable<UserInventory.Inventory.InventoryCell> query = _list.OrderBy((UserInventory.Inventory.InventoryCell item) => { return DateTime.Parse(item.dtGet); }); // 오름차순

        return query.ToList();
    }

    public List<UserInventory.Inventory.InventoryCell> GetSortByGetDate_Descending(List<UserInventory.Inventory.InventoryCell> _list)
    {
        IOrderedEnumerable<UserInventory.Inventory.InventoryCell> query = _list.OrderByDescending((UserInventory.Inventory.InventoryCell item) => { return DateTime.Parse(item.dtGet); }); // 내림차순

        return query.ToList();
    }
    /// <summary>
    /// Level sorts on nLevel; ties keep input order because LINQ ordering is stable.
    /// </summary>
    public List<UserInventory.Inventory.InventoryCell> GetSortByLevel_Ascending(List<UserInventory.Inventory.InventoryCell> _list)
    {
        IOrderedEnumerable<UserInventory.Inventory.InventoryCell> query = _list.OrderBy((UserInventory.Inventory.InventoryCell item) => { return AppData.GetItemData(item.nID).nLevel; }); // 오름차순

        return query.ToList();
    }

    public List<UserInventory.Inventory.InventoryCell> GetSortByLevel_Descending(List<UserInventory.Inventory.InventoryCell> _list)
    {
        IOrderedEnumerable<UserInventory.Inventory.InventoryCell> query = _list.OrderByDescending((UserInventory.Inventory.InventoryCell item) => { return AppData.GetItemData(item.nID).nLevel; }); // 내림차순

        return query.ToList();
    }

    /// <summary>
    /// Binds _items to the grid in order: child i shows item i - 1, and cells past the end are
    /// cleared. Only items whose AppData.GetItemState is 1 get their code and cell bound.
    /// Afterwards each equip marker is moved to the first cell holding that equipped item, and the
    /// avatar viewer and the capacity text are updated.
    /// </summary>
    public void RefleshContent(List<UserInventory.Inventory.InventoryCell> _items)
    {
        // Scrolls back to the top of the grid.
        Contents.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        List<UserInventory.Inventory.InventoryCell> liUse_items = _items;
        GameObject wi = null, ci = null, pi = null;

        for (int i = 1; i < Contents.transform.childCount; ++i)
        {
            GameObject cell = Contents.transform.GetChild(i).gameObject;

            if (i - 1 < liUse_items.Count)
            {
                if (cell.GetComponent<CollectionContent>())
                {
                    UserInventory.Inventory.InventoryCell item = liUse_items[i - 1];
                    ItemData data = AppData.GetItemData(item.nID);

                    // Reset before binding so a cell whose item fails the checks below does not
                    // keep pointing at its previous item.
                    cell.GetComponent<CollectionContent>().nCode = -1;
                    cell.GetComponent<CollectionContent>().Cell = null;

                    if (data != null)
                    {
                        string name = data.strName;
                        int state = AppData.GetItemState(name);

                        if (state == 1)
                        {
                            cell.GetComponent<CollectionContent>().nType = (int)data.eType;
                            cell.GetComponent<CollectionContent>().nCode = item.nID;
                            cell.GetComponent<CollectionContent>().strName = name;
                            cell.GetComponent<CollectionContent>().Cell = item;

                            // Filtering can move the upgraded item to another child, so in upgrade
                            // mode cursor follows the cell that now holds it.
                            if (bUpgradeMode == true &&
                                cell_UpgradeOri != null && cell_UpgradeOri.nIdx == item.nIdx)
                            {
                                cursor = cell;
                            }

                            // The first cell matching both the product id and the nIdx of a slot
                            // gets the marker. wi, ci and pi stay null when the equipped item is
                            // not bound on screen.
                            if (data.eType == ItemData.ItemType.Item_Weapon && wi == null && data.nProductID == AppData.nWeapon && item.nIdx == AppData.nWeapon_Idx)
                            {
                                wi = cell;
                            }
                            else if (data.eType == ItemData.ItemType.Item_Cloth && ci == null && data.nProductID == AppData.nCloth && item.nIdx == AppData.nCloth_Idx)
                            {
                                ci = cell;
                            }
                            else if (data.eType == ItemData.ItemType.Item_Pet && pi == null && data.nProductID == AppData.nPet && item.nIdx == AppData.nPet_Idx)
                            {
                                pi = cell;
                            }
                        }
                    }

                    cell.GetComponent<CollectionContent>().Init();
                }
            }
            else
            {
                if (cell.GetComponent<CollectionContent>())
                {
                    cell.GetComponent<CollectionContent>().nType = 0;
                    cell.GetComponent<CollectionContent>().nCode = -1;
                    cell.GetComponent<CollectionContent>().strName = string.Empty;
                    cell.GetComponent<CollectionContent>().Cell = null;

                    cell.GetComponent<CollectionContent>().Init();
                }
            }
        }

        // Searches the whole list passed in, so the equip_ fields can be set even when the grid
        // has no cell bound to that item.
        equip_weapon = liUse_items.Find(cell => cell.nID == AppData.nWeapon && cell.nIdx == AppData.nWeapon_Idx);
        equip_cloth = liUse_items.Find(cell => cell.nID == AppData.nCloth && cell.nIdx == AppData.nCloth_Idx);
        equip_pet = liUse_items.Find(cell => cell.nID == AppData.nPet && cell.nIdx == AppData.nPet_Idx);

        // A found cell takes the marker as a child at its centre. The marker is hidden only when
        // the equipped item is missing from _items entirely.
        if (cursor_equip_weapon != null && wi != null)
        {
            cursor_equip_weapon.transform.SetParent(wi.transform);
            cursor_equip_weapon.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            cursor_equip_weapon.SetActive(true);
        }
        else if(equip_weapon == null)
        {
            cursor_equip_weapon.SetActive(false);
        }

        if (cursor_equip_cloth != null && ci != null)
        {
            cursor_equip_cloth.transform.SetParent(ci.transform);
            cursor_equip_cloth.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            cursor_equip_cloth.SetActive(true);
        }
        else if (equip_cloth == null)
        {
            cursor_equip_cloth.SetActive(false);
        }

        if (cursor_equip_pet != null && pi != null)
        {
            cursor_equip_pet.transform.SetParent(pi.transform);
            cursor_equip_pet.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            cursor_equip_pet.SetActive(true);
        }
        else if (equip_pet == null)
        {
            cursor_equip_pet.SetActive(false);
        }

        // The avatar viewer follows AppData's equip ids rather than the shown list, so it looks
        // the same on every tab; with no pet data the pet model is removed.
        if (AppData.GetItemData((int)AppData.nCloth) != null)
            PlayerViewerCtrl.Instance.SetThis(AppData.GetItemData((int)AppData.nCloth).strName);
        if (AppData.GetItemData((int)AppData.nWeapon) != null)
            PlayerViewerCtrl.Instance.SetThisWeapon(AppData.GetItemData((int)AppData.nWeapon).strName);
        if (AppData.GetItemData((int)AppData.nPet) != null)
            PlayerViewerCtrl.Instance.SetThisPet(AppData.GetItemData((int)AppData.nPet).strName);
        else if (AppData.GetItemData((int)AppData.nPet) == null)
            PlayerViewerCtrl.Instance.DelThisPet();

        // Counts the list passed in, so a filtered tab shows its own count: 7 weapons in a
        // capacity of 40 read 7 / 40.
        txtCapacity.text = string.Format("{0} / {1}", _items.Count, AppData.nInventoryCapacity);
    }

    public void OnBtnAddInventory()
    {
        ProcAddInven();
    }

    /// <summary>
    /// Renumbers every cell's nIdx to its list position, then restores the equip indices from the
    /// prev_ snapshots. Example: cells A0 B1 C2 D3 with the weapon on D; removing B leaves A C D,
    /// D.nIdx becomes 2 and nWeapon_Idx becomes 2. The snapshots must be taken right before the
    /// removal.
    /// </summary>
    public void RefleshInventoryIdx()
    {
        UserInventory.Inventory.InventoryCell org_cell = cell_UpgradeOri;
        for (int i = 0; i < ItemStates.liInven.Count; ++i)
        {
            int idx = i;
            // cell_UpgradeOri is matched by its old nIdx before the rewrite below, so it keeps
            // pointing at the same entry.
            if (cell_UpgradeOri != null && org_cell != null && ItemStates.liInven[i].nIdx == org_cell.nIdx)
                cell_UpgradeOri = ItemStates.liInven[i];
            // The rewrite comes after the comparison above, which needs the old value.
            ItemStates.liInven[i].nIdx = idx;
        }

        // A null snapshot means that slot was empty, so its index is left alone.
        if (prev_w_cell != null)
        {
            AppData.nWeapon_Idx = prev_w_cell.nIdx;
        }
        if (prev_c_cell != null)
        {
            AppData.nCloth_Idx = prev_c_cell.nIdx;
        }
        if (prev_p_cell != null)
        {
            AppData.nPet_Idx = prev_p_cell.nIdx;
        }
    }

    /// <summary>
    /// Checks for a chosen material and that the target is below AppData.nMaxItemUpgradeCount, asks
    /// for confirmation, then requires both items to share a level. The roll happens here but is
    /// applied only after ItemUpgradeUIAnim hands it to UpgradeSave.
    /// </summary>
    public void OnBtnItemUpgrade()
    {
        if (cell_add == null)
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_NoUpgradeMat_Caution"), null, null, true);
        }
        else if (cell_UpgradeOri.Upgrade < AppData.nMaxItemUpgradeCount)
        {
            if (cursor_add != null)
            {
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ItemUpgarde_Ask"),
                    () =>
                    {
                        if (cell_UpgradeOri != null && cell_add != null)
                        {
                            if ((int)AppData.GetItemData(cell_UpgradeOri.nID).nLevel == (int)AppData.GetItemData(cell_add.nID).nLevel)
                            {
                                float rand = UnityEngine.Random.value;
                                // Success when Random.value is at most AppData.GetUpgradePercent
                                // of the current upgrade count; for example, a percent of 0.3
                                // succeeds on 0.25 and fails on 0.31.
                                bool result = rand <= AppData.GetUpgradePercent(cell_UpgradeOri.Upgrade);

                                // Set before the animation starts and cleared at the end of
                                // UpgradeSave.
                                bItemUpgradeProc = true;

                                StartCoroutine(ItemUpgradeUIAnim(result));
                            }
                            else
                            {
                                // Shown through SecMessagePopup while the MessagePopup that asked
                                // is still in its callback.
                                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ItemUpgrade_Level_Caution"), null, null, true);
                            }
                        }
                    },
                    null);
            }
            else
            {
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_NoUpgradeMat_Caution"), null, null, true);
            }
        }
        else
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_MaxUpgrade_Caution"), null, null, true);
        }
    }

    /// <summary>
    /// Consumes one unit of the material whatever the result, removing it and renumbering at zero,
    /// then applies the upgrade on success. It saves, syncs both cells with the server when logged
    /// in and clears the material. The inventory binary is saved and reloaded a frame apart. The
    /// view then returns to the target's tab, filtered to same-level candidates.
    /// </summary>
    IEnumerator UpgradeSave(bool _result)
    {
        cell_add.nCount -= 1;
        if (cell_add.nCount <= 0)
        {
            // Snapshot before removal for the same reason as in the sell paths.
            prev_w_cell = AppData.nWeapon_Idx != -1 ? ItemStates.liInven[AppData.nWeapon_Idx] : null;
            prev_c_cell = AppData.nCloth_Idx != -1 ? ItemStates.liInven[AppData.nCloth_Idx] : null;
            prev_p_cell = AppData.nPet_Idx != -1 ? ItemStates.liInven[AppData.nPet_Idx] : null;

            ItemStates.liInven.Remove(cell_add);

            if (ItemStates.liInven.Find(c => c.nID == cell_add.nID) == null)
            {
                AppData.SetItemState(AppData.GetItemData(cell_add.nID).strName, 0);
            }
            RefleshInventoryIdx();
            // The material's grid cell loses its highlight only when it was used up.
            cursor_add.transform.Find("select").gameObject.SetActive(false);
        }

        if (_result)
        {
            // ItemUpgrade needs cell_add still set, so it runs before cell_add is cleared below.
            ItemUpgrade();
        }

        AppData.Save();

        if (AppData.eLoginState > 0)
        {
            ServerlessManager.Instance.bUsingCautionPopup = false;
            // A used-up material is deleted on the server, otherwise its lower count is written;
            // the target is updated either way.
            if (cell_add.nCount <= 0)
                ServerlessManager.Instance.Delete_In_Server_UserInventoryCell(cell_add, null, null);
            else
                ServerlessManager.Instance.Update_To_Server_UserInventoryCell(cell_add, null, null);
            ServerlessManager.Instance.Update_To_Server_UserInventoryCell(cell_UpgradeOri, null, null);
        }

        // Cleared so the popup shows no material and the next upgrade needs a new choice.
        cell_add = null;
        cursor_add = null;

        // Saves, then reloads a frame later; both finish before the view below is rebuilt.
        AppData.UserInventoryCtrl.SaveInventory_Bin();
        yield return null;
        AppData.UserInventoryCtrl.LoadInventory_Bin();
        yield return null;

        Action after = () =>
        {
            // SelectPage empties and refills liCurrent_type, so the filter call below sees the
            // fresh tab list.
            if (AppData.GetItemData(cell_UpgradeOri.nID).eType == ItemData.ItemType.Item_Weapon)
            {
                SelectPage(1);
            }
            else if (AppData.GetItemData(cell_UpgradeOri.nID).eType == ItemData.ItemType.Item_Cloth)
            {
                SelectPage(2);
            }

            // Refreshes the popup before the grid so it shows the new upgrade count and chance.
            RefleshItemUpgradePopup();
            RefleshContent(GetItems_SelectedLevels(liCurrent_type, cell_UpgradeOri));

            bItemUpgradeProc = false;
        };

        after();
    }
    /// <summary>
    /// Slides the material icon from (110, 0) to (-220, 0) while fading it to transparent over one
    /// second. It then plays the particle at (-382, 56) for its main duration and starts
    /// UpgradeSave with the roll made earlier.
    /// </summary>
    IEnumerator ItemUpgradeUIAnim(bool _result)
    {
        GameObject bg = itemupgradepopup.transform.Find("listbg").gameObject;
        GameObject curicon = bg.transform.Find("ori").gameObject;
        GameObject addicon = bg.transform.Find("add").Find("icon").gameObject;

        float timer = 0f;
        float mtimer = 1f;

        Vector2 start = new Vector2(110f, 0f);
        Vector2 end = new Vector2(-220f, 0f);

        Color colStart = new Color(1f, 1f, 1f, 1f);
        Color colEnd = new Color(1f, 1f, 1f, 0f);

        // timer grows by frame time after each frame, so the last lerp factor stays below 1;
        // RefleshItemUpgradePopup later puts the icon back to (0, 0) and opaque white.
        while (timer < mtimer)
        {
            addicon.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(start, end, timer / mtimer);
            addicon.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);

            yield return null;

            timer += Time.deltaTime;
        }

        EvolutionEffect.SetActive(true);
        GameObject par = EvolutionEffect.transform.Find("petshop_eff").gameObject;
        par.SetActive(true);
        par.transform.localPosition = new Vector3(-382f, 56f, 0f);
        par.GetComponent<ParticleSystem>().Play();

        // Waits for the particle system's configured main duration rather than for its particles
        // to die out.
        yield return new WaitForSeconds(par.GetComponent<ParticleSystem>().main.duration);

        par.SetActive(false);
        EvolutionEffect.SetActive(false);

        StartCoroutine(UpgradeSave(_result));
    }

    /// <summary>
    /// Adds one upgrade to the target when it is a weapon or cloth and a material is set, then
    /// writes the cell back at its nIdx.
    /// </summary>
    public void ItemUpgrade()
    {
        if (cell_UpgradeOri != null && cell_add != null)
        {
            ItemData.ItemType type = AppData.GetItemData(cell_UpgradeOri.nID).eType;
            if (type == ItemData.ItemType.Item_Weapon || type == ItemData.ItemType.Item_Cloth)
            {
                cell_UpgradeOri.Upgrade = (cell_UpgradeOri.Upgrade) + 1;

                ItemStates.liInven[cell_UpgradeOri.nIdx] = cell_UpgradeOri;
            }
        }
    }

    /// <summary>
    /// Spends 100 rubies to add nOnceAddSizeInventoryCapacity cells if the new capacity stays
    /// within nMaxInventoryCapacity. It clones the extra lines and cells, lays out every line and
    /// cell with the formula from Awake, and redraws the tab. Example: capacity 20 plus 8 becomes
    /// 28, with two new lines, 7 lines in all and height 822.5. A caution shows when rubies or room
    /// run out.
    /// </summary>
    private void ProcAddInven()
    {
        int cost = 100;

        if ((int)AppData.nRuby - cost >= 0)
        {
            // Example: capacity 36, step 8 and maximum 40 give 44, above 40, so the caution shows
            // and no rubies are spent.
            if ((int)AppData.nInventoryCapacity + (int)AppData.nOnceAddSizeInventoryCapacity <= (int)AppData.nMaxInventoryCapacity)
            {
                AppData.nRuby = (int)AppData.nRuby - cost;
                AppData.nInventoryCapacity = (int)AppData.nInventoryCapacity + (int)AppData.nOnceAddSizeInventoryCapacity;

                // Both counts use integer division by four, and the layout loop below positions
                // line_cnt times four cells.
                int add_line_cnt = (int)AppData.nOnceAddSizeInventoryCapacity / 4;
                int line_cnt = (int)AppData.nInventoryCapacity / 4;

                float height = 29.375f * (int)AppData.nInventoryCapacity;
                float firstline_y = height / 2 - 100 - 3;
                float firstcell_y = -168.8f;
                float firstcell_x = height / 2 - 100;

                float distline = 113.5f;
                float distx = 113f;
                float disty = 113f;

                Contents.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, height);

                for (int i = 0; i < add_line_cnt; ++i)
                {
                    GameObject.Instantiate(ori_invenline, Contents.transform.Find("lines"));
                }

                for (int i = 0; i < (int)AppData.nOnceAddSizeInventoryCapacity; ++i)
                {
                    GameObject.Instantiate(ori_invencell, Contents.transform);
                }

                // New clones are appended last, so walking children from index 1 in row-major
                // order positions old and new cells alike.
                int cell_idx = 0;
                for (int i = 0; i < line_cnt; ++i)
                {
                    GameObject cell_line = Contents.transform.Find("lines").GetChild(i).gameObject;
                    cell_line.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, firstline_y - (distline * i));

                    for (int j = 0; j < 4; ++j)
                    {
                        GameObject cell = Contents.transform.GetChild(cell_idx + 1).gameObject;
                        cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(firstcell_y + (distx * j), firstcell_x - (disty * i));
                        ++cell_idx;
                    }
                }

                SelectPage(nCursor);
            }
            else
            {
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AddInven_Caution"), null, null, true);
            }
        }
        else
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), null, null, true);
        }
    }

    /// <summary>
    /// Equips or unequips according to nEqOrUnEq from the last RefleshDetail, then redraws the tab
    /// so the markers move.
    /// </summary>
    public void OnBtnEqOrUnEqInDetail()
    {
        if (nEqOrUnEq == 0)
            OnBtnEquip();
        else
            OnBtnUnEquip();

        SelectPage(nCursor);
    }
    /// <summary>
    /// Clears the equip slot of the cursor's item type only when that slot holds this exact cell
    /// index. Weapon and cloth fall back to ItemData's default ids, and the pet slot goes to -1. It
    /// saves, syncs item slots when logged in, and rebuilds the lobby player or calls
    /// PetBase.CreatePet. It then refreshes the detail panel, and does nothing without a cursor.
    /// </summary>
    public void OnBtnUnEquip()
    {
        if (cursor == null)
        {
            return;
        }

        CollectionContent collect = cursor.GetComponent<CollectionContent>();

        // Found by object name; only the weapon and cloth branches use its RobySceneCtrl.
        GameObject roby = GameObject.Find("RobyScene");

        if (collect != null)
        {
            // The sound plays even when the slot check below changes nothing.
            SoundManager.Instance.Play("sfx_inven_equip_01");

            int itemType = collect.nType;

            if (itemType == (int)ItemData.ItemType.Item_Cloth)
            {
                if (AppData.nCloth != ItemData.nClothID &&
                    AppData.nCloth_Idx == collect.Cell.nIdx)
                {
                    AppData.nCloth = ItemData.nClothID;
                    AppData.nCloth_Idx = -1;
                    AppData.Save();

                    if (AppData.eLoginState > 0)
                    {
                        ServerlessManager.Instance.bUsingCautionPopup = false;
                        ServerlessManager.Instance.Update_To_Server_ItemSlots(null, null);
                    }

                    // The player is deleted and created again so the lobby model picks up the new
                    // equipment.
                    roby.GetComponent<RobySceneCtrl>().DeletePlayer();
                    roby.GetComponent<RobySceneCtrl>().CreatePlayer();
                }
            }
            else if (itemType == (int)ItemData.ItemType.Item_Weapon)
            {
                if (AppData.nWeapon != ItemData.nWeaponID &&
                    AppData.nWeapon_Idx == collect.Cell.nIdx)
                {
                    AppData.nWeapon = ItemData.nWeaponID;
                    AppData.nWeapon_Idx = -1;
                    AppData.Save();

                    if (AppData.eLoginState > 0)
                    {
                        ServerlessManager.Instance.bUsingCautionPopup = false;
                        ServerlessManager.Instance.Update_To_Server_ItemSlots(null, null);
                    }

                    roby.GetComponent<RobySceneCtrl>().DeletePlayer();
                    roby.GetComponent<RobySceneCtrl>().CreatePlayer();
                }
            }
            else if (itemType == (int)ItemData.ItemType.Item_Pet)
            {
                if (AppData.nPet != -1 && AppData.nPet_Idx == collect.Cell.nIdx)
                {
                    AppData.nPet = -1;
                    AppData.nPet_Idx = -1;
                    AppData.Save();

                    if (AppData.eLoginState > 0)
                    {
                        ServerlessManager.Instance.bUsingCautionPopup = false;
                        ServerlessManager.Instance.Update_To_Server_ItemSlots(null, null);
                    }

                    PetBase.CreatePet();
                }
            }

            RefleshDetail();
        }
    }

    /// <summary>
    /// Enters upgrade mode for the cursor's cell when it is below the maximum upgrade count. It
    /// switches to the weapon or cloth tab and shows only same-level, unequipped candidates. It
    /// hides the tab bar, left panel, bottom bar and close button, closes the detail panel and
    /// opens the upgrade popup.
    /// </summary>
    public void ShowItemUpgradePopup()
    {
        if (cursor != null)
        {
            cell_UpgradeOri = cursor.GetComponent<CollectionContent>().Cell;

            if (cell_UpgradeOri != null && cell_UpgradeOri.Upgrade < AppData.nMaxItemUpgradeCount)
            {
                cursor_UpgradeOri = cursor;

                // Set before the redraw below so RefleshContent moves cursor onto the target's
                // cell in the filtered grid.
                bUpgradeMode = true;

                // SelectPage here stores the tab in use into nPrevCursor, which
                // HideItemUpgradePopup later returns to.
                if (AppData.GetItemData(cell_UpgradeOri.nID).eType == ItemData.ItemType.Item_Weapon)
                {
                    SelectPage(1);
                }
                else if (AppData.GetItemData(cell_UpgradeOri.nID).eType == ItemData.ItemType.Item_Cloth)
                {
                    SelectPage(2);
                }

                RefleshContent(GetItems_SelectedLevels(liCurrent_type, cell_UpgradeOri));

                GameObject popup = gameObject;
                popup.transform.Find("tap").gameObject.SetActive(false);
                popup.transform.Find("left").gameObject.SetActive(false);
                popup.transform.Find("bottom").gameObject.SetActive(false);
                popup.transform.Find("close").gameObject.SetActive(false);

                CloseItemDetailPanel();

                itemupgradepopup.SetActive(true);
                RefleshItemUpgradePopup();
            }
        }
    }

    /// <summary>
    /// Shows the target icon with its upgrade count and name, the material icon when one is chosen,
    /// the stat before and after one more upgrade, and the success chance. It warns when the
    /// material carries more upgrades than the target.
    /// </summary>
    public void RefleshItemUpgradePopup()
    {
        UserInventory.Inventory.InventoryCell add_item_cell = null;

        ItemData current_data = null;
        ItemData add_data = null;

        if (cell_UpgradeOri != null && cursor != null)
        {
            current_data = AppData.GetItemData(cell_UpgradeOri.nID);
        }

        if (cell_add != null && cursor_add != null)
        {
            // Read through nIdx, so the material must still be in the inventory at that position.
            add_item_cell = ItemStates.liInven[cell_add.nIdx];
            add_data = AppData.GetItemData(cell_add.nID);
        }

        Sprite curSprite = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals(string.Format("icon_{0}", current_data.strName)));
        Sprite addSprite = null;

        GameObject listbg = itemupgradepopup.transform.Find("listbg").gameObject;
        GameObject ori_item = listbg.transform.Find("ori").gameObject;
        GameObject add_item = listbg.transform.Find("add").Find("icon").gameObject;

        ori_item.GetComponent<Image>().overrideSprite = curSprite;
        ori_item.GetComponentInChildren<Text>().text = string.Format("+{0} {1}", cell_UpgradeOri.Upgrade, LocalizedDiscription.GetDiscript(string.Format("disc_{0}", current_data.strName)));

        // Resets the icon that ItemUpgradeUIAnim moved and faded.
        add_item.SetActive(true);
        add_item.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        add_item.GetComponent<Image>().color = Color.white;

        if (add_item_cell != null)
        {
            addSprite = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals(string.Format("icon_{0}", add_data.strName)));
            add_item.GetComponent<Image>().overrideSprite = addSprite;

            if (cell_UpgradeOri.Upgrade < cell_add.Upgrade)
            {
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ItemUpgrade_Caution2"), null, null, true);
            }
        }
        else
        {
            add_item.SetActive(false);
        }

        Text ori_But = itemupgradepopup.transform.Find("before").gameObject.GetComponent<Text>();
        Text add_But = itemupgradepopup.transform.Find("after").gameObject.GetComponent<Text>();
        Text percent = itemupgradepopup.transform.Find("cautionbg").Find("per").gameObject.GetComponent<Text>();

        if (AppData.GetItemData(cell_UpgradeOri.nID).eType == ItemData.ItemType.Item_Weapon)
        {
            // The after text uses upgrade + 1, the value a success would give.
            ori_But.text = string.Format("{0} : {1:0.0}", LocalizedDiscription.GetDiscript("disc_Attack"), AppData.GetWeaponAttack((int)current_data.nLevel , cell_UpgradeOri.Upgrade));
            add_But.text = string.Format("{0} : {1:0.0}", LocalizedDiscription.GetDiscript("disc_Attack"), AppData.GetWeaponAttack((int)current_data.nLevel, cell_UpgradeOri.Upgrade + 1));
        }
        else if (AppData.GetItemData(cell_UpgradeOri.nID).eType == ItemData.ItemType.Item_Cloth)
        {
            ori_But.text = string.Format("{0} : {1:0.0}", LocalizedDiscription.GetDiscript("disc_HP"), AppData.GetClothHealthPoint((int)current_data.nLevel, cell_UpgradeOri.Upgrade));
            add_But.text = string.Format("{0} : {1:0.0}", LocalizedDiscription.GetDiscript("disc_HP"), AppData.GetClothHealthPoint((int)current_data.nLevel, cell_UpgradeOri.Upgrade + 1));
        }

        // Example: a GetUpgradePercent of 0.45 shows 45.0%.
        percent.text = string.Format("{0} : {1:0.0}%", LocalizedDiscription.GetDiscript("disc_ItemUpgradePercent"), (AppData.GetUpgradePercent(cell_UpgradeOri.Upgrade) * 100));
    }

    /// <summary>
    /// Restores the chrome hidden by ShowItemUpgradePopup, returns to nPrevCursor's tab, reopens
    /// the detail panel unless _close is true, and clears upgrade mode with both cells and cursors.
    /// </summary>
    public void HideItemUpgradePopup(bool _close)
    {
        GameObject popup = gameObject;
        popup.transform.Find("tap").gameObject.SetActive(true);
        popup.transform.Find("left").gameObject.SetActive(true);
        popup.transform.Find("close").gameObject.SetActive(true);
        popup.transform.Find("bottom").gameObject.SetActive(true);

        // SelectPage runs while upgrade mode is still on, so RefleshContent keeps cursor on the
        // target's cell and the reopened detail panel shows that item.
        SelectPage(nPrevCursor);

        if (!_close)
            OnBtnItemDetailPanel();

        itemupgradepopup.SetActive(false);

        bUpgradeMode = false;
        cursor_UpgradeOri = null;
        cursor_add = null;

        cell_add = null;
        cell_UpgradeOri = null;
    }

    /// <summary>
    /// Puts the cursor's cell in the slot for its type when the item's state is 1 and the slot does
    /// not already hold this index; any earlier cell in that slot is replaced. It saves, syncs
    /// slots when logged in, and rebuilds the lobby player or pet as OnBtnUnEquip does. cursor must
    /// be set.
    /// </summary>
    public void OnBtnEquip()
    {
        CollectionContent collect = cursor.GetComponent<CollectionContent>();

        GameObject roby = GameObject.Find("RobyScene");

        if (collect != null)
        {
            int itemType = collect.nType;
            int itemCode = collect.nCode;
            string itemName = collect.strName;

            SoundManager.Instance.Play("sfx_inven_equip_01");

            if (itemType == (int)ItemData.ItemType.Item_Cloth)
            {
                if (AppData.GetItemState(itemName) == 1 && AppData.nCloth_Idx != collect.Cell.nIdx)
                {
                    AppData.nCloth = itemCode;
                    AppData.nCloth_Idx = collect.Cell.nIdx;
                    AppData.Save();

                    if (AppData.eLoginState > 0)
                    {
                        ServerlessManager.Instance.bUsingCautionPopup = false;
                        ServerlessManager.Instance.Update_To_Server_ItemSlots(null, null);
                    }

                    roby.GetComponent<RobySceneCtrl>().DeletePlayer();
                    roby.GetComponent<RobySceneCtrl>().CreatePlayer();
                }
            }
            else if (itemType == (int)ItemData.ItemType.Item_Weapon)
            {
                if (AppData.GetItemState(itemName) == 1 && AppData.nWeapon_Idx != collect.Cell.nIdx)
                {
                    AppData.nWeapon = itemCode;
                    AppData.nWeapon_Idx = collect.Cell.nIdx;
                    AppData.Save();

                    if (AppData.eLoginState > 0)
                    {
                        ServerlessManager.Instance.bUsingCautionPopup = false;
                        ServerlessManager.Instance.Update_To_Server_ItemSlots(null, null);
                    }

                    roby.GetComponent<RobySceneCtrl>().DeletePlayer();
                    roby.GetComponent<RobySceneCtrl>().CreatePlayer();
                }
            }
            else if (itemType == (int)ItemData.ItemType.Item_Pet)
            {
                if (AppData.GetItemState(itemName) == 1 && AppData.nPet_Idx != collect.Cell.nIdx)
                {
                    AppData.nPet = itemCode;
                    AppData.nPet_Idx = collect.Cell.nIdx;
                    AppData.Save();

                    if (AppData.eLoginState > 0)
                    {
                        ServerlessManager.Instance.bUsingCautionPopup = false;
                        ServerlessManager.Instance.Update_To_Server_ItemSlots(null, null);
                    }

                    PetBase.CreatePet();
                }
            }

            RefleshDetail();
        }
    }

    /// <summary>
    /// Raises the cursor pet's nStep by one when it is 1 to 9 and enough stones remain, at a cost
    /// of nLevelupStoneCosts[nLevel - 1, nStep]. Example: level 2, step 9 costs 18; with 20 stones,
    /// 2 remain and the step becomes 10, so RefleshDetail then shows evolution.
    /// </summary>
    public void OnBtnPetLevelUp()
    {
        CollectionContent collect = cursor.GetComponent<CollectionContent>();

        if (collect)
        {
            if (collect.nType == (int)ItemData.ItemType.Item_Pet)
            {
                ItemData data = AppData.GetItemData(collect.nCode);
                if (data != null)
                {
                    PetDB.PetDatas.PetData pet_data = AppData.liPets[data.strName];
                    if (pet_data != null)
                    {
                        if (1 <= pet_data.nStep && pet_data.nStep < 10)
                        {
                            int cost = nLevelupStoneCosts[pet_data.nLevel - 1, pet_data.nStep];
                            // prev is only the would-be balance; stones are taken below after the
                            // check passes.
                            int prev = AppData.nRevolutionStone - cost;
                            if (prev >= 0)
                            {
                                bPetUpgradeProc = true;

                                AppData.nRevolutionStone = AppData.nRevolutionStone - cost;
                                // Min keeps the step at 10, the level-up ceiling.
                                pet_data.nStep = Mathf.Min(pet_data.nStep + 1, 10);

                                // Running total of stones spent on pets; the key must already
                                // exist in ArchiveDatas.dicArchiveParams.
                                ArchiveDatas.dicArchiveParams["usingpetrstone"] += cost;

                                CustomFlagUser.Instance.Counting("pet_levelup");
                                CustomFlagUser.Instance.Counting_Retention("pet_levelup");

                                SoundManager.Instance.Play("sfx_button_upgrade+pet_01");

                                AppData.Save();

                                if (AppData.eLoginState > 0)
                                {
                                    ServerlessManager.Instance.bUsingCautionPopup = false;
                                    ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
                                    ServerlessManager.Instance.bUsingCautionPopup = false;
                                    ServerlessManager.Instance.Update_To_Server_UserPetInfo(data.strName, pet_data, null, null);
                                }

                                // The spark coroutine runs on while the detail panel and grid are
                                // redrawn below.
                                SparkLev();

                                RefleshDetail();
                                SelectPage(nCursor);
                            }
                            else
                            {
                                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_PetStone_Caution"), null, null, true);
                            }
                        }
                    }
                }
            }
        }
    }

    public void SparkLev()
    {
        StartCoroutine(ProcLevSpark());
    }

    /// <summary>
    /// Plays the particle at (-252, -51) for its main duration, then clears bPetUpgradeProc.
    /// </summary>
    IEnumerator ProcLevSpark()
    {
        GameObject detailpopup = detailpanel.transform.Find("PetDetailPopup").gameObject;
        GameObject icon_bg = detailpopup.transform.Find("icon_bg").gameObject;

        EvolutionEffect.SetActive(true);
        GameObject par = EvolutionEffect.transform.Find("petshop_eff").gameObject;
        par.SetActive(true);
        Vector3 vPar = new Vector3(-252f, -51f, 0f);
        par.transform.localPosition = vPar;
        par.GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(par.GetComponent<ParticleSystem>().main.duration);

        par.SetActive(false);
        EvolutionEffect.SetActive(false);

        bPetUpgradeProc = false;
    }

    /// <summary>
    /// Opens the evolution panel for a pet cursor and fills it through RefleshEvolution; other item
    /// types return.
    /// </summary>
    public void OnBtnRevolution()
    {
        CollectionContent collect = cursor.GetComponent<CollectionContent>();

        if (collect)
        {
            if (collect.nType != (int)ItemData.ItemType.Item_Pet)
            {
                return;
            }
        }

        if (AppData.GetItemData(collect.nCode) != null)
        {
            evolutionpanel.SetActive(true);

            RefleshEvolution();
        }
    }

    /// <summary>
    /// Shows the pet beside its evolved form, taken as the item with code + 1, so each stage's code
    /// must directly follow the previous one. Each side lists base attack ratio and skill text. The
    /// arrow shows the success chance and the bottom shows stones over cost. Example: a level 1 pet
    /// with 37 stones shows 50% and 37 / 50.
    /// </summary>
    public void RefleshEvolution()
    {
        CollectionContent collect = cursor.GetComponent<CollectionContent>();

        if (collect)
        {
            if (collect.nType != (int)ItemData.ItemType.Item_Pet)
            {
                return;
            }
        }

        GameObject petincubator = evolutionpanel.transform.Find("PetEvolutionPopup").gameObject;
        GameObject beforePetInfo = petincubator.transform.Find("Before").gameObject;
        GameObject afterPetInfo = petincubator.transform.Find("After").gameObject;

        GameObject Before_name = beforePetInfo.transform.Find("name").gameObject;
        GameObject Before_icon = beforePetInfo.transform.Find("icon").gameObject;
        GameObject Before_discript = beforePetInfo.transform.Find("discript").gameObject;

        GameObject Next_name = afterPetInfo.transform.Find("name").gameObject;
        GameObject Next_icon = afterPetInfo.transform.Find("icon").gameObject;
        GameObject Next_discript = afterPetInfo.transform.Find("discript").gameObject;

        GameObject Popup_discript = petincubator.transform.Find("arrow").Find("Text").gameObject;
        GameObject BottomAlram = petincubator.transform.Find("Bottom").Find("txtStone").gameObject;

        ItemData before_pet_data = AppData.GetItemData(collect.nCode);
        ItemData after_pet_data = AppData.GetItemData(collect.nCode + 1);

        PetDB.PetDatas.PetData before_pet_data_p = AppData.liPets[before_pet_data.strName];
        PetDB.PetDatas.PetData after_pet_data_p = AppData.liPets[after_pet_data.strName];

        GameObject board = evolutionpanel.transform.Find("black").gameObject;
        GameObject sucess = board.transform.Find("EvolutionResult").gameObject;
        GameObject fail = board.transform.Find("txtFail").gameObject;

        // Undoes the slide and fade left by any earlier attempt.
        Before_icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 16);
        Before_icon.GetComponent<Image>().color = Color.white;
        board.SetActive(false);
        sucess.SetActive(false);
        fail.SetActive(false);

        Before_name.GetComponent<Text>().text = LocalizedDiscription.GetDiscript(string.Format("disc_{0}", before_pet_data.strName));
        Next_name.GetComponent<Text>().text = LocalizedDiscription.GetDiscript(string.Format("disc_{0}", after_pet_data.strName));

        Before_icon.GetComponent<Image>().overrideSprite = ShopPopup.instance.itemicons.Find(spr => spr.name.Equals(string.Format("icon_{0}", before_pet_data.strName)));
        Next_icon.GetComponent<Image>().overrideSprite = ShopPopup.instance.itemicons.Find(spr => spr.name.Equals(string.Format("icon_{0}", after_pet_data.strName)));

        Before_discript.GetComponent<Text>().text = string.Format("{0} : {1} {2:0.0}%\n", LocalizedDiscription.GetDiscript("disc_Pet_BaseAttack"), LocalizedDiscription.GetDiscript("disc_SkillRatio"), before_pet_data_p.fNormalRatio * 100);
        Before_discript.GetComponent<Text>().text += string.Format("{0} : {1} ", LocalizedDiscription.GetDiscript("disc_SkillPopupButton"), LocalizedDiscription.GetDiscript(before_pet_data_p.strSkill));
        // Type 1 formats the skill text with nLevel, other types with fSkillRatio as a percent, as
        // in RefleshDetail.
        if (before_pet_data_p.nType != 1)
        {
            Before_discript.GetComponent<Text>().text += string.Format(LocalizedDiscription.GetDiscript(before_pet_data_p.strSkillDst), before_pet_data_p.fSkillRatio * 100);
        }
        else
        {
            Before_discript.GetComponent<Text>().text += string.Format(LocalizedDiscription.GetDiscript(before_pet_data_p.strSkillDst), before_pet_data_p.nLevel);
        }

        Next_discript.GetComponent<Text>().text = string.Format("{0} : {1} {2:0.0}%\n", LocalizedDiscription.GetDiscript("disc_Pet_BaseAttack"), LocalizedDiscription.GetDiscript("disc_SkillRatio"), after_pet_data_p.fNormalRatio * 100);
        Next_discript.GetComponent<Text>().text += string.Format("{0} : {1} ", LocalizedDiscription.GetDiscript("disc_SkillPopupButton"), LocalizedDiscription.GetDiscript(after_pet_data_p.strSkill));
        if (after_pet_data_p.nType != 1)
        {
            Next_discript.GetComponent<Text>().text += string.Format(LocalizedDiscription.GetDiscript(after_pet_data_p.strSkillDst), after_pet_data_p.fSkillRatio * 100);
        }
        else
        {
            Next_discript.GetComponent<Text>().text += string.Format(LocalizedDiscription.GetDiscript(after_pet_data_p.strSkillDst), after_pet_data_p.nLevel);
        }

        Popup_discript.GetComponent<Text>().text = string.Format("{0}\n{1}%", LocalizedDiscription.GetDiscript("disc_PetRevolutionPercent"), fRevolutionPercents[before_pet_data_p.nLevel] * 100);
        BottomAlram.GetComponent<Text>().text = string.Format("{0} / {1}", AppData.nRevolutionStone, nRevolutionStoneCosts[before_pet_data_p.nLevel]);
    }

    public void CloseEvolution()
    {
        evolutionpanel.SetActive(false);
    }

    /// <summary>
    /// Tries to evolve the cursor pet at step 10 and level 1 or 2. Stones are spent before the
    /// roll, so a failure still costs them. On a roll below fRevolutionPercents[nLevel], the next
    /// stage is marked owned and the pet's cell is retyped to the next id. The equip slot follows
    /// it, and the three addon steps carry over. A failed roll only plays the animation.
    /// </summary>
    public void Evolution()
    {
        CollectionContent collect = cursor.GetComponent<CollectionContent>();

        if (collect)
        {
            if (collect.nType != (int)ItemData.ItemType.Item_Pet)
            {
                return;
            }
        }

        ItemData pet_data = AppData.GetItemData(collect.nCode);
        if (pet_data != null)
        {
            PetDB.PetDatas.PetData data = AppData.liPets[pet_data.strName];
            if (data != null && data.nStep >= 10 && 1 <= data.nLevel && data.nLevel < 3)
            {
                int cost = nRevolutionStoneCosts[data.nLevel];
                int prev = AppData.nRevolutionStone - cost;
                float per = fRevolutionPercents[data.nLevel];
                float rand = UnityEngine.Random.value;
                if (prev >= 0)
                {
                    AppData.nRevolutionStone = AppData.nRevolutionStone - cost;

                    ArchiveDatas.dicArchiveParams["usingpetrstone"] += cost;

                    if (rand < per)
                    {
                        bPetEvolutionProc = true;

                        SoundManager.Instance.Play("sfx_reward&achieve_01");

                        string nextname = data.strNext;
                        ItemData next_data = AppData.GetItemData(collect.nCode + 1);

                        AppData.SetItemState(nextname, 1);

                        // Only the first cell with this product id is retyped; List.Find returns
                        // the earliest match in inventory order.
                        UserInventory.Inventory.InventoryCell myPet = ItemStates.liInven.Find(cell => cell.nID == pet_data.nProductID);

                        myPet.nID = next_data.nProductID;

                        // nPet_Idx is left unchanged because the retyped cell keeps its position.
                        if (AppData.nPet == collect.nCode)
                        {
                            AppData.nPet = next_data.nProductID;
                        }

                        PetDB.PetDatas.PetData next = AppData.liPets[nextname];

                        // Addon steps move to the next stage's entry in AppData.liPets; the old
                        // stage's entry keeps its own values.
                        next.nAddAttackStep = data.nAddAttackStep;
                        next.nAddNormalRatioStep = data.nAddNormalRatioStep;
                        next.nAddCooldownStep = data.nAddCooldownStep;

                        AppData.Save();

                        if (AppData.nPet != -1)
                        {
                            PetBase.CreatePet();
                        }

                        CustomFlagUser.Instance.Counting("pet_evolution");
                        CustomFlagUser.Instance.Counting_Retention("pet_evolution");

                        // Counters by the stage before evolving: level 1 reaches phase 2 and level
                        // 2 reaches phase 3.
                        switch (data.nLevel)
                        {
                            case 1:
                                CustomFlagUser.Instance.Counting("gain_pet_phase2");
                                CustomFlagUser.Instance.Counting_Retention("gain_pet_phase2");
                                break;
                            case 2:
                                CustomFlagUser.Instance.Counting("gain_pet_phase3");
                                CustomFlagUser.Instance.Counting_Retention("gain_pet_phase3");
                                break;
                        }

                        if (AppData.eLoginState > 0)
                        {
                            ServerlessManager.Instance.bUsingCautionPopup = false;
                            // The next stage's pet info is inserted on the server rather than
                            // updated.
                            ServerlessManager.Instance.Insert_In_Server_UserPetInfo(data.strNext, AppData.GetPetInfo(data.strNext), null, null);
                            ServerlessManager.Instance.bUsingCautionPopup = false;
                            ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
                            ServerlessManager.Instance.bUsingCautionPopup = false;
                            ServerlessManager.Instance.Update_To_Server_UserInventoryCell(myPet, null, null);
                        }

                        StartCoroutine(EvolutionUIAnim(true));
                    }
                    else
                    {
                        StartCoroutine(EvolutionUIAnim(false));
                    }
                }
                else
                {
                    SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_PetStone_Caution"), null, null, true);
                }
            }
        }
    }

    /// <summary>
    /// Slides the before icon 260 to the right and fades it over one second, then plays the
    /// particle at (135, 45). The board flashes in and out over 0.25 seconds each, then settles at
    /// 30 percent black while the success or fail image fades in. After 1.5 seconds the panel
    /// closes and, a frame later, AfterEvolution runs.
    /// </summary>
    IEnumerator EvolutionUIAnim(bool _result)
    {
        GameObject popup = evolutionpanel.transform.Find("PetEvolutionPopup").gameObject;
        GameObject Before = popup.transform.Find("Before").Find("icon").gameObject;
        GameObject board = evolutionpanel.transform.Find("black").gameObject;
        GameObject result = board.transform.Find("EvolutionResult").gameObject;
        GameObject fail = board.transform.Find("txtFail").gameObject;

        float timer = 0f;
        float mtimer = 1f;

        Vector2 start = new Vector2(0f, 16f);
        Vector2 end = new Vector2(260f, 16f);

        Color colStart = new Color(1f, 1f, 1f, 1f);
        Color colEnd = new Color(1f, 1f, 1f, 0f);

        board.SetActive(false);
        result.SetActive(false);

        while (timer < mtimer)
        {
            Before.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(start, end, timer / mtimer);
            Before.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);

            yield return null;

            timer += Time.deltaTime;
        }

        EvolutionEffect.SetActive(true);
        GameObject par = EvolutionEffect.transform.Find("petshop_eff").gameObject;
        par.SetActive(true);
        par.transform.localPosition = new Vector3(135f, 45f, 0f);
        par.GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(par.GetComponent<ParticleSystem>().main.duration);

        par.SetActive(false);
        EvolutionEffect.SetActive(false);

        timer = 0f;
        mtimer = 0.25f;

        board.SetActive(true);
        result.SetActive(false);

        while (timer < mtimer)
        {
            board.GetComponent<Image>().color = Color.Lerp(colEnd, colStart, timer / mtimer);

            yield return null;

            timer += Time.deltaTime;
        }

        timer = 0f;
        mtimer = 0.25f;

        while (timer < mtimer)
        {
            board.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);

            yield return null;

            timer += Time.deltaTime;
        }

        // The board ends translucent black behind the result, unlike the white the flash used.
        board.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.3f);
        result.SetActive(true);
        fail.SetActive(!_result);
        result.GetComponent<Image>().overrideSprite = (_result == true) ? sprEvolutionResult[1] : sprEvolutionResult[0];
        // Sizing to textureRect shows each result sprite at its own pixel size.
        result.GetComponent<RectTransform>().sizeDelta = result.GetComponent<Image>().overrideSprite.textureRect.size;

        timer = 0f;
        mtimer = 0.25f;

        while (timer < mtimer)
        {
            result.GetComponent<Image>().color = Color.Lerp(colEnd, colStart, timer / mtimer);

            yield return null;

            timer += Time.deltaTime;
        }

        yield return new WaitForSeconds(1.5f);

        CloseEvolution();

        yield return null;

        AfterEvolution();
    }
    /// <summary>
    /// Redraws the tab, then closes and reopens the detail panel so RefleshDetail rebuilds it from
    /// the cell bound to cursor; clears bPetEvolutionProc last.
    /// </summary>
    private void AfterEvolution()
    {
        SelectPage(nCursor);
        CloseItemDetailPanel();
        OnBtnItemDetailPanel();

        bPetEvolutionProc = false;
    }

    /// <summary>
    /// Rerolls the cursor weapon's critical for rubies by item level: 4, 9, 15, 22 or 30 for levels
    /// 0 to 4. The balance is checked before the prompt and charged in its callback. The new value
    /// comes from AppData.SetWeaponCritical for that level, and the detail panel is refreshed.
    /// </summary>
    public void ResetWeaponCritical()
    {
        if (cursor != null)
        {
            CollectionContent collect = cursor.GetComponent<CollectionContent>();
            
            if (collect)
            {
                if (collect.nType == (int)ItemData.ItemType.Item_Weapon)
                {
                    ItemData data = AppData.GetItemData(collect.nCode);
                    int[] cost = new int[] { 4, 9, 15, 22, 30 };
                    int m = (int)AppData.nRuby - cost[(int)data.nLevel];
                    if (m >= 0)
                    {
                        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ReCritical_Ask"), () =>
                        {
                            AppData.nRuby = AppData.nRuby - cost[(int)data.nLevel];
                            // The cell object bound to the grid is changed in place, so the
                            // inventory entry at the same nIdx shows the new value.
                            collect.Cell.Critical = AppData.SetWeaponCritical((int)data.nLevel);
                            AppData.Save();

                            if (AppData.eLoginState > 0)
                            {
                                ServerlessManager.Instance.bUsingCautionPopup = false;
                                ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
                                ServerlessManager.Instance.bUsingCautionPopup = false;
                                ServerlessManager.Instance.Update_To_Server_UserInventoryCell(collect.Cell, null, null);
                            }

                            RefleshDetail();
                        }, null);
                    }
                    else
                    {
                        SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), null, null, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Asks first, then checks and spends 20 stones to reset the cursor pet's addon steps with
    /// AppData.InitPetAddon. It writes the pet data through the PetDB object's Save_Bin, then saves
    /// and syncs. Unlike the weapon reroll, the balance check sits inside the confirmation
    /// callback.
    /// </summary>
    public void ResetAddon()
    {
        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_RePetAddon_Ask"), () =>
        {
            int cost = 20;
            int prev = AppData.nRevolutionStone - cost;

            if (prev >= 0)
            {
                CollectionContent collect = cursor.GetComponent<CollectionContent>();
                if (collect)
                {
                    if (collect.nType == (int)ItemData.ItemType.Item_Pet)
                    {
                        ItemData data = AppData.GetItemData(collect.nCode);
                        if (data != null)
                        {
                            PetDB.PetDatas.PetData pet_data = AppData.liPets[data.strName];
                            if (pet_data != null)
                            {
                                AppData.InitPetAddon(data.strName);

                                // Found by object name, so an object named PetDB with a PetDB
                                // component must exist.
                                PetDB petdb = GameObject.Find("PetDB").GetComponent<PetDB>();

                                petdb.Save_Bin();

                                // Stones are taken after the pet data is written, and both are
                                // saved by AppData.Save below.
                                AppData.nRevolutionStone = AppData.nRevolutionStone - cost;

                                AppData.Save();

                                if (AppData.eLoginState > 0)
                                {
                                    ServerlessManager.Instance.bUsingCautionPopup = false;
                                    ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
                                    ServerlessManager.Instance.bUsingCautionPopup = false;
                                    ServerlessManager.Instance.Update_To_Server_UserPetInfo(data.strName, pet_data, null, null);
                                }

                                RefleshDetail();
                            }
                        }
                    }
                }
            }
            else
            {
                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_PetStone_Caution"), null, null, true);
            }
        }, null);
    }
}
