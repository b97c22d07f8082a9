/*
 * Builds the "title" and "tutorial" scenes in code: each method creates named objects, adds the
 * game's components, and fills their fields and button handlers the way the scene's own code
 * expects to find them. Title and Tutorial are the entry points; the static helpers below them
 * each build one part and hand back the component or object the caller stores on the scene
 * controller. In both scenes the popup root is built first, and MessagePopups then PopupParts run
 * last on it, so PopupParts only turns fields still unset at that point into placeholder images.
 * Tutorial also depends on order: the builder exists before the scene controller, and the HUD is
 * filled before its touchable list is read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.Kit;

namespace Play
{
    public static partial class Scenes
    {
        // ------------------------------------------------------------------------------------------------ title

        /// <summary>"title": TitleSceneCtrl on "TitleScene" and the login popup (social or guest, with its caution) that it
        /// shows a new player, beside the message popups.</summary>
        public static void Title()
        {
            // A null callback means Camera adds no controller, unlike the tutorial's CamCtrl.
            Camera(null);
            GameObject popups = Obj("Popups", Canvas());
            var title = With<TitleSceneCtrl>("TitleScene");

            // A null text key means Popup adds no txtBody text to the login popup.
            var login = Popup<LoginPopup>(popups, "LoginPopup", null);
            login.btnSocial = Button(login.gameObject, "btnSocial", login.OnBtnSocial);
            // The icon order is fixed: index 0 is the Google sprite, index 1 the Apple sprite.
            login.sprSocialIcon = new[] { Sprite("social_google"), Sprite("social_apple") };
            login.title = title;
            Button(login.gameObject, "btnGuest", login.OnBtnGuest);
            login.Caution = Obj("Caution", login.gameObject);
            // caution_body keeps the two body texts in order, body0 then body1, as GameObjects
            // rather than Text components.
            login.caution_body = new[] { Text(login.Caution, "body0").gameObject, Text(login.Caution, "body1").gameObject };
            Button(login.Caution, "btnOk", login.OnBtnCautionOk);
            Button(login.Caution, "btnCancel", login.OnBtnCautionCancel);

            // PopupParts comes after MessagePopups so that the message popups' unset GameObject
            // fields get parts too; fields already set above, such as Caution, are skipped.
            MessagePopups(popups);
            PopupParts(popups);
        }

        // ------------------------------------------------------------------------------------------------ tutorial

        /// <summary>
        /// "tutorial": the first-run tutorial (TutorialSceneCtrl on "TutorialScene", its TutorialBuilder), the story screen
        /// (Canvas/imgLoading, the typewriter text), the HUD, the skill buttons, the minimap, and the popups of the scene:
        /// tutorial skip, nickname and nickname caution.
        /// </summary>
        public static void Tutorial()
        {
            Prefabs.Register();

            // Unlike the title camera, this one gets CamCtrl through the callback, after the
            // position and orthographic size are set.
            Camera(go => go.Comp<CamCtrl>());
            GameObject canvas = Canvas();
            Story(canvas);
            With<ToMainLoadingEffect>("LoadEffect");

            // the builder first: its Start finds "TutorialScene" before the scene's Start asks it to build the stage
            TutorialBuilder builder = TutorialBuilderObj(canvas);

            var scene = Obj("TutorialScene", null, true).Comp<TutorialSceneCtrl>();
            scene.builder = builder.gameObject;
            Hud(canvas, scene);
            scene.clearfail = Obj("clearfail", canvas, false);
            // Four sprites with the "tutorial_begin_" prefix.
            scene.sprBegins = Sprites("tutorial_begin_", 4);
            // Eight localization keys, Plz1 to Plz8.
            scene.strPlz = new[] { "disc_Tuto_Plz1", "disc_Tuto_Plz2", "disc_Tuto_Plz3", "disc_Tuto_Plz4", "disc_Tuto_Plz5",
                                   "disc_Tuto_Plz6", "disc_Tuto_Plz7", "disc_Tuto_Plz8" };
            scene.Focus = Image(canvas, "Focus").gameObject;
            scene.PlayerComeHere = Obj("PlayerComeHere");
            scene.PlayerComeHere.Comp<SpriteRenderer>();
            scene.Here = Image(canvas, "Here").gameObject;
            // The "Here" marker moves for 0.5 per run and ping-pongs back and forth.
            scene.Here.Comp<UIPositionAction>().During = 0.5f;
            scene.Here.Comp<UIPositionAction>().eLoop = UIActionBase.LOOP_TYPE.PingPong;
            scene.DragonMal = Text(canvas, "DragonMal").gameObject;
            scene.BigTutoDisc = Text(canvas, "BigTutoDisc").gameObject;
            scene.PlayerDieAnim = PlayerDieAnimObj(canvas);
            // The out parameter writes the new ComboView root straight into scene.ComboView.
            ComboViewObj(canvas, out scene.ComboView);

            // the question screen after the story: yes = create a nickname, no = the mage pleads
            scene.Ques = Obj("Ques", canvas, false);
            Text(scene.Ques, "Text", "Will you become the little mage?");

            // The yes handler reads NicknamePopup.instance only when it is clicked, so the popup
            // built here only has to exist by then, not when the button is wired.
            TutorialPopups(canvas);
            Button(scene.Ques, "btnYes", () => NicknamePopup.instance.Show());
            Button(scene.Ques, "btnNo", scene.OnBtnNope);
        }

        /// <summary>The story screen: Canvas/imgLoading (fades, and the story pictures), Canvas/last_black, the flash.</summary>
        static void Story(GameObject _canvas)
        {
            // imgLoading starts fully black, so the scene opens on a black screen.
            Image img = Image(_canvas, "imgLoading");
            img.color = Color.black;
            img.gameObject.Comp<UIColorAction>();
            Image last = Image(_canvas, "last_black");
            // last_black starts transparent and inactive; its action goes from clear to black when
            // it is turned on.
            last.color = new Color(0f, 0f, 0f, 0f);
            var fade = last.gameObject.Comp<UIColorAction>();
            fade.Start = new Color(0f, 0f, 0f, 0f);
            fade.End = Color.black;
            last.gameObject.SetActive(false);
        }

        /// <summary>The HUD, its story text, the flash, the minimap (top left) with its fold button, the skip button, and the
        /// touchable graphics the tutorial locks and unlocks: 0 attack pad, 1-3 skills, 4 blink, 5 move pad.</summary>
        static void Hud(GameObject _canvas, TutorialSceneCtrl _scene)
        {
            var battle = new BattleHud(_canvas, null, false);
            // Fill runs before the touchable list below, which indexes _scene.skillbuttons 0 to 3.
            battle.Fill(_scene);
            GameObject hud = battle.hud;
            // The total timer starts by showing "00:00".
            _scene.txtTotalTimer = Text(hud, "txtTotalTimer", "00:00");

            Text disc = Text(_canvas, "txtDiscript");
            disc.gameObject.Comp<UITypewritterAction>();
            disc.gameObject.SetActive(false);
            _scene.txtDiscript = disc;
            _scene.noneSelected = Sprite("skill_none");

            Image flash = Image(_canvas, "flash");
            var flashAct = flash.gameObject.Comp<UIColorAction>();
            // The flash goes from transparent white to opaque white over 0.5 and stays hidden
            // until activated.
            flashAct.Start = new Color(1f, 1f, 1f, 0f);
            flashAct.End = Color.white;
            flashAct.During = 0.5f;
            flash.gameObject.SetActive(false);
            _scene.flash = flash.gameObject;

            _scene.minimap_s = Obj("Minimap_S");
            // The minimap sits at a fixed local position, at z 100.
            _scene.minimap_s.transform.localPosition = new Vector3(-7.22f, 2.46f, 100f);
            _scene.minimap_s.Child<SpriteRenderer>("Cover/arr");
            _scene.btnMini = Button(hud, "btnMini", _scene.OnBtnMiniMap);

            // The order is the index the tutorial uses: attack pad, four skill images, then the
            // move pad's image, six entries in all.
            _scene.liTouchable = new List<Graphic>
            {
                battle.pad_att.gameObject.Comp<Image>(), _scene.skillbuttons[0].image, _scene.skillbuttons[1].image,
                _scene.skillbuttons[2].image, _scene.skillbuttons[3].image, battle.VPad.Comp<Image>(),
            };
            _scene.btnSkip = Button(_canvas, "btnSkip", _scene.SkipFirstAnim);
        }

        /// <summary>A skill button's cool-time cover ("Cool", or the second preset's "Cool (1)": SkillCooltime with its black
        /// image and timer text).</summary>
        public static SkillCooltime SkillCool(GameObject _slot, string _name = "Cool")
        {
            // The cover takes the given name under the slot; the default is "Cool", and a second
            // preset passes "Cool (1)".
            GameObject cool = Obj(_name, _slot);
            var ctrl = cool.Comp<SkillCooltime>();
            // The two fields are set by name, to the black image and the timer text made as
            // children of the cover.
            Set(ctrl, "imgBlack", Image(cool, "black"));
            Set(ctrl, "txtTimer", Text(cool, "timer"));
            return ctrl;
        }

        /// <summary>
        /// The die animation object sits at the scene root with an inactive "exp" child (Animator
        /// and SpriteRenderer) and an inactive "font" child, while its "diemal" image lives under a
        /// separate DieMal root on the canvas and starts hidden.
        /// </summary>
        static GameObject PlayerDieAnimObj(GameObject _canvas)
        {
            GameObject go = Obj("PlayerDieAnim");
            var anim = go.Comp<PlayerDieAnim>();
            GameObject exp = Obj("exp", go, false);
            exp.Comp<Animator>();
            exp.Comp<SpriteRenderer>();
            GameObject malRoot = Obj("DieMal", _canvas);
            anim.diemal = Image(malRoot, "diemal").gameObject;
            anim.diemal.SetActive(false);
            anim.font = Obj("font", go, false);
            return go;
        }

        static void ComboViewObj(GameObject _canvas, out GameObject _combo)
        {
            // The combo view starts inactive, with its txtCombo text already wired.
            GameObject go = Obj("ComboView", _canvas);
            go.Comp<ComboView>().txtCombo = Text(go, "txtCombo");
            go.SetActive(false);
            _combo = go;
        }

        static TutorialBuilder TutorialBuilderObj(GameObject _canvas)
        {
            // Fills the builder's monster, wall and stage-object source lists, its wave timer,
            // boss HP bar, stage background, warnings and cinematic, then returns it to Tutorial.
            var builder = With<TutorialBuilder>("TutorialBuilder");
            builder.liOris = Prefabs.MonsterOriginals();
            builder.liWallOris = Prefabs.WallOriginals();
            builder.liStageObjOris = Prefabs.StageObjOriginals();

            GameObject timer = Obj("WaveTimer", _canvas);
            timer.Comp<Image>();
            // Six timer images and five triangle images under WaveTimer.
            builder.imgTimer = Many<Image>(timer, "imgTimer", 6);
            builder.imgTri = Many<Image>(timer, "imgTri", 5);
            builder.txtCurWave = Text(timer, "txtCurWave");

            builder.BossHP = Obj("BossHP", _canvas);
            builder.BossHP.Comp<BossHP>().imgHP = Image(builder.BossHP, "imgHP");

            // Ten stage backgrounds, but StageBG holds only the one renderer, bg0.
            builder.sprStageBG = Sprites("stage_bg_", 10);
            GameObject bg = Obj("StageBG");
            builder.StageBG = new[] { bg.Child<SpriteRenderer>("bg0") };

            // Two warning objects, each given a SpriteRenderer in the loop below.
            builder.Warrings = new[] { Obj("Warring0"), Obj("Warring1") };
            foreach (GameObject w in builder.Warrings)
                w.Comp<SpriteRenderer>();
            builder.sprWarringSec = Sprites("warring_sec_", 3);
            builder.sprWarringWave = Sprites("warring_wave_", 6);
            Image second = Image(_canvas, "Second");
            second.gameObject.Comp<UITweenColor>().duration = 0.3f;
            builder.Second = second.gameObject;

            GameObject cinematic = Obj("TutorialCinematic");
            cinematic.Comp<TutorialCinematic>();
            // The cinematic is handed over as an asset made from the object, not as the object
            // itself.
            builder.Cinematic = Asset(cinematic);
            return builder;
        }

        /// <summary>The tutorial's popups: skip, nickname, nickname caution.</summary>
        static void TutorialPopups(GameObject _canvas)
        {
            GameObject popups = Obj("Popups", _canvas);

            // Only the skip popup gets a body text, from the "disc_Tuto_SkipAsk" key.
            var skip = Popup<TutorialSkipPopup>(popups, "TutorialSkipPopup", "disc_Tuto_SkipAsk");
            Button(skip.gameObject, "btnOK", skip.OnBtnOK);
            Button(skip.gameObject, "btnCancel", skip.OnBtnCancel);

            var nick = Popup<NicknamePopup>(popups, "NicknamePopup", null);
            nick.iptNick = nick.gameObject.Child<InputField>("iptNick");
            Button(nick.gameObject, "btnCreate", nick.OnBtnCreate);

            var caution = Popup<NicknameCautionPopup>(popups, "NicknameCautionPopup", null);
            caution.txtTitle = Text(caution.gameObject, "txtTitle");
            caution.txtBody = Text(caution.gameObject, "txtBody");
            caution.btnOK = Button(caution.gameObject, "btnOK", caution.OnBtnOk);
            // "btnRe" just closes the caution popup, while OK calls its own handler.
            caution.btnRe = Button(caution.gameObject, "btnRe", caution.Close);

            MessagePopups(popups);
            PopupParts(popups);
        }

        /// <summary>A popup object (active, so that its Awake sets its instance; Popup.Start hides it) with an optional
        /// text.</summary>
        public static T Popup<T>(GameObject _parent, string _name, string _discKey) where T : Component
        {
            // The popup gets a background Image before its T component is added, and T is what
            // comes back.
            GameObject go = Obj(_name, _parent);
            go.Comp<Image>();
            if (_discKey != null)
                Text(go, "txtBody", _discKey);
            return go.Comp<T>();
        }
    }
}
