/*
 * Builds the daily-dungeon, world-boss and PvP fight scenes in code, along with the HUD and result
 * popups they share. Each scene entry point sets up the managers, prefabs, camera, canvas and
 * popups. It then adds its scene controller, constructs a BattleHud on the canvas and calls Fill
 * so the controller's matching fields receive the HUD parts. Scene-specific fields are assigned
 * after Fill, and Engine.FillBlanks and PopupParts run last. ResultPopup builds a clear board, a
 * fail board or both on one popup, and adds icon and count slots when the popup type declares an
 * Icons field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.Kit;

namespace Play
{
    public static partial class Scenes
    {
        // ------------------------------------------------------------------------------------------------ battle HUD parts

        /// <summary>The HUD of the fighting scenes: HP gauge (with "H"), MP gauge (ten points), the coin, HP, loon, stage and
        /// bullet texts, skill slots (each button beside "Cool" and, with two presets, "Cool (1)"), the preset swap slot, the
        /// hit, death and countdown images, the caution, the pads; Fill hands each part to the scene's field of its name.</summary>
        sealed class BattleHud
        {
            /// <summary>
            /// The root "HUD" object; the scenes add their own timers, damage texts and cool timer
            /// under it after construction.
            /// </summary>
            public GameObject hud;
            public GameObject objHPGage, objMPGage, Slot_swap, Check_Reload, CautionPopup, VPad;
            /// <summary>
            /// Four slots are made, but only the first three get an icon, so imgSlots has three
            /// entries; slot index 3 is the one Multizone turns into its blink slot.
            /// </summary>
            public Button[] skillbuttons = new Button[4];
            public Image[] imgSlots = new Image[3];
            public Image imgHit, imgDie, imgCnt, imgBulletGage;
            public Text txtCoin, txtHP, txtRoon, txtStage, txtBullet;
            public VirtualPad pad;
            public VirtualPad_att pad_att;

            /// <summary>
            /// _swap becomes the Slot_swap button's handler; with _presets false, no "Cool (1)"
            /// covers and no swap slot are built, leaving Slot_swap null for Fill to copy.
            /// </summary>
            public BattleHud(GameObject _canvas, UnityEngine.Events.UnityAction _swap, bool _presets = true)
            {
                hud = Obj("HUD", _canvas);
                txtCoin = Text(hud, "txtCoin", "0");
                txtHP = Text(hud, "txtHP");
                txtRoon = Text(hud, "txtRoon", "0");
                txtStage = Text(hud, "txtStage");
                txtBullet = Text(hud, "txtBullet");
                objHPGage = Obj("HPGage", hud);
                objHPGage.Child<Image>("H");
                objMPGage = Obj("MPGage", hud);
                Many<Image>(objMPGage, "mp", 10);
                GameObject skills = Obj("Skills", _canvas);
                for (int i = 0; i < 4; i++)
                {
                    GameObject slot = Obj("slot" + i, skills);
                    skillbuttons[i] = Button(slot, "btn");
                    SkillCool(slot);
                    // Only slots 0 to 2 take the second preset's cover and an icon; slot 3 keeps
                    // just its button and single cover.
                    if (i < 3)
                    {
                        if (_presets)
                            SkillCool(slot, "Cool (1)");
                        imgSlots[i] = Image(slot, "icon");
                    }
                }
                if (_presets)
                {
                    Slot_swap = Button(skills, "Slot_swap", _swap).gameObject;
                    var swap = Slot_swap.Comp<SkillSwapCooltime>();
                    // the label first: SwapSlot writes the first Text under the button
                    Text(Slot_swap, "Text", "slot1");
                    // imgBlack and txtTimer are assigned on the cool-time component by field name
                    // through Set rather than directly.
                    Set(swap, "imgBlack", Image(Slot_swap, "black"));
                    Set(swap, "txtTimer", Text(Slot_swap, "timer"));
                }
                // Made with the false flag, as clearfail and DoubleGoldLists are, so it starts
                // hidden.
                Check_Reload = Obj("Check_Reload", hud, false);
                imgHit = Image(_canvas, "imgHit");
                // Alpha 0 keeps the red hit flash invisible, and its colour tween is disabled so
                // it does not play when the scene starts; imgDie is set up the same way in white.
                imgHit.color = new Color(1f, 0f, 0f, 0f);
                imgHit.gameObject.Comp<UITweenColor>().enabled = false;
                imgDie = Image(_canvas, "imgDie");
                imgDie.color = new Color(1f, 1f, 1f, 0f);
                imgDie.gameObject.Comp<UITweenColor>().enabled = false;
                imgCnt = Image(_canvas, "imgCnt");
                // The countdown image's colour tween runs for 0.5 seconds.
                imgCnt.gameObject.Comp<UITweenColor>().duration = 0.5f;
                imgBulletGage = Image(hud, "imgBulletGage");
                CautionPopup = Obj("CautionPopup", _canvas);
                Text(CautionPopup, "Text", "Connecting...");
                GameObject pads = Obj("Pads", _canvas);
                // The move pad and the attack pad sit together under "Pads"; VPad keeps the move
                // pad's GameObject for fields that take a GameObject rather than a VirtualPad.
                pad = pads.Child<VirtualPad>("VPad");
                VPad = pad.gameObject;
                pad_att = pads.Child<VirtualPad_att>("pad_att");
            }

            /// <summary>
            /// Copies every public field of this HUD into the scene's public field of the same
            /// name, but only when the declared types are exactly equal. For example, Button[]
            /// skillbuttons reaches a scene field Button[] skillbuttons, while a field of that name
            /// typed Component[] is skipped, as are names the scene lacks. Arrays and objects are
            /// copied by reference, so the scene and the HUD share one skillbuttons array.
            /// </summary>
            public void Fill(Component _scene)
            {
                foreach (System.Reflection.FieldInfo part in typeof(BattleHud).GetFields())
                {
                    System.Reflection.FieldInfo field = _scene.GetType().GetField(part.Name);
                    if (field != null && field.FieldType == part.FieldType)
                        field.SetValue(_scene, part.GetValue(this));
                }
            }
        }

        /// <summary>A result popup with its boards ("ResultBoard" / "FailBoard") and their buttons.</summary>
        static T ResultPopup<T>(GameObject _popups, bool _result, bool _fail) where T : Popup
        {
            // The popup object is named after the type, e.g. "DayDClearMsgPopup", and its buttons
            // reach the popup's methods by name through Handler.
            var popup = Popup<T>(_popups, typeof(T).Name, null);
            // _result and _fail pick the boards independently: the daily dungeon asks for one
            // each, and the world boss asks for both on one popup.
            if (_result)
            {
                GameObject board = Obj("ResultBoard", popup.gameObject);
                Set(popup, "ResultBoard", board);
                Button(board, "btnMain", Handler(popup, "GoMain"));
                Button(board, "btnNext", Handler(popup, "Next"));
                Button(board, "btnReStart", Handler(popup, "ReStart"));
                Image(board, "imgREC");
                Image(board, "line");
                Text(board, "txtPlayTime");
                Text(board, "txtTotalItem");
            }
            if (_fail)
            {
                GameObject board = Obj("FailBoard", popup.gameObject);
                Set(popup, "FailBoard", board);
                Button(board, "btnMain", Handler(popup, "GoMain"));
                Button(board, "btnAD", Handler(popup, "Watching"));
                Button(board, "btnReStart", Handler(popup, "ReStart"));
            }
            // Icons is looked up on the popup's runtime type. When it is present, four "icon"
            // images and four texts count0 to count3 are built, and the type must then also
            // declare a public Counts field taking GameObject[], since that second lookup is used
            // without a null check.
            var icons = popup.GetType().GetField("Icons");
            if (icons != null)
            {
                GameObject[] arr = Objs(popup.gameObject, "icon", 4);
                foreach (GameObject g in arr)
                    g.Comp<Image>();
                icons.SetValue(popup, arr);
                var counts = new GameObject[4];
                for (int i = 0; i < 4; i++)
                    counts[i] = Text(popup.gameObject, "count" + i).gameObject;
                popup.GetType().GetField("Counts").SetValue(popup, counts);
            }
            return popup;
        }

        // ------------------------------------------------------------------------------------------------ daydungeon

        /// <summary>The lobby's daily-dungeon popup: the gold and loon contents (each with its "lock", its time left
        /// "black/Text" and its entry button "go" with the heading "left" and the count "mid"), the ad time left, and the
        /// extra-entry popup (an ad or 2 ruby).</summary>
        static void DayDungeonPopupObj(GameObject _popups)
        {
            var dd = Popup<DayDungeonPopup>(_popups, "DayDungeonPopup", null);
            dd.day_contents = new GameObject[2];
            // The mode order fixes the indexes: day_contents[0] is gold and day_contents[1] is
            // loon, matching the daily dungeon scene's sprBG. The entry buttons call
            // OnBtnPlayDayDungeon_gold and OnBtnPlayDayDungeon_loon by name.
            string[] modes = { "gold", "loon" };
            for (int i = 0; i < 2; i++)
            {
                GameObject c = Obj("content_" + modes[i], dd.gameObject);
                // The time-left Text goes under the content's "black" child, not under the content
                // itself.
                Text(c.Child("black"), "Text");
                Button go = Button(c, "go", Handler(dd, "OnBtnPlayDayDungeon_" + modes[i]));
                Text(go.gameObject, "left");
                Text(go.gameObject, "mid");
                Image(c, "lock");
                dd.day_contents[i] = c;
            }
            dd.txtRemainAD = Text(dd.gameObject, "txtRemainAD");
            dd.adruBack = Image(dd.gameObject, "adruBack").gameObject;
            dd.adrubypopup = Obj("adrubypopup", dd.gameObject);
            dd.txtRemainAR = Text(dd.adrubypopup, "txtRemainAR");
            Button(dd.adrubypopup, "btnAD", dd.OnBtnViewAD);
            Button(dd.adrubypopup, "btnRuby", dd.OnBtnUsedRuby);
            Button(dd.adrubypopup, "btnClose", dd.CloseAdRubyPopup);
            Button(dd.gameObject, "btnClose", dd.Close);
        }

        /// <summary>"daydungeon": the daily dungeon (DayDungeonSceneCtrl on "DayDungeonScene"): gold goblins or the loon golem
        /// (stage data 101 / 102), the background "BG", the countdown, the HUD and the result popups.</summary>
        public static void DayDungeon()
        {
            // The same opening as WorldBoss, Multizone and MainScene: managers, prefab
            // registration, camera, a canvas with a hidden loading image, and the load effect.
            Managers();
            Prefabs.Register();

            Camera(go => go.Comp<CamCtrl>());
            GameObject canvas = Canvas();
            Image(canvas, "imgLoading").gameObject.SetActive(false);
            With<ToMainLoadingEffect>("LoadEffect");
            Obj("BG").Comp<SpriteRenderer>();

            GameObject popups = Obj("Popups", canvas);
            MessagePopups(popups, true);
            // The clear popup gets only a ResultBoard, and the fail popup only a FailBoard.
            ResultPopup<DayDClearMsgPopup>(popups, true, false);
            ResultPopup<DayDFailMsgPopup>(popups, false, true);

            var dd = Obj("DayDungeonScene").Comp<DayDungeonSceneCtrl>();
            // SwapSlot is bound by name on the controller; Fill hands the HUD parts over before
            // the fields below are set.
            var hud = new BattleHud(canvas, Handler(dd, "SwapSlot"));
            hud.Fill(dd);
            dd.noneSelected = Sprite("skill_none");
            dd.sprCnt = Sprites("count_", 3);
            // Index 0 is gold and 1 is loon, in the same order as the popup's contents.
            dd.sprBG = new[] { Sprite("dd_bg_gold"), Sprite("dd_bg_loon") };
            dd.txtTimer = Text(hud.hud, "txtTimer");
            dd.txtTotalDMG = Text(hud.hud, "txtTotalDMG");
            dd.txtCurrDMG = Text(hud.hud, "txtCurrDMG");
            ComboViewObj(canvas, out dd.ComboView);
            // Runs after every explicit assignment above and before the popups' shared parts are
            // added.
            Engine.FillBlanks(dd.gameObject);
            PopupParts(popups);
        }

        // ------------------------------------------------------------------------------------------------ worldboss

        /// <summary>"worldboss": the world boss fight (WorldBossSceneCtrl on "WorldBossScene"): the boss of stage data 103, a
        /// background per boss name, the countdown, the HUD and the result popup.</summary>
        public static void WorldBoss()
        {
            Managers();
            Prefabs.Register();

            Camera(go => go.Comp<CamCtrl>());
            GameObject canvas = Canvas();
            Image(canvas, "imgLoading").gameObject.SetActive(false);
            With<ToMainLoadingEffect>("LoadEffect");

            GameObject popups = Obj("Popups", canvas);
            MessagePopups(popups, true);
            // Both boards go on one popup; its sprFont and sprLine pairs are ordered fail first
            // (index 0), then clear (index 1).
            var result = ResultPopup<WorldBossResultMsgPopup>(popups, true, true);
            result.sprFont = new[] { Sprite("wb_font_fail"), Sprite("wb_font_clear") };
            result.sprLine = new[] { Sprite("wb_line_fail"), Sprite("wb_line_clear") };
            result.Lines = new List<GameObject> { Image(result.gameObject, "line_top").gameObject, Image(result.gameObject, "line_bottom").gameObject };

            var wb = Obj("WorldBossScene").Comp<WorldBossSceneCtrl>();
            var hud = new BattleHud(canvas, Handler(wb, "SwapSlot"));
            hud.Fill(wb);
            wb.noneSelected = Sprite("skill_none");
            wb.sprCnt = Sprites("count_", 3);
            wb.txtTimer = Text(hud.hud, "txtTimer");
            wb.clearfail = Obj("clearfail", canvas, false);
            GameObject bg = Obj("BG");
            // Two background renderers, bg0 and bg1, share one "BG" parent.
            wb.BG = new[] { bg.Child("bg0"), bg.Child("bg1") };
            foreach (GameObject b in wb.BG)
                b.Comp<SpriteRenderer>();
            // Keyed by boss name; only "BlackDragon" is given a background here.
            var sprites = new SerializeableDictionary();
            sprites.Add("BlackDragon", Sprite("wb_bg_BlackDragon"));
            wb.dicBGSpr = sprites;
            // cooltimer is added under the HUD root after Fill, so it is not among the copied
            // parts.
            wb.cooltimer = Obj("cooltimer", hud.hud);
            Engine.FillBlanks(wb.gameObject);
            PopupParts(popups);
        }

        // ------------------------------------------------------------------------------------------------ multi_zone

        /// <summary>"multi_zone": the PvP fight (MultizoneSceneCtrl on "MultizoneScene"): the HUD, the blink slot and the clear
        /// / fail popups (the opponent comes from the server, or none when offline).</summary>
        public static void Multizone()
        {
            Managers();
            Prefabs.Register();

            // the camera's view box: the AI takes the player as its target once it stands inside it
            Camera(go =>
            {
                go.Comp<CamCtrl>();
                var view = go.Comp<BoxCollider2D>();
                // BoxCollider2D size is the full extent, so the view box reaches 9 units left and
                // right and 5 up and down from the camera. As a trigger, it reports overlaps
                // without pushing anything.
                view.size = new Vector2(18f, 10f);
                view.isTrigger = true;
            });
            GameObject canvas = Canvas();
            Image(canvas, "imgLoading").gameObject.SetActive(false);
            With<ToMainLoadingEffect>("LoadEffect");

            GameObject popups = Obj("Popups", canvas);
            MessagePopups(popups, true);
            StagePopups(popups);

            var mz = Obj("MultizoneScene").Comp<MultizoneSceneCtrl>();
            // No swap handler is passed, but _presets stays true, so the swap slot and the second
            // cool covers are still built.
            var hud = new BattleHud(canvas, null);
            hud.Fill(mz);
            mz.noneSelected = Sprite("skill_none");
            // The fourth skill button's parent is slot3, the slot BattleHud leaves without an
            // icon; its glow, spark and blink images are added to it.
            mz.blink_slot = hud.skillbuttons[3].transform.parent.gameObject;
            mz.blink_slot.Child<Image>("glow");
            mz.blink_slot.Child<Image>("spark");
            mz.blink_slot.Child<Image>("Skill_blink");
            ComboViewObj(canvas, out mz.ComboView);
            Engine.FillBlanks(mz.gameObject);
            // the fighters are made by the scene's start
            mz.Player = mz.Enemy = null;
            PopupParts(popups);
        }
    }
}
