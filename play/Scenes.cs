using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.Kit;

namespace Play
{
    /// <summary>
    /// The scenes of the game, as code: each method creates what the Unity scene of that name would hold (its objects with the
    /// game's own components, named as the game's lookups expect) and registers the prefabs that the scene's code loads.
    /// The engine stand-in runs a setup when the game loads the scene by name; tests can call them too.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Registration keys are the names the game loads scenes by; only the logo scene's name is
        /// exposed as a constant.
        /// </summary>
        public const string LogoScene = "logo";

        /// <summary>The base URL of the server for ServerlessManager's URL fields ("" = offline). Set before the logo scene
        /// is built; defaults to the LITTLEMAGE_SERVER environment variable.</summary>
        public static string ServerUrl = ServerSetting.FromEnvironment();

        /// <summary>
        /// Keeps RegisterAll to one pass, so a second call leaves the engine's scene table as it
        /// is.
        /// </summary>
        static bool bRegistered;

        /// <summary>Registers every scene's setup with the engine stand-in (once).</summary>
        public static void RegisterAll()
        {
            if (bRegistered)
                return;
            bRegistered = true;

            Engine.RegisterScene(LogoScene, Logo);
            Engine.RegisterScene("title", Title);
            Engine.RegisterScene("tutorial", Tutorial);
            Engine.RegisterScene("loading", Loading);
            Engine.RegisterScene("roby", Roby);
            Engine.RegisterScene("main", MainScene);
            Engine.RegisterScene("daydungeon", DayDungeon);
            Engine.RegisterScene("worldboss", WorldBoss);
            Engine.RegisterScene("multi_zone", Multizone);
        }

        // ------------------------------------------------------------------------------------------------ logo

        /// <summary>The first scene: the logo (LogoSceneCtrl) and the managers that live for the whole run.</summary>
        public static void Logo()
        {
            // Managers returns at once when ServerlessManager.Instance exists, so a second logo
            // load builds only the camera, canvas and logo.
            Managers();

            Camera(null);
            GameObject canvas = Canvas();
            Image logo = Image(canvas, "imgLogo");
            // The logo starts fully transparent (alpha 0).
            logo.color = new Color(1f, 1f, 1f, 0f);

            var ctrl = With<LogoSceneCtrl>("LogoScene");
            ctrl.imgLogo = logo;
        }

        /// <summary>
        /// The DontDestroyOnLoad managers that the boot and the later scenes reach, each on its own object. Made
        /// once: when they already exist (a second logo load), nothing is made.
        /// </summary>
        public static void Managers()
        {
            // ServerlessManager.Instance stands for the whole set: once it exists none of the
            // managers below are made again, so each must be made in this one call.
            if (ServerlessManager.Instance != null)
                return;

            // Runs under the same guard as the managers, so prefabs are registered once per run.
            Prefabs.Register();

            // server
            var server = With<ServerlessManager>("ServerlessManager");
            ServerSetting.Apply(server, ServerUrl);
            // CautionPopup and Error start inactive, as children of the server object.
            server.CautionPopup = Obj("CautionPopup", server.gameObject, false);
            Text(server.CautionPopup, "Text", "Connecting...");
            server.Error = Obj("Error", server.gameObject, false);

            // platform SDK wrappers
            With<SocialManager>("SocialManager");
            var inapp = With<InAppManager>("InAppManager");
            // New lists, so the manager's product lists are its own and not the Prefabs
            // collections.
            inapp.strProducts = new List<string>(Prefabs.ConsumableProducts);
            inapp.strProducts_NC = new List<string>(Prefabs.NonConsumableProducts);
            With<AdMobManager>("AdMobManager");
            With<UnityAdsManager>("UnityAdsManager");
            With<IgaworksManager>("IgaworksManager");

            // sound
            var sound = With<SoundManager>("SoundManager");
            sound.oriSoundPrefab = Asset(Obj("SoundSource"));
            Set(sound, "liClips", Prefabs.SoundClips());

            // counters, dates, tables
            With<CustomFlagUser>("CustomFlagUser");
            With<CustomADDateUser>("CustomADDateUser");
            var items = With<ItemStates>("ItemStates");
            Prefabs.FillItemStates(items);
            var skills = With<SkillStates>("SkillStates");
            skills.skillicons = Prefabs.SkillIcons();
            With<PetStates>("PetStates");
            With<HiddenStatus>("HiddenStatus");
            With<LocalizedDiscription>("LocalizedDiscription");
            With<GameTime>("GameTime");
            With<CollisionManager>("CollisionManager");
            With<GPS>("GPS");
            var reporter = With<Reporter>("Reporter");
            // The reporter's object is kept across scene loads here; the CheckLog child below goes
            // with it.
            UnityEngine.Object.DontDestroyOnLoad(reporter.gameObject);
            // the on-screen log view over the reporter's lines
            Text(Obj("CheckLog", reporter.gameObject).Comp<CheckLogInRuntime>().gameObject, "Text");

            // persistent data objects found by name
            With<PostBox>("postbox");
            With<PetDB>("PetDB");
            GameObject map = Obj("MemoryMap");
            map.Comp<MemoryMap>();
            map.Comp<Navigation4Tilemap.Navigation4Tilemap>();

            // the collection popup's preview
            var viewer = With<PlayerViewerCtrl>("PlayerViewer");
            viewer.liCloth = Prefabs.ClothViews();
        }

