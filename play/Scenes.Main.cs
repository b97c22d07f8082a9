/*
 * Builds the stage scene in code. MainScene adds managers, prefabs, the camera and the Border
 * walls, then creates the stage builder, popups and last-kill explosion before the MainSceneCtrl.
 * The controller receives the BattleHud parts through Fill and gets its stage-only HUD parts, and
 * the clear, fail and pause popups are then handed the controller. StageBuilderObj loads the
 * monster, wall and stage-object originals from Prefabs and builds the wave timer, two boss HP
 * bars, warnings and ten chapter cinematics.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Play.Kit;

namespace Play
{
    public static partial class Scenes
    {
        // ------------------------------------------------------------------------------------------------ main (stage)

        /// <summary>
        /// "main": a stage (MainSceneCtrl on "MainScene", its StageBuilder with the navigation map, the HUD, skill slots with
        /// both presets' cool-time covers, the minimap, the auto-mode button, the pad, the last-kill explosion
        /// "ClearAnimation_Normal", and the clear / fail / pause / message popups).
        /// </summary>
        public static void MainScene()
        {
            Managers();
            Prefabs.Register();

            Camera(go => go.Comp<CamCtrl>());
            Border();
            GameObject canvas = Canvas();
            // the fade the boss cinematics play
            Image(canvas, "imgLoading").gameObject.Comp<UIColorAction>().gameObject.SetActive(false);
            With<ToMainLoadingEffect>("LoadEffect");

            // the builder and the popups before the scene: their Start / Awake run first
            StageBuilder builder = StageBuilderObj(canvas);
            GameObject popups = Obj("Popups", canvas);
            MessagePopups(popups, true);
            StagePopups(popups);
            LastKill(canvas);

            var main = Obj("MainScene").Comp<MainSceneCtrl>();
            main.builder = builder.gameObject;
            // SwapSlot is passed as a direct delegate here, where the fight scenes bind it by name
            // through Handler.
            var battle = new BattleHud(canvas, main.SwapSlot);
            battle.Fill(main);
            // the pad comes back where the player touches the left half of the screen
            With<EventSystem>("EventSystem");
            // MoveUICtrl on the canvas gets the pad's GameObject, the one BattleHud stores as
            // VPad.
            canvas.Comp<MoveUICtrl>().Move = battle.VPad;
            GameObject hud = battle.hud;
            main.txtTotalTimer = Text(hud, "txtTotalTimer", "00:00");
            main.HWIGState = Text(hud, "HWIGState").gameObject;
            main.HWIGState.Comp<UITextColorAction>();
            main.noneSelected = Sprite("skill_none");
            // Five debuff sprites for the Debuff panel's icon.
            main.sprDeBuffIcon = Sprites("debuff_", 5);
            main.Debuff = Obj("Debuff", hud);
            Image(main.Debuff, "icon");
            Text(main.Debuff, "Text");
            // clearfail starts hidden, as in the world-boss scene.
            main.clearfail = Obj("clearfail", canvas, false);
            main.PlayerDieAnim = PlayerDieAnimObj(canvas);
            ComboViewObj(canvas, out main.ComboView);

            main.minimap_s = Obj("Minimap_S");
            main.minimap_s.Child<SpriteRenderer>("Cover/arr");
            main.btnMini = Button(hud, "btnMini", Handler(main, "OnBtnMiniMap"));

            // Both pairs are ordered on first, off second.
            main.sprAutoButtonOnOff = new[] { Sprite("auto_on"), Sprite("auto_off") };
            main.sprAutoFontOnOff = new[] { Sprite("auto_font_on"), Sprite("auto_font_off") };
            Button auto = Button(hud, "btnAuto", Handler(main, "OnOffAutoMode"));
            main.imgButton = auto.image;
            main.imgFont = Image(auto.gameObject, "font");
            main.actAutoFontCol = Image(auto.gameObject, "fontGlow").gameObject.Comp<UIColorAction>();

            // PausePopup.instance is read when the button is clicked, not when it is made, so the
            // popup only has to exist by then.
            Button(hud, "btnPause", () => PausePopup.instance.Show());
            // The three popups were made by StagePopups above; each is handed this controller
            // through its main field.
            popups.GetComponentInChildren<ClearMsgPopup>().main = main;
            popups.GetComponentInChildren<FailMsgPopup>().main = main;
            popups.GetComponentInChildren<PausePopup>().main = main;

            PopupParts(popups);
        }

        /// <summary>The stage builder: the wave timers, boss HP bars, warnings, the boss cinematics of the ten chapters, the
        /// monster, wall and stage-object originals, and the navigation map the auto mode walks on.</summary>
        static StageBuilder StageBuilderObj(GameObject _canvas)
        {
            // The navigation map component sits on the builder's own object.
            var builder = With<StageBuilder>("StageBuilder");
            builder.gameObject.Comp<Navigation4Tilemap.Navigation4Tilemap>();
            builder.liOris = Prefabs.MonsterOriginals();
            builder.liWallOris = Prefabs.WallOriginals();
            builder.liStageObjOris = Prefabs.StageObjOriginals();

            GameObject timer = Obj("WaveTimer", _canvas);
            timer.Comp<Image>();
            // Six timer images and five triangle markers sit under the WaveTimer image.
            builder.imgTimer = Many<Image>(timer, "imgTimer", 6);
            builder.imgTri = Many<Image>(timer, "imgTri", 5);
            builder.txtCurWave = Text(timer, "txtCurWave");
            // Two boss HP bars, BossHP0 and BossHP1, each with a BossHP component that receives
            // its own imgHP.
            builder.BossHP = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                builder.BossHP[i] = Obj("BossHP" + i, _canvas);
                builder.BossHP[i].Comp<BossHP>().imgHP = Image(builder.BossHP[i], "imgHP");
            }
            // Ten stage backgrounds, one per chapter, share a single renderer, bg0.
            builder.sprStageBG = Sprites("stage_bg_", 10);
            builder.StageBG = new[] { Obj("StageBG").Child<SpriteRenderer>("bg0") };
            builder.Warrings = new[] { Obj("Warring0"), Obj("Warring1") };
            foreach (GameObject w in builder.Warrings)
                w.Comp<SpriteRenderer>();
            // Three sprites for the seconds warning and six for the wave warning.
            builder.sprWarringSec = Sprites("warring_sec_", 3);
            builder.sprWarringWave = Sprites("warring_wave_", 6);
            Image second = Image(_canvas, "Second");
            second.gameObject.Comp<UITweenColor>().duration = 0.3f;
            builder.Second = second.gameObject;
            builder.StartFont = Image(_canvas, "StartFont").gameObject;
            builder.StartFont.Comp<UIColorAction>();
            // For i from 0 to 9 the name is "Stage" + (i + 1) + "Cinematic". So i = 0 builds
            // Stage1Cinematic with the component type of that name from Prefabs.GameType, and
            // Asset(cine) is stored at CinematicObjects[0].
            builder.CinematicObjects = new GameObject[10];
            for (int i = 0; i < 10; i++)
            {
                GameObject cine = Obj("Stage" + (i + 1) + "Cinematic");
                cine.AddComponent(Prefabs.GameType("Stage" + (i + 1) + "Cinematic"));
                builder.CinematicObjects[i] = Asset(cine);
            }
            return builder;
        }

        /// <summary>The stage's edge: four solid walls named and tagged "Wall" just outside the area the player is kept in
        /// (18.5 x 10.5 each side of the centre), that shots stop at and skills measure their reach by.</summary>
        public static void Border()
        {
            // Each entry is x, y, width, height. The left wall, centred at x = -19.5 and 2 wide,
            // spans -20.5 to -18.5, so its inner face sits at -18.5; the top wall at y = 11.5, 2
            // high, has its inner face at 10.5. The 41-wide floor and ceiling reach x = ±20.5, and
            // the 24-tall side walls reach y = ±12, so the corners close.
            float[][] walls = { new[] { -19.5f, 0f, 2f, 24f }, new[] { 19.5f, 0f, 2f, 24f }, new[] { 0f, -11.5f, 41f, 2f }, new[] { 0f, 11.5f, 41f, 2f } };
            foreach (float[] w in walls)
            {
                GameObject wall = Tagged("Wall", "Wall");
                wall.transform.position = new Vector3(w[0], w[1], 0f);
                wall.Comp<BoxCollider2D>().size = new Vector2(w[2], w[3]);
            }
        }

        /// <summary>The explosion of the last kill ("ClearAnimation_Normal").</summary>
        static void LastKill(GameObject _canvas)
        {
            var last = With<LastManAnimation_Normal>("ClearAnimation_Normal");
            last.imgWhite = Image(_canvas, "imgWhite");
            // Alpha 0 keeps the white flash invisible until it is played.
            last.imgWhite.color = new Color(1f, 1f, 1f, 0f);
            last.oriExplosion = Prefabs.Effect("Explosion");
            last.oriLastExplosion = Prefabs.Effect("LastExplosion");
        }

        /// <summary>The stage's popups: clear, fail, pause.</summary>
        static void StagePopups(GameObject _popups)
        {
            var clear = Popup<ClearMsgPopup>(_popups, "ClearMsgPopup", null);
            // The clear popup is built directly with four icons and counts count0 to count3, as
            // ResultPopup does for types with an Icons field, and its board also gets a clock
            // image.
            clear.Icons = Objs(clear.gameObject, "icon", 4);
            foreach (GameObject icon in clear.Icons)
                icon.Comp<Image>();
            clear.Counts = new GameObject[4];
            for (int i = 0; i < 4; i++)
                clear.Counts[i] = Text(clear.gameObject, "count" + i).gameObject;
            clear.ResultBoard = Obj("ResultBoard", clear.gameObject);
            Button(clear.ResultBoard, "btnMain", Handler(clear, "GoMain"));
            Button(clear.ResultBoard, "btnReStart", Handler(clear, "ReStart"));
            Button(clear.ResultBoard, "btnNext", Handler(clear, "Next"));
            Image(clear.ResultBoard, "clock");
            Image(clear.ResultBoard, "imgREC");
            Text(clear.ResultBoard, "txtPlayTime");
            Text(clear.ResultBoard, "txtTotalItem");

            var fail = Popup<FailMsgPopup>(_popups, "FailMsgPopup", null);
            fail.FailBoard = Obj("FailBoard", fail.gameObject);
            Button(fail.FailBoard, "btnMain", Handler(fail, "GoMain"));
            Button(fail.FailBoard, "btnAD", Handler(fail, "Watching"));
            // This fail board restarts for ruby through RubyRestart, where the fight scenes'
            // FailBoard has btnReStart.
            Button(fail.FailBoard, "btnRuby", Handler(fail, "RubyRestart"));

            var pause = Popup<PausePopup>(_popups, "PausePopup", null);
            Button(pause.gameObject, "btnResume", Handler(pause, "Resume"));
            Button(pause.gameObject, "btnRestart", Handler(pause, "Restart"));
            Button(pause.gameObject, "btnMain", Handler(pause, "GoMain"));
        }
    }
}
