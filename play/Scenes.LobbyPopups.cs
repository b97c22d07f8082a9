/*
 * Builds the lobby popups that a click opens and binds their buttons either to each popup's own
 * handlers or to the lobby controller. ClickPopups first adds the detail, enhance and evolution
 * parts to the collection popup it finds by name. It then calls each builder, gathers the
 * components they return, and passes each one's object to PopupParts only after all of them are
 * built. The user info builder takes its two buy buttons from the shop popup's ruby rows through
 * the recursive Under search, and CollectionPanels needs the fields and paths that
 * CollectionPopupObj set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.Kit;

namespace Play
{
    public static partial class Scenes
    {
        // ------------------------------------------------------------------------------------------------ roby: menu popups

        /// <summary>
        /// The lobby's popups that only a click opens: the collection's panels (item and pet details, enhance, pet
        /// evolution), the post box, the user info, the upgrades, the skill shop and slots, the settings with the coupon,
        /// the nickname change, the credits, the update check and the internet caution. Built after the collection popup
        /// and the lobby's controller (the skill popups' tutorial marks are its); each new popup gets its unset parts.
        /// </summary>
        static void ClickPopups(GameObject _popups, RobySceneCtrl _roby)
        {
            // Transform.Find with a plain name looks only at the direct children of _popups, so
            // the collection popup must sit there under exactly this name.
            CollectionPanels(_popups.transform.Find("CollectionPopup").GetComponent<CollectionPopup>());

            // Holds every popup this method builds. The collection popup is not added, so
            // PopupParts is not run on it here.
            var made = new List<Component>();
            made.Add(PostBoxPopupObj(_popups));
            made.Add(UserInfoPopupObj(_popups));
            made.Add(UpgradePopupObj(_popups));
            made.AddRange(SkillPopups(_popups, _roby));
            made.Add(SettingPopupObj(_popups, _roby));
            made.AddRange(NicknameChangePopups(_popups));
            made.AddRange(LeavingPopups(_popups));
            // Runs after every builder has finished, so each popup already has its children. The
            // coupon popups are not in this list; they are children of the settings object.
            foreach (Component popup in made)
                PopupParts(popup.gameObject);
        }

        /// <summary>The post box: the list ("contents") and the row prefab (PostContent: body, time left, the receive button,
        /// three present icons with their counts).</summary>
        static PostBoxPopup PostBoxPopupObj(GameObject _popups)
        {
            var post = Popup<PostBoxPopup>(_popups, "PostBoxPopup", null);
            // The list sits inside a scroll object; the field keeps only the inner contents.
            post.contents = Obj("contents", Obj("scroll", post.gameObject));
            Button(post.gameObject, "btnAll", post.OnAllGet);
            Button(post.gameObject, "btnClose", post.Close);

            // Built with no parent, so the row is a template that post.ori keeps through Asset.
            GameObject row = Obj("PostContent");
            row.Comp<Image>();
            var content = row.Comp<PostContent>();
            content.txtBody = Text(row, "txtBody");
            content.txtMax = Text(row, "txtMax");
            // Each row's receive button calls that row's own CheckThis.
            content.btnRecv = Button(row, "btnRecv", content.CheckThis);
            Text(content.btnRecv.gameObject, "Text");
            // Three icon slots, each given an icon image and a count text.
            content.icons = Objs(row, "icon", 3);
            foreach (GameObject ic in content.icons)
            {
                Image(ic, "icon");
                Text(ic, "Text");
            }
            post.ori = Asset(row);
            return post;
        }

        /// <summary>The player's info: nickname, status points and their three steps with "+" buttons, the detail panel
        /// ("txtBody"), PvP tier and record, world-boss rank and trophy; its nickname-change and status-reset buttons are the
        /// shop's ruby rows, which it clicks.</summary>
        static UserInfomationPopup UserInfoPopupObj(GameObject _popups)
        {
            var info = Popup<UserInfomationPopup>(_popups, "UserInfomationPopup", null);
            GameObject go = info.gameObject;
            // Eight tier sprites and five trophy sprites, picked by prefix and count.
            info.sprTier = Sprites("tier_", 8);
            info.sprTro = Sprites("trophy_", 5);

            info.UserStatusPanel = Obj("UserStatusPanel", go);
            info.txtNick = Text(info.UserStatusPanel, "txtNick");
            info.txtHaveSP = Text(info.UserStatusPanel, "txtHaveSP");
            info.txtAP = Text(info.UserStatusPanel, "txtAP");
            info.txtCP = Text(info.UserStatusPanel, "txtCP");
            info.txtHP = Text(info.UserStatusPanel, "txtHP");
            // Each "+" button raises one stat step through its own handler.
            Button(info.UserStatusPanel, "btnUpAP", info.OnUpAPStep);
            Button(info.UserStatusPanel, "btnUpCP", info.OnUpCPStep);
            Button(info.UserStatusPanel, "btnUpHP", info.OnUpHPStep);
            Button(info.UserStatusPanel, "btnDetail", info.OnDetail);
            Button(info.UserStatusPanel, "btnNick", info.OnBtnChangeNick);
            Button(info.UserStatusPanel, "btnReset", info.OnBtnResetStatus);

            info.UserPVPPanel = Obj("UserPVPPanel", go);
            info.txtPVPRP = Text(info.UserPVPPanel, "txtPVPRP");
            info.txtPVPRank = Text(info.UserPVPPanel, "txtPVPRank");
            info.txtTier = Text(info.UserPVPPanel, "txtTier");
            info.txtPVPWins = Text(info.UserPVPPanel, "txtPVPWins");
            info.txtPVPDraw = Text(info.UserPVPPanel, "txtPVPDraw");
            info.txtPVPLoses = Text(info.UserPVPPanel, "txtPVPLoses");
            info.imgPVPTier = Image(info.UserPVPPanel, "imgPVPTier");

            info.UserWBPanel = Obj("UserWBPanel", go);
            info.txtWBRank = Text(info.UserWBPanel, "txtWBRank");
            info.txtWBPercent = Text(info.UserWBPanel, "txtWBPercent");
            info.imgWBTro = Image(info.UserWBPanel, "imgWBTro");

            info.UserInfoDetailPanel = Obj("UserInfoDetailPanel", go);
            Text(info.UserInfoDetailPanel, "txtBody");
            // Two buttons named btnClose sit under different parents: this one hides only the
            // detail panel, and the one on the root closes the whole popup.
            Button(info.UserInfoDetailPanel, "btnClose", info.OffDetail);
            Button(go, "btnClose", info.Close);

            // Searches the whole shop subtree, hidden parts included, so the shop popup must
            // already be built under _popups. Each matching row needs a direct child btnBuy with a
            // Button. If two rows share a type, the later one in the search wins; a type with no
            // row leaves its field unchanged.
            foreach (ShopRubyContent row in Under<ShopRubyContent>(_popups.transform.Find("ShopPopup")))
            {
                if (row.nType == ItemData.nNickname)
                    info.btnChangeNick = row.transform.Find("btnBuy").GetComponent<Button>();
                else if (row.nType == ItemData.nStatusPointID)
                    info.btnResetStat = row.transform.Find("btnBuy").GetComponent<Button>();
            }
            return info;
        }

        /// <summary>The character upgrades: one UpgradeButton per step that AppData.dicSteps keeps (its step, its price, the
        /// "+" button).</summary>
        static UpgradePopup UpgradePopupObj(GameObject _popups)
        {
            var up = Popup<UpgradePopup>(_popups, "UpgradePopup", null);
            // Each name is both the object's name and the button's strStep. btns keeps this order,
            // so btns[3] is GoldStep.
            string[] steps = { "RunSpeedStep", "MPRetentionStep", "BlinkCoolStep", "GoldStep", "RangeStep", "HPPotionStep", "ReloadStep" };
            up.btns = new GameObject[steps.Length];
            for (int i = 0; i < steps.Length; i++)
            {
                var btn = With<UpgradeButton>(steps[i], up.gameObject);
                btn.strStep = steps[i];
                btn.txtStep = Text(btn.gameObject, "txtStep");
                btn.txtPrice = Text(btn.gameObject, "txtPrice");
                Button(btn.gameObject, "btnUp", btn.OnBtnUpgrade);
                up.btns[i] = btn.gameObject;
            }
            Button(up.gameObject, "btnClose", up.Close);
            return up;
        }

        /// <summary>
        /// The skill shop (SkillPopup): a page per element, each a row of six SkillButtons in unlock order (the scene's
        /// values: rune costs per level 100 x tier x level, ratios 100% + 10% a level), the page buttons, the cursor, the
        /// right panel (icon, name, texts, level-up with its cost, the slot button); the unlock popup (SkillUnLockPopup) and
        /// the slot popup (SkillSelectPopup: three slots, the preset switch or purchase, the ad slot button; its un-equip button lies
        /// on the panel behind it, which its Show turns on first).
        /// </summary>
        static Component[] SkillPopups(GameObject _popups, RobySceneCtrl _roby)
        {
            var skill = Popup<SkillPopup>(_popups, "SkillPopup", null);
            skill.roby = _roby;
            GameObject go = skill.gameObject;
            Image(go, "bg");
            // Four sprites each for the backgrounds and the two tab states, one per element page,
            // matching the four rows of elements.
            skill.sprBG = Sprites("skill_bg_", 4);
            skill.btnOn = Sprites("skill_tab_on_", 4);
            skill.btnOff = Sprites("skill_tab_off_", 4);
            skill.sprArrow = new[] { Sprite("skill_arrow_off"), Sprite("skill_arrow_on") };
            skill.matIcon = new[] { new Material(), new Material() };
            skill.cursor = Image(go, "cursor").gameObject;
            // Four elements with six skills each. The column index t is the skill's place in
            // unlock order and drives all of its numbers below.
            string[][] elements =
            {
                new[] { "FireBolt", "FireBall", "FireArrow", "FireWall", "FireExplosion", "FireBird" },
                new[] { "IceBolt", "IceArrow", "WaterShield", "IceStrike", "FrostField", "WaterSpirit" },
                new[] { "LightingBolt", "LightingBall", "ChainLighting", "ElectricShower", "ElectricBlast", "ThunderCalling" },
                new[] { "AirGun", "WindBlade", "BlowAttack", "WindCutter", "Accelerate", "Tornado" },
            };
            skill.pages = new GameObject[elements.Length];
            skill.btns = new GameObject[elements.Length];
            for (int e = 0; e < elements.Length; e++)
            {
                // A copy is made on each pass, so each tab's lambda opens its own page and not the
                // loop's final value.
                int page = e;
                skill.btns[e] = Button(go, "tab" + e, () => skill.OnBtnPage(page)).gameObject;
                skill.pages[e] = Obj("page" + e, go);
                GameObject row = Obj("skills", skill.pages[e]);
                for (int t = 0; t < elements[e].Length; t++)
                {
                    var btn = With<SkillButton>(elements[e][t], row);
                    btn.gameObject.Comp<Image>();
                    btn.strName = elements[e][t];
                    btn.strDisc = "disc_" + elements[e][t];
                    // The element index plays no part in these values, so the same column gets the
                    // same numbers on every page. For column t the level is t+1, MP is 10 times
                    // that (10 to 60) and the cool time is 2 + t (2 to 7).
                    btn.nElem = e;
                    btn.nLevel = t + 1;
                    btn.nMP = 10 * (t + 1);
                    btn.fCooltime = 2f + t;
                    btn.nCosts = new int[5];
                    btn.fRatios = new float[5];
                    // Five levels, each with cost 100 x (t+1) x (l+1) and ratio 1 + 0.1 x l. The
                    // third skill (t = 2) at its fourth level (l = 3) costs 100 x 3 x 4 = 1200,
                    // with ratio 1.3.
                    for (int l = 0; l < 5; l++)
                    {
                        btn.nCosts[l] = 100 * (t + 1) * (l + 1);
                        btn.fRatios[l] = 1f + 0.1f * l;
                    }
                    Obj("lock", btn.gameObject);
                    Image(btn.gameObject, "cover");
                    Image(btn.gameObject, "arrow");
                    // The level text sits one level down, inside a step object.
                    Text(btn.gameObject.Child("step"), "Text");
                    // The skill's object is the button itself; its click calls the same skill's
                    // OnBtnBuyMe.
                    btn.gameObject.Comp<Button>().onClick.AddListener(btn.OnBtnBuyMe);
                }
            }
            skill.Right = Obj("Right", go);
            GameObject top = Obj("top", skill.Right);
            Image(top, "skill");
            Text(top, "name");
            GameObject mid = Obj("mid", skill.Right);
            Text(mid, "disc");
            Text(mid, "current");
            Text(mid, "next");
            // The level-up button gets a cost text as its child. This text, the name, the
            // descriptions and the slot button are made but not stored in fields.
            Text(Button(mid, "levup", skill.SkillLevelup).gameObject, "cost");
            Button(Obj("btm", skill.Right), "btnSlot", skill.OnBtnCurrentSkillSlotReady);
            skill.txtCoin = Text(go, "txtCoin");
            skill.txtRoon = Text(go, "txtRoon");
            skill.txtRuby = Text(go, "txtRuby");
            skill.here_post = Obj("here_post", go, false);
            skill.new_post = Obj("new_post", go, false);
            skill.EvolutionEffect = Obj("EvolutionEffect", go);
            Obj("petshop_eff", skill.EvolutionEffect).Comp<ParticleSystem>();
            // Set to an empty array, so the field is not null.
            skill.Btns_Lock = new Button[0];
            Button(go, "btnClose", skill.Close);

            // Made with With instead of Popup, directly under _popups; it is still returned and
            // passed to PopupParts.
            var unlock = With<SkillUnLockPopup>("SkillUnLockPopup", _popups);
            unlock.icon = Image(unlock.gameObject, "icon");
            unlock.txtName = Text(unlock.gameObject, "txtName");
            unlock.txtCost = Text(unlock.gameObject, "txtCost");
            unlock.txtDisc = Text(unlock.gameObject, "txtDisc");
            unlock.unlock = Button(unlock.gameObject, "unlock", unlock.OnBtnBuy).gameObject;
            // The button named select is bound to Cancel.
            unlock.select = Button(unlock.gameObject, "select", unlock.Cancel).gameObject;

            var select = Popup<SkillSelectPopup>(_popups, "SkillSelectPopup", null);
            select.roby = _roby;
            // The panel is made under _popups, next to the slot popup and not inside it; the
            // un-equip button below is placed on it.
            select.SSPanel = Obj("SSPanel", _popups, false);
            select.imgIcon = new Image[3];
            select.edges = new GameObject[3];
            select.arrow = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // A copy is made on each pass, so each slot button passes its own index 0, 1 or 2.
                int slot = i;
                GameObject b = Button(select.gameObject, "slot" + i, () => select.OnBtnSlot(slot)).gameObject;
                select.imgIcon[i] = Image(b, "icon");
                select.edges[i] = Image(b, "edge").gameObject;
                select.arrow[i] = Image(b, "arrow").gameObject;
            }
            select.none = Sprite("skill_slot_none");
            select.txtDis = Text(select.gameObject, "txtDis");
            select.btnBuyOrChangeSlot = Button(select.gameObject, "btnBuyOrChangeSlot", select.OnBtnBuyOrChangeSlot);
            Text(select.btnBuyOrChangeSlot.gameObject, "Text");
            select.btnEqOrUEq = Button(select.SSPanel, "btnEqOrUEq", select.OnBtnUnEQ);
            Text(select.btnEqOrUEq.gameObject, "Text");
            select.btnAd = Button(select.gameObject, "btnAd", select.OnBtnOpenSkillSlot).gameObject;
            Button(select.gameObject, "btnOk", select.OnBtnOk);
            Button(select.gameObject, "btnClose", select.OnBtnClose);
            // Returned in build order: shop, unlock popup, slot popup.
            return new Component[] { skill, unlock, select };
        }

        /// <summary>
        /// The settings (SettingPoup): the account tab (push on/off, cloud save and load, community link, coupon, data reset,
        /// account deletion, credits, quit: the lobby's handlers) and the sound and pad tab; the
        /// coupon popup (CouponPopup with its input, and CouponPresentPopup with four reward frames) is a child of it.
        /// </summary>
        static SettingPoup SettingPopupObj(GameObject _popups, RobySceneCtrl _roby)
        {
            var set = Popup<SettingPoup>(_popups, "SettingPoup", null);
            GameObject go = set.gameObject;
            // The order fixes the indices: 0 and 1 are the SFX on and off images, and 2 and 3 are
            // the BGM ones.
            set.sprSFXBGM = new[] { Sprite("sfx_on"), Sprite("sfx_off"), Sprite("bgm_on"), Sprite("bgm_off") };
            set.sprTab = new[] { Sprite("setting_tab_off"), Sprite("setting_tab_on") };
            set.sprPush = new[] { Sprite("push_off"), Sprite("push_on") };
            // The tab indices match TabBody's order: 0 is account and 1 is option.
            set.btnTab = new[] { Button(go, "tab0", () => set.OnBtnTab(0)), Button(go, "tab1", () => set.OnBtnTab(1)) };
            set.TabBody = new[] { Obj("account", go), Obj("option", go) };

            GameObject account = set.TabBody[0];
            set.btnPush = new[] { Button(account, "btnPushOn", set.OnBtnPushOn), Button(account, "btnPushOff", set.OnBtnPushOff) };
            // Save, load, data reset, delete and quit are bound to _roby's methods now, so _roby
            // must be the live lobby controller when this runs.
            set.btnSave = Button(account, "btnSave", _roby.OnBtnSaveInServer);
            Text(set.btnSave.gameObject, "Text");
            Button(account, "btnLoad", _roby.OnBtnLoadFromServer);
            set.btnAcpt = Button(account, "btnAcpt", set.OnAcceptLink);
            set.txtSocialCaution = Text(account, "txtSocialCaution");
            Button(account, "btnReset", _roby.OnBtnDataReset);
            Button(account, "btnDelete", _roby.DeleteGame);
            // CreditPopup.instance is read when the button is clicked, not now, so the credit
            // popup that LeavingPopups builds later can answer the click.
            Button(account, "btnCredit", () => CreditPopup.instance.Show());
            Button(account, "btnQuit", _roby.OnBtnQuit);

            GameObject option = set.TabBody[1];
            set.btnSFX = Button(option, "btnSFX", set.OnBtnSFX);
            Text(set.btnSFX.gameObject, "Text");
            set.imgSFX = Image(option, "imgSFX");
            set.btnBGM = Button(option, "btnBGM", set.OnBtnBGM);
            Text(set.btnBGM.gameObject, "Text");
            set.imgBGM = Image(option, "imgBGM");
            set.btnMovablePad = Button(option, "btnMovablePad", set.OnBtnMovablePad);
            set.btnFixedPad = Button(option, "btnFixedPad", set.OnBtnFixedPad);
            Button(go, "btnClose", set.Close);

            // The coupon popup is a child of the settings object and is not returned, so the made
            // list in ClickPopups never holds it.
            var coupon = With<CouponPopup>("CouponPopup", go);
            coupon.gameObject.Comp<Image>();
            coupon.txtAsk = Text(coupon.gameObject, "txtAsk");
            coupon.iptCoupon = coupon.gameObject.Child<InputField>("iptCoupon");
            Button(coupon.gameObject, "btnOk", coupon.OnBtnOk);
            Button(coupon.gameObject, "btnClose", coupon.OnBtnClose);
            coupon.present = With<CouponPresentPopup>("CouponPresentPopup", coupon.gameObject);
            coupon.present.Frames = Objs(coupon.present.gameObject, "frame", 4);
            foreach (GameObject f in coupon.present.Frames)
            {
                Image(f, "Image");
                Text(f, "Text");
            }
            Button(coupon.present.gameObject, "btnOk", coupon.present.OnBtnOk);
            set.coupon = coupon;
            // Made only after the coupon popup exists, because the click is bound to that popup's
            // Show.
            Button(account, "btnCoupon", coupon.Show);
            return set;
        }

        /// <summary>The paid nickname change (the shop's nickname row opens it): the input with its create button, and the
        /// caution that shows the checked name (OK applies it, "re" goes back).</summary>
        static Component[] NicknameChangePopups(GameObject _popups)
        {
            var nick = Popup<NicknameChangePopup>(_popups, "NicknameChangePopup", null);
            nick.iptNick = nick.gameObject.Child<InputField>("iptNick");
            Button(nick.gameObject, "btnCreate", nick.OnBtnCreate);
            Button(nick.gameObject, "btnClose", nick.Close);

            var caution = Popup<NicknameChangeCautionPopup>(_popups, "NicknameChangeCautionPopup", null);
            caution.txtTitle = Text(caution.gameObject, "txtTitle");
            caution.txtBody = Text(caution.gameObject, "txtBody");
            caution.btnOK = Button(caution.gameObject, "btnOK", caution.OnBtnOk);
            // Going back only closes the caution and leaves the input popup as it is.
            caution.btnRe = Button(caution.gameObject, "btnRe", caution.Close);
            return new Component[] { nick, caution };
        }

        /// <summary>The credits (a scrolling text moved by a UIPositionAction whose end closes them, a skip button), the update
        /// check (the store link or quit) and the internet caution (quit).</summary>
        static Component[] LeavingPopups(GameObject _popups)
        {
            var credit = Popup<CreditPopup>(_popups, "CreditPopup", null);
            credit.Credit = Text(credit.gameObject, "Credit", "Little Mage").gameObject;
            credit.act = credit.Credit.Comp<UIPositionAction>();
            // The text moves from y -1500 to y 1500, 3000 units in all, and the action's
            // after-event calls AutoClose when it ends.
            credit.act.Start = new Vector3(0f, -1500f, 0f);
            credit.act.End = new Vector3(0f, 1500f, 0f);
            credit.act.actAfter.AddListener(credit.AutoClose);
            Button(credit.gameObject, "btnSkip", credit.OnBtnSkip);

            var update = Popup<CheckUpdatePopup>(_popups, "CheckUpdatePopup", null);
            update.strStore = "market://details?id=com.quavovel.littlemage";
            Button(update.gameObject, "btnOK", update.OnBtnOK);
            Button(update.gameObject, "btnCancel", update.OnBtnCancel);

            var internet = Popup<InternetCautionPopup>(_popups, "InternetCautionPopup", null);
            Button(internet.gameObject, "btnOK", internet.OnBtnOK);
            return new Component[] { credit, update, internet };
        }

        /// <summary>Every component T under a root, active or not.</summary>
        static List<T> Under<T>(Transform _root) where T : Component
        {
            // Starts with the root's own components, then walks each child's subtree in child
            // order, depth first: root, then the first child's subtree, then the second's, and so
            // on. It walks transforms directly, so inactive objects are included, and the
            // recursion goes as deep as the hierarchy.
            var li = new List<T>(_root.gameObject.GetComponents<T>());
            for (int i = 0; i < _root.childCount; i++)
                li.AddRange(Under<T>(_root.GetChild(i)));
            return li;
        }

        /// <summary>
        /// The collection's panels that a cell's click opens: the item and pet details (equip, sell, enhance, critical
        /// re-roll, pet level-up, evolution, add-on re-roll), the enhance popup, the pet evolution popup's parts, the sale
        /// mode's button and price, the effect, and each cell's selection mark.
        /// </summary>
        static void CollectionPanels(CollectionPopup _col)
        {
            GameObject go = _col.gameObject;
            // The selection mark is added to the cell template, so it is already in place on the
            // template that cells are made from; the value Asset returns is not kept.
            GameObject select = Obj("select", _col.ori_invencell, false);
            select.Comp<Image>();
            Asset(select);
            // btm_sort's parent is the bottom bar made in CollectionPopupObj, so the sell button
            // sits beside btm_sort and btm_sell.
            _col.btnSell = Button(_col.btm_sort.transform.parent.gameObject, "btnSell", _col.OnBtnSellMode).gameObject;
            Text(_col.btnSell, "Text");
            _col.txtSellPrice = Text(_col.btm_sell, "txtSellPrice");
            Button(_col.btm_sell, "btnCancel", _col.CancelSelect);
            Button(_col.btm_sort, "btnInvenUp", _col.OnBtnInvenUpPanel);
            Button(_col.btm_sort, "btnSortMode", _col.OnBtnSortMode);
            Button(_col.invenuppanel, "btnOk", _col.OnBtnAddInventory);
            Button(_col.invenuppanel, "btnCancel", _col.CloseInvenUpPanel);
            // The three sort keys are buttons inside the btnSort object.
            Button(_col.btnSort, "level", _col.OnBtnSort_Level);
            Button(_col.btnSort, "get", _col.OnBtnSort_Get);
            Button(_col.btnSort, "name", _col.OnBtnSort_Name);
            _col.sprGage = new[] { Sprite("pet_gage_off"), Sprite("pet_gage_on") };
            _col.sprEvolutionResult = new[] { Sprite("evolution_fail"), Sprite("evolution_success") };
            _col.sprEvolutionPopupButton = new[] { Sprite("evolution_btn_off"), Sprite("evolution_btn_on") };

            // Both detail popups get the same icon area, title, equip, sell and close buttons. The
            // item branch then adds the critical re-roll and the upgrade button and skips the
            // rest. The pet branch goes on with the level, stars, gauges and the pet mode row.
            foreach (string name in new[] { "ItemDetailPopup", "PetDetailPopup" })
            {
                GameObject detail = Image(_col.detailpanel, name).gameObject;
                GameObject bg = Image(detail, "icon_bg").gameObject;
                GameObject icon = Image(bg, "icon").gameObject;
                Text(bg, "Text");
                Text(bg, "itemlev");
                Text(bg, "have");
                Text(detail, "title");
                Text(Button(detail, "equip", _col.OnBtnEqOrUnEqInDetail).gameObject, "Text");
                Button(detail, "sell", _col.SellInDetail);
                Button(detail, "close", _col.CloseItemDetailPanel);
                GameObject info = Obj("info_bg", detail);
                if (name == "ItemDetailPopup")
                {
                    GameObject item = Obj("item", info);
                    Text(item, "status");
                    GameObject recri = Button(item, "recri", _col.ResetWeaponCritical).gameObject;
                    Text(Image(recri, "Image").gameObject, "Text");
                    Button(detail, "upgrade", _col.ShowItemUpgradePopup);
                    continue;
                }
                Text(icon, "lv");
                // Three stars under a step object on the icon.
                Objs(Obj("step", icon), "star", 3);
                GameObject pet = Obj("pet", info);
                Text(pet, "status");
                // Three gauge groups of ten images each.
                foreach (string gage in new[] { "att", "aspd", "cooldown" })
                    Many<Image>(Obj(gage, pet), "gage", 10);
                Button(pet, "addon", _col.ResetAddon);
                GameObject mode = Obj("petmode", detail);
                Text(mode, "step");
                Text(mode, "what");
                Text(Button(mode, "up", _col.OnBtnPetLevelUp).gameObject, "need");
                GameObject evo = Button(mode, "evolution", _col.OnBtnRevolution).gameObject;
                Text(evo, "Text");
                Image(evo, "stone");
                Text(evo, "need");
                Obj("Full", evo);
            }

            GameObject list = Obj("listbg", _col.itemupgradepopup);
            Text(Image(list, "ori").gameObject, "Text");
            Image(Obj("add", list), "icon");
            Text(_col.itemupgradepopup, "before");
            Text(_col.itemupgradepopup, "after");
            Text(Obj("cautionbg", _col.itemupgradepopup), "per");
            Button(_col.itemupgradepopup, "btnUpgrade", _col.OnBtnItemUpgrade);
            // Closing passes false to HideItemUpgradePopup.
            Button(_col.itemupgradepopup, "btnClose", () => _col.HideItemUpgradePopup(false));

            // Uses the PetEvolutionPopup path that CollectionPopupObj already asked for under the
            // panel, where it requested Before/icon.
            GameObject evolution = _col.evolutionpanel.Child("PetEvolutionPopup");
            foreach (string side in new[] { "Before", "After" })
            {
                GameObject info = evolution.Child(side);
                Text(info, "name");
                Image(info, "icon");
                Text(info, "discript");
            }
            Text(evolution.Child("arrow"), "Text");
            Text(evolution.Child("Bottom"), "txtStone");
            // Typed lookups of the three paths that CollectionPopupObj requested without a type.
            _col.evolutionpanel.Child<Image>("black");
            _col.evolutionpanel.Child<Image>("black/EvolutionResult");
            _col.evolutionpanel.Child<Text>("black/txtFail");
            Button(evolution, "btnEvolution", _col.Evolution);
            Button(evolution, "btnClose", _col.CloseEvolution);
            // The effect gets a particle child, as the skill shop's effect does in SkillPopups.
            Obj("petshop_eff", _col.EvolutionEffect).Comp<ParticleSystem>();
        }
    }
}