        // ------------------------------------------------------------------------------------------------ loading

        /// <summary>The loading screen between modes (LoadingSceneCtrl): it loads AppData.strNextScene.</summary>
        public static void Loading()
        {
            Camera(null);
            GameObject canvas = Canvas();

            var ctrl = With<LoadingSceneCtrl>("LoadingScene");
            ctrl.sprBGs = Sprites("loading_bg_", 3);
            ctrl.bg = Image(canvas, "bg");
            ctrl.gage = Image(canvas, "gage");
            // The gauge starts empty.
            ctrl.gage.fillAmount = 0f;
            ctrl.txt1 = Text(canvas, "txt1", "Loading");
            ctrl.txt2 = Text(canvas, "txt2", "...");
        }

        // ------------------------------------------------------------------------------------------------ common parts

        /// <summary>The main camera (tagged "MainCamera"), with the game's camera controller when one is given.</summary>
        public static Camera Camera(Action<GameObject> _more)
        {
            // The "MainCamera" tag is what Camera.main looks up.
            GameObject go = Tagged("Main Camera", "MainCamera");
            // At z = -10 the camera sits in front of the z = 0 plane; an orthographic size of 5 is
            // half the view height, so 10 world units top to bottom.
            go.transform.position = new Vector3(0f, 0f, -10f);
            var cam = go.Comp<Camera>();
            cam.orthographicSize = 5f;
            if (_more != null)
                _more(go);
            return cam;
        }

        /// <summary>The message popups that the code shows from anywhere (Message, SecMessage, TrdMessage, and the main
        /// scene's): body text, OK and Cancel buttons wired to their handlers.</summary>
        public static void MessagePopups(GameObject _parent, bool _mainScene = false)
        {
            MsgPopup(_parent, typeof(MessagePopup));
            MsgPopup(_parent, typeof(SecMessagePopup));
            MsgPopup(_parent, typeof(TrdMessagePopup));
            if (_mainScene)
                MsgPopup(_parent, typeof(MainSceneMessagePopup));
        }

        /// <summary>
        /// Fills txtBody, Ok and Cancel by field name; a popup type without OnBtnOk or OnBtnCancel
        /// gets a button with no handler.
        /// </summary>
        static Component MsgPopup(GameObject _parent, Type _type)
        {
            GameObject go = Obj(_type.Name, _parent);
            go.Comp<Image>();
            Component popup = go.AddComponent(_type);
            Set(popup, "txtBody", Text(go, "txtBody"));
            Set(popup, "Ok", Button(go, "btnOk", Handler(popup, "OnBtnOk")));
            Set(popup, "Cancel", Button(go, "btnCancel", Handler(popup, "OnBtnCancel")));
            return popup;
        }

        /// <summary>A button handler: the component's public method of that name (no parameters), or none.</summary>
        public static UnityEngine.Events.UnityAction Handler(Component _target, string _method)
        {
            // Only a public method with no parameters matches; overloads that take arguments are
            // passed over.
            var m = _target.GetType().GetMethod(_method, Type.EmptyTypes);
            if (m == null)
                return null;
            // Each click calls the method through reflection on the captured component.
            return () => m.Invoke(_target, null);
        }

        /// <summary>
        /// The popups' unset parts: each unset GameObject field of the game's components under the root (ImgFont, Board,
        /// Sparks, ...) becomes a child UI image named after the field, then Engine.FillBlanks gives the remaining engine
        /// fields blanks.
        /// </summary>
        public static void PopupParts(GameObject _root)
        {
            foreach (MonoBehaviour mb in _root.GetComponentsInChildren<MonoBehaviour>())
            {
                // Only the game's own components, those in AppData's assembly, get parts; engine
                // and library components are skipped.
                if (mb.GetType().Assembly != typeof(AppData).Assembly)
                    continue;
                // DeclaredOnly with the walk up the base types visits each field once, in the type
                // that declares it, and stops before MonoBehaviour.
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                                                  | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        // Fields that are already set are left alone, so a second run adds
                        // nothing.
                        if (f.FieldType != typeof(GameObject) || f.GetValue(mb) != null)
                            continue;
                        GameObject part = Obj(f.Name, mb.gameObject);
                        part.Comp<Image>();
                        f.SetValue(mb, part);
                    }
            }
            // Runs after the loop, so it sees the GameObject fields already filled with images.
            Engine.FillBlanks(_root);
        }

        /// <summary>The UI root, named "Canvas" as GameObject.Find("Canvas") expects, the screen's size.</summary>
        public static GameObject Canvas()
        {
            GameObject go = Obj("Canvas");
            go.Comp<Canvas>();
            // A fixed 1280 × 720 UI root.
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, 720f);
            return go;
        }
    }
}
