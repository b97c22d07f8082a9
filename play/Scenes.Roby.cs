/*
 * Builds the lobby scene in code and wires it to a RobySceneCtrl. Roby first fills shared tables,
 * then makes the camera, the "MainCanvas" root and the popups under it. Next come the walk path
 * and wall stones at the scene root. Last comes the controller, whose fields and button handlers
 * take the HUD, menu, tutorial and box widgets created after it. The helper methods each build one
 * group of popups: attendance, offline coin, events and lobby box; the fight chooser with ten
 * chapters and ten stage steps; the achievements popup, whose three tabs are sized by walking the
 * local achievement table; and a shop popup holding only coin texts, sprites and icons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.Kit;

namespace Play
{
    public static partial class Scenes
    {
        // ------------------------------------------------------------------------------------------------ roby (lobby)

        /// <summary>
        /// "roby": the lobby (RobySceneCtrl on "RobyScene"): the HUD and menu buttons, the lobby-tutorial marks, the treasure
        /// box area, the hidden box, the walk path of the auto-walking player ("Starts", "Ends"), the lobby walls ("Stones"), and
        /// the popups its start and its start-up jobs open (attendance, special attendance, offline gold, events, achievements,
        /// lobby box, hidden box, shop icons, messages).
        /// </summary>
        public static void Roby()
        {
            // These steps come before any object is made, so the achievement and attendance tables
            // that LobbyData fills exist when the popups below are built.
            Managers();
            Prefabs.Register();
            LobbyData();

            Camera(go => go.Comp<CamCtrl>());
            // the lobby's UI root is "MainCanvas" (the stage buttons fade its "imgLoading")
            GameObject canvas = Canvas();
            canvas.name = "MainCanvas";
            // The loading image exists but starts hidden.
            Image(canvas, "imgLoading").gameObject.SetActive(false);

            // the popups first: their Awake sets the instances that the lobby's start and first frames use
            GameObject popups = Obj("Popups", canvas);
            LobbyPopups(popups);
            ShopPages(popups);
            PopupParts(popups);
            CollectionPopupObj(popups);

            // The walk path and the stones sit at the scene root, outside the canvas.
            WalkPath();
            GameObject stones = Obj("Stones");
            // Two wall stones at mirrored points, (-8, 4) and (8, -4), each tagged "RobyStone"
            // with a 2D box collider and a sprite renderer.
            foreach (Vector2 p in new[] { new Vector2(-8f, 4f), new Vector2(8f, -4f) })
            {
                GameObject s = Tagged("RobyStone", "RobyStone", stones);
                s.transform.position = p;
                s.Comp<BoxCollider2D>();
                s.Comp<SpriteRenderer>();
            }

            // The one lobby controller; it is created after the popups, gets ClickPopups' wiring,
            // and receives every widget below through its fields.
            var roby = Obj("RobyScene").Comp<RobySceneCtrl>();
            ClickPopups(popups, roby);
            GameObject hud = Obj("HUD", canvas);
            roby.txtCoin = Text(hud, "txtCoin");
            roby.txtRuby = Text(hud, "txtRuby");
            Button(hud, "btnGoldShop", roby.OnBtnGoGoldShopPage);
            Button(hud, "btnRubyShop", roby.OnBtnGoRubyShopPage);
            roby.txtNick = Text(hud, "txtNick");
            roby.txtRP = Text(hud, "txtRP");
            roby.txtWBRank = Text(hud, "txtWBRank");
            roby.txtDouble = Text(hud, "txtDouble");
            roby.txtTemp = Text(hud, "txtTemp");
            roby.txtTip = Text(hud, "txtTip");
            // The tip text gets a position action with During set to 10; strTips gives it five
            // string keys, disc_Tip1 to disc_Tip5.
            roby.txtTip.gameObject.Comp<UIPositionAction>().During = 10f;
            roby.strTips = new[] { "disc_Tip1", "disc_Tip2", "disc_Tip3", "disc_Tip4", "disc_Tip5" };
            // GameObject.Find looks for an active object named "postbox" at this moment and yields
            // null if there is none.
            roby.postbox = GameObject.Find("postbox");
            roby.CautionServer = Obj("CautionServer", canvas);
            // The server caution panel starts with the text "Connecting...".
            Text(roby.CautionServer, "Text", "Connecting...");

            // menu buttons, each calling the lobby's handler
            GameObject menu = Obj("Menu", canvas);
            // btnStatus and btnInfo both call OnBtnUserInfo.
            roby.btnStatus = Button(menu, "btnStatus", roby.OnBtnUserInfo);
            roby.btnInfo = Button(menu, "btnInfo", roby.OnBtnUserInfo);
            var shop = Button(menu, "btnShop", roby.OnBtnShop);
            var skill = Button(menu, "btnSkill", roby.OnBtnSkill);
            var upgrade = Button(menu, "btnUpgrade", roby.OnBtnUpgrade);
            var start = Button(menu, "btnStart", roby.OnBtnStart_Infinity);
            var collection = Button(menu, "btnCollection", roby.OnBtnCollection);
            var archive = Button(menu, "btnArchive", roby.OnBtnArchive);
            var battle = Button(menu, "btnBattle", roby.OnSelectBattle);
            var post = Button(menu, "btnPost", roby.OnPostBox);
            Button(menu, "btnSetting", roby.OnBtnSetting);
            // liTouchable holds eight menu buttons: shop, skill, upgrade, start, collection,
            // archive, battle and post. Status, info, setting and the daily, event and package
            // buttons are not in it.
            roby.liTouchable = new List<Button> { shop, skill, upgrade, start, collection, archive, battle, post };
            // postcheck and archcheck are badge objects made as children of the post and archive
            // buttons.
            roby.postcheck = Obj("postcheck", post.gameObject, false);
            roby.archcheck = Obj("archcheck", archive.gameObject, false);

            // The daily, special daily and package buttons are stored as GameObjects with a rotate
            // action each; the event button sits under an "Event" root, and both carry a scale
            // action.
            roby.DailyBtn = Button(menu, "btnDaily", roby.OnDateCheck).gameObject;
            roby.DailyBtn.Comp<UIRotateAction>();
            roby.SDailyBtn = Button(menu, "btnSpecialDaily", roby.OnBtnSpecialDailyCheck).gameObject;
            roby.SDailyBtn.Comp<UIRotateAction>();
            GameObject eventRoot = Obj("Event", menu);
            eventRoot.Comp<UIScaleAction>();
            roby.EventBtn = Button(eventRoot, "btnEvent", roby.OnBtnOpenEventShow).gameObject;
            roby.EventBtn.Comp<UIScaleAction>();
            roby.PackBtn = Button(menu, "btnPackage", roby.OnBtnPackageShopPage).gameObject;
            roby.PackBtn.Comp<UIRotateAction>();

            // lobby tutorial: the mark, the focus, the explanation with its "next" check
            roby.tutomark = Button(canvas, "tutomark", roby.StartLastTutoDisc).gameObject;
            // The tutorial mark moves back and forth in a ping-pong position loop with During 0.5.
            var mark = roby.tutomark.Comp<UIPositionAction>();
            mark.eLoop = UIActionBase.LOOP_TYPE.PingPong;
            mark.During = 0.5f;
            roby.Focus = Image(canvas, "Focus").gameObject;
            roby.TutoDisc = Obj("TutoDisc", canvas);
            Text(roby.TutoDisc, "Text");
            // The explanation's "check" button calls NextTutoDisc; the present popup's btnOk calls
            // TutorialPresentClose.
            Button(roby.TutoDisc, "check", roby.NextTutoDisc);
            roby.TutoPresentPopup = Obj("TutoPresentPopup", canvas);
            Button(roby.TutoPresentPopup, "btnOk", roby.TutorialPresentClose);

            // the treasure box area
            roby.LobbyBoxArea = Obj("LobbyBoxArea", canvas);
            // The box area keeps its gauge and glow images on the controller; the glow gets a
            // color action and btnOpen calls UnlockBox.
            roby.LobbyBox_Gage = Image(roby.LobbyBoxArea, "gage").gameObject;
            roby.LobbyBox_Glow = Image(roby.LobbyBoxArea, "glow").gameObject;
            roby.LobbyBox_Glow.Comp<UIColorAction>();
            Button(roby.LobbyBoxArea, "btnOpen", roby.UnlockBox);

            // the hidden treasure box, gone once "hidden_5" is taken
            Button(canvas, "HiddenBox", roby.HiddenBox).gameObject.Comp<HiddenBox>();
        }

        /// <summary>The tables the lobby's popups read that no code of these files loads (the title scene that would have
        /// loaded them is missing): the achievements' local table and the attendance rewards.</summary>
        static void LobbyData()
        {
            // Each table is loaded only while it is empty, so running Roby again, or after another
            // scene filled them, keeps what is already there.
            if (ArchiveDatas.dicArchs.Count == 0)
                ArchiveDatas.LoadFromLocal();
            if (DailyInfo.liDailyIDCount.Count == 0)
                DailyInfo.SetLocal();
        }

        /// <summary>The auto-walk path of the lobby player: "Starts" and "Ends" with a point per child.</summary>
        static void WalkPath()
        {
            // The four corners of a 10 by 6 rectangle, in order around it.
            var points = new[] { new Vector2(-5f, 3f), new Vector2(5f, 3f), new Vector2(5f, -3f), new Vector2(-5f, -3f) };
            GameObject starts = Obj("Starts");
            GameObject ends = Obj("Ends");
            for (int i = 0; i < points.Length; i++)
            {
                // Child i of Starts is point i and child i of Ends is point i + 1, wrapped by the
                // modulo, so each pair is one side: p3 runs from (-5, -3) back to (-5, 3).
                Obj("p" + i, starts).transform.position = points[i];
                Obj("p" + i, ends).transform.position = points[(i + 1) % points.Length];
            }
        }

        /// <summary>
        /// Builds, in order, the message and achievement popups, then the special attendance popup
        /// (7 day cells) and the attendance popup (28 day cells). Then come the offline coin popup
        /// and its upgrade, the event and bug report popups with the same three buttons, the lobby
        /// box popup, the hidden box result, and last the shop and fight popups.
        /// </summary>
        static void LobbyPopups(GameObject _popups)
        {
            MessagePopups(_popups);
            ArchivePopupObj(_popups);

            var special = Popup<SpecialDateCheckPopup>(_popups, "SpecialDateCheckPopup", null);
            special.cells = Objs(special.gameObject, "day", 7);
            foreach (GameObject c in special.cells)
                c.Child<Image>("check");
            // Two state sprites for the special attendance cells, today's and done, in that order.
            special.sprState = new[] { Sprite("special_check_today"), Sprite("special_check_done") };
            Button(special.gameObject, "btnClose", special.OnBtnClose);

            var daily = Popup<DateCheckPopup>(_popups, "DateCheckPopup", null);
            daily.cells = Objs(daily.gameObject, "day", 28);
            foreach (GameObject c in daily.cells)
            {
                // Each of the 28 attendance cells gets back, check and icon images and two texts,
                // Text and count.
                c.Child<Image>("back");
                c.Child<Image>("check");
                c.Child<Image>("icon");
                Text(c, "Text");
                Text(c, "count");
            }
            Button(daily.gameObject, "btnClose", Handler(daily, "OnBtnClose"));

            var off = Popup<OffCoinPopup>(_popups, "OffCoinPopup", null);
            off.txtCoin = Text(off.gameObject, "txtCoin");
            off.txtMax = Text(off.gameObject, "txtMax");
            off.txtCaution = Text(off.gameObject, "txtCaution");
            Button(off.gameObject, "btnOk", off.Close);
            Button(off.gameObject, "btnUpgrade", off.OnOffUpgrade);

            var offUp = Popup<OffCoinUpgradePopup>(_popups, "OffCoinUpgradePopup", null);
            offUp.txtBody = Text(offUp.gameObject, "txtBody");
            offUp.txtCost = Text(offUp.gameObject, "txtCost");
            Button(offUp.gameObject, "btnOk", Handler(offUp, "OnBtnOk"));
            Button(offUp.gameObject, "btnCancel", offUp.Close);

            var openEvent = Popup<OpenEventPopup>(_popups, "OpenEventPopup", null);
            Button(openEvent.gameObject, "btnClose", openEvent.Close);
            Button(openEvent.gameObject, "btnDontView", openEvent.OnBtnDontViewDay);
            Button(openEvent.gameObject, "btnCafe", openEvent.OnBtnGoCafe);

            var bug = Popup<BugReportPopup>(_popups, "BugReportPopup", null);
            Button(bug.gameObject, "btnClose", bug.Close);
            Button(bug.gameObject, "btnDontView", bug.OnBtnDontViewDay);
            Button(bug.gameObject, "btnCafe", bug.OnBtnGoCafe);

            var box = Popup<LobbyBoxPopup>(_popups, "LobbyBoxPopup", null);
            box.Coin_Goal = Image(box.gameObject, "Coin_Goal").gameObject;
            box.Ruby_Goal = Image(box.gameObject, "Ruby_Goal").gameObject;
            // Four reward frames, each with an icon, a count and ten effect icons that carry
            // position and color actions, so 40 effect icons in all.
            box.Frames = Objs(box.gameObject, "frame", 4);
            foreach (GameObject f in box.Frames)
            {
                f.Child<Image>("icon");
                Text(f, "count");
                GameObject icons = Obj("effect_icons", f);
                for (int i = 0; i < 10; i++)
                {
                    GameObject ic = Image(icons, "icon" + i).gameObject;
                    ic.Comp<UIPositionAction>();
                    ic.Comp<UIColorAction>();
                }
            }
            Button(box.gameObject, "btnOk", box.Close);

            var hidden = Popup<HiddenBoxResultPopup>(_popups, "HiddenBoxResultPopup", null);
            Button(hidden.gameObject, "btnOk", hidden.Close);

            ShopPopupObj(_popups);
            BattlePopups(_popups);
        }

        /// <summary>The way into the fights: the mode chooser, the chapter list (a StageSelectButton per ten stages) and the
        /// stage steps of a chapter (a StageStep per stage, which loads "main" through "loading").</summary>
        static void BattlePopups(GameObject _popups)
        {
            var select = Popup<SelectBattlePopup>(_popups, "SelectBattlePopup", null);
            Button(select.gameObject, "btnClose", select.Close);
            // The mode buttons find the controller by name at click time; this popup is built
            // before the "RobyScene" object exists, so no reference is at hand here.
            Button(select.gameObject, "btnMultizone", () => GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>().OnMultizone());
            Button(select.gameObject, "btnWorldBoss", () => GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>().OnWorldBoss());
            Button(select.gameObject, "btnDayDungeon", () => GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>().OnBtnDayDG());
            DayDungeonPopupObj(_popups);

            var stages = Popup<StagePopup>(_popups, "StagePopup", null);
            GameObject scroll = Obj("scroll", stages.gameObject);
            stages.scroll = scroll.Comp<ScrollRect>();
            stages.scroll.content = (RectTransform)Obj("content", scroll).transform;
            // Ten chapter buttons: chapter n checks stages n × 10 and n × 10 − 10. Chapter 3 gets
            // 30 and 20, title key "disc_Stage_Step_Title_3" and face text "03" from the {0:00}
            // format.
            for (int chapter = 1; chapter <= 10; chapter++)
            {
                GameObject b = Obj("chapter" + chapter, stages.scroll.content.gameObject);
                b.Comp<Image>();
                var sel = b.Comp<StageSelectButton>();
                sel.nCheckStage = chapter * 10;
                sel.nPrevCheckStage = (chapter - 1) * 10;
                sel.sprButton = new[] { Sprite("chapter_open"), Sprite("chapter_clear") };
                sel.strTitle = "disc_Stage_Step_Title_" + chapter;
                GameObject face = Obj("face", b);
                face.Comp<Image>();
                Text(face, "title", string.Format("{0:00}", chapter));
                Text(face, "sub");
                sel.LockMode = Obj("LockMode", b);
                // Each chapter's click goes to its own StageSelectButton.OnBtnStageStep.
                b.Comp<Button>().onClick.AddListener(sel.OnBtnStageStep);
            }
            Button(stages.gameObject, "btnClose", stages.OnBtnClose);

            var steps = Popup<StageStepPopup>(_popups, "StageStepPopup", null);
            steps.gameObject.Comp<PanelAnim>();
            steps.txtTitle = Text(steps.gameObject, "txtTitle");
            // Ten steps named step1 to step10, stored at Steps[0] to Steps[9]; each click calls
            // that step's PlayStage.
            steps.Steps = new GameObject[10];
            for (int i = 0; i < 10; i++)
            {
                GameObject st = Obj("step" + (i + 1), steps.gameObject);
                st.Comp<Image>();
                var step = st.Comp<StageStep>();
                step.Lock = Obj("Lock", st);
                step.txtStage = Text(st, "txtStage");
                step.Clear = Obj("Clear", st);
                st.Comp<Button>().onClick.AddListener(step.PlayStage);
                steps.Steps[i] = st;
            }
            Button(steps.gameObject, "btnClose", steps.Close);
        }

        /// <summary>The achievements popup: three tabs (stage, daily dungeon, the rest) of the local achievement table,
        /// one ArchiveContent row per achievement, and the reward popup.</summary>
        static void ArchivePopupObj(GameObject _popups)
        {
            // Splits the local achievement table into three tabs by counting group headers and
            // rows, then builds the tabs, a row template and a present popup.
            var arc = Popup<ArchivePopup>(_popups, "ArchivePopup", null);
            // Tabs 0 and 1 take four and five groups; int.MaxValue lets tab 2 take the rest.
            int[] groupsPerTab = { 4, 5, int.MaxValue };
            var counts = new int[3];
            // group starts at -1 so the first header makes it 0, and group + 1 is the header count
            // after the loop.
            int group = -1, tab = 0, inTab = 0;
            foreach (object[] row in ArchiveDatas.CreateLocalDB())
            {
                // A row whose fifth column is -1 opens a new group.
                if (Convert.ToInt32(row[4]) == -1)
                {
                    group++;
                    // The check runs before inTab++, so the fifth header sees inTab 4 and moves to
                    // tab 1; the tab < 2 guard keeps tab at 2 for all later groups.
                    if (inTab >= groupsPerTab[tab] && tab < 2)
                    {
                        tab++;
                        inTab = 0;
                    }
                    inTab++;
                }
                // Every row, header or not, counts toward the tab it falls in; rows before the
                // first header count toward tab 0.
                counts[tab]++;
            }
            arc.nContentCount = counts;
            // Example: with 12 headers, groups 0–3 go to tab 0, 4–8 to tab 1 and 9–11 to tab 2, so
            // nListCount is {4, 5, 3}.
            arc.nListCount = new[] { groupsPerTab[0], groupsPerTab[1], group + 1 - groupsPerTab[0] - groupsPerTab[1] };
            arc.btnTap = new GameObject[3];
            arc.sclArchive = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // idx copies i because a for loop shares one variable across iterations; without
                // it each tab's lambda would see 3.
                int idx = i;
                arc.btnTap[i] = Button(arc.gameObject, "tab" + i, () => arc.OnBtnTab(idx)).gameObject;
                Obj("alram", arc.btnTap[i], false);
                GameObject scroll = Obj("scroll" + i, arc.gameObject);
                var sr = scroll.Comp<ScrollRect>();
                sr.content = (RectTransform)Obj("content", scroll).transform;
                arc.sclArchive[i] = scroll;
            }
            arc.sprBtn = new[] { Sprite("archive_tab_off"), Sprite("archive_tab_on") };

            // The achievement row template is made at the scene root, not under the popup, and
            // handed to Asset as ori_Content.
            GameObject row0 = Obj("ArchiveContent");
            var content = row0.Comp<ArchiveContent>();
            content.txtLabel = Text(row0, "txtLabel");
            content.imgIcon = Image(row0, "icon");
            content.txtAmount = Text(row0, "txtAmount");
            content.btnRecv = Button(row0, "btnRecv", content.OnBtnRecv);
            content.objDone = Obj("done", row0);
            arc.ori_Content = Asset(row0);

            // The reward popup inside the achievements popup, with its own PresentContent template
            // kept as ori_PresentContent.
            arc.presentpopup = Obj("presentpopup", arc.gameObject);
            Obj("area", arc.presentpopup);
            Button(arc.presentpopup, "btnOk", arc.OffPresentPopup);
            GameObject present = Obj("PresentContent");
            Image(present, "icon");
            Text(present, "count");
            arc.ori_PresentContent = Asset(present);
            Button(arc.gameObject, "btnClose", arc.Close);
        }

        /// <summary>The shop popup, as far as the lobby's start reaches it: its item icons (the attendance popup shows them)
        /// and its coin texts.</summary>
        static void ShopPopupObj(GameObject _popups)
        {
            // Only the parts the lobby's start touches: item icons, coin texts and sprites.
            var shop = Popup<ShopPopup>(_popups, "ShopPopup", null);
            shop.itemicons = Prefabs.ItemIcons();
            shop.tempIcon = Sprite("icon_temp");
            shop.txtCoin = Text(shop.gameObject, "txtCoin");
            shop.txtRuby = Text(shop.gameObject, "txtRuby");
            shop.btnOn = new[] { Sprite("shop_btn_on") };
            shop.btnOff = new[] { Sprite("shop_btn_off") };
            shop.taponoff = new[] { Sprite("shop_tap_off"), Sprite("shop_tap_on") };
            shop.sprCard = Sprites("shop_card_", 4);
            // The button, body, gacha and effect arrays are empty rather than null.
            shop.btns = new GameObject[0];
            shop.bodys = new GameObject[0];
            shop.GachaCanvas = new GameObject[0];
            shop.EffectCanvas = new GameObject[0];
            Obj("bg", shop.gameObject);
            Obj("bg2", shop.gameObject);
            // here_post and new_post are made as children of the shop popup.
            shop.here_post = Obj("here_post", shop.gameObject, false);
            shop.new_post = Obj("new_post", shop.gameObject, false);
            Button(shop.gameObject, "btnClose", shop.Close);
        }
    }
}
