/*
 * Builds the game's prefabs in code as GameObjects that carry the game's own components, driven by
 * the name tables declared here. Register creates and registers the Resources prefabs, starting
 * with the UI ones in RegisterUi. FillItemStates, SoundClips, SkillIcons and ClothViews produce
 * the data that managers and ItemStates read. Player, Weapon and Pet each build one prefab from a
 * name, and Pet also attaches bullets, a shield, a heal circle and the speech bubble. The cached
 * worldUi and the bRegistering flag together decide whether WorldUI builds a new bubble or returns
 * the existing one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.Kit;

namespace Play
{
    /// <summary>
    /// The prefabs that the game's code loads from Resources or gets from ItemStates' dictionaries, built as objects with the
    /// game's own components. Sprites, clips and the like are blank placeholders; numbers that a prefab would hold
    /// (costs, cool times, speeds) are plain values chosen here.
    /// </summary>
    public static partial class Prefabs
    {
        /// <summary>
        /// Ids puts this prefix in front of every product name, so both product arrays hold full
        /// identifiers rather than the short names written below.
        /// </summary>
        const string ProductPrefix = "com.quavovel.littlemage.";

        /// <summary>The consumable products (InAppManager.strProducts), as LogoSceneCtrl registers their deliveries.</summary>
        public static readonly string[] ConsumableProducts = Ids(
            "ruby20", "ruby53", "ruby110", "ruby345", "ruby600", "ruby1300",
            "skilllun10", "skilllun25", "skilllun50", "skilllun150", "skilllun250",
            "coinpack", "rubypack", "petpack", "wowpack", "dailypack",
            "open1pack", "open2pack", "open3pack", "legend1pack", "legend2pack", "petwowpack");

        /// <summary>The non-consumable product (InAppManager.strProducts_NC): remove ads.</summary>
        public static readonly string[] NonConsumableProducts = Ids("delad");

        /// <summary>
        /// Returns a new array of the same length and order as the arguments, with each entry
        /// prefixed by ProductPrefix; with no arguments it returns an empty array.
        /// </summary>
        static string[] Ids(params string[] _names)
        {
            var arr = new string[_names.Length];
            for (int i = 0; i < _names.Length; i++)
                arr[i] = ProductPrefix + _names[i];
            return arr;
        }

        /// <summary>Every sound name that the game plays through SoundManager.</summary>
        public static readonly string[] SoundNames =
        {
            "bgm_boss_01", "bgm_lobi_01", "bgm_shop_01", "bgm_skillshop_01", "bgm_stage_01", "bgm_stage_02",
            "bgm_stage_choice_01", "bgm_title_01", "bgm_tutorial_front_illust_01",
            "sfx_basic_attack_reload_01", "sfx_basic_attack_reload_complete_01", "sfx_basic_attack_reloading_touch_01",
            "sfx_basic_attack_tan_Oring_01", "sfx_boss_01_01", "sfx_boss_01_cocoball_01", "sfx_boss_01_voice_01",
            "sfx_boss_02_ax_throw_01", "sfx_boss_02_turn_shot_01", "sfx_boss_02_voice_01", "sfx_boss_03_blade_01",
            "sfx_boss_03_limit_01", "sfx_boss_03_one_tanmak_01", "sfx_boss_03_voice_01",
            "sfx_boss_04_hammer_pattern_spread_01", "sfx_boss_04_hammer_torpedo_01", "sfx_boss_04_saw_turn_shot_01",
            "sfx_boss_05_morningstar_01", "sfx_boss_05_voice_01", "sfx_boss_06_ghost_release_01", "sfx_boss_06_ling_01",
            "sfx_boss_06_scythe_01", "sfx_boss_06_spin_tanmak_01", "sfx_boss_06_tanmak_01", "sfx_boss_06_voice_01",
            "sfx_boss_08_beads_01", "sfx_boss_08_bone_01", "sfx_boss_08_breath_01", "sfx_boss_08_foot_02",
            "sfx_boss_08_foot_startsign_01", "sfx_boss_08_voice_01", "sfx_boss_08_wave&side_01", "sfx_boss_09_beads_01",
            "sfx_boss_09_fireflower_01", "sfx_boss_09_sword_tanmak_01", "sfx_boss_09_swordspin_spin_01",
            "sfx_boss_09_swordspin_startsign_01", "sfx_boss_09_voice_01", "sfx_boss_09_wing_01", "sfx_boss_10_chain_end_01",
            "sfx_boss_10_chain_move_01", "sfx_boss_10_chain_startsign_01", "sfx_boss_10_firearrow", "sfx_boss_10_firearrow_01",
            "sfx_boss_10_meteo_01", "sfx_boss_10_tail_startsign_01", "sfx_boss_10_tail_swing_01", "sfx_boss_10_voice_01",
            "sfx_boss_die_02", "sfx_box_loading_01", "sfx_box_open_01", "sfx_button_basic_01", "sfx_button_upgrade+pet_01",
            "sfx_character_basic_attack_01", "sfx_character_blink_01", "sfx_character_dying_01", "sfx_character_heartbeat_01",
            "sfx_character_hurt_01", "sfx_character_hurt_02", "sfx_character_hurt_03", "sfx_character_skill_01",
            "sfx_daily_countdown_01", "sfx_daily_enter_01", "sfx_daily_lunegolem_voice_01", "sfx_gacha_01", "sfx_gacha_02",
            "sfx_gacha_cardturn_01", "sfx_game_in_01", "sfx_gold_buy_01", "sfx_hidden_reward_01", "sfx_inven_equip_01",
            "sfx_jem&stone_buy_01", "sfx_mon_attack_chain_01", "sfx_mon_attack_dia_01", "sfx_mon_attack_dia_02",
            "sfx_mon_attack_one_01", "sfx_mon_attack_one_02", "sfx_mon_attack_stick_01", "sfx_mon_attack_stick_02",
            "sfx_mon_cut_01", "sfx_mon_dash_01", "sfx_mon_die_01", "sfx_mon_laser_01", "sfx_mon_laser_loop_02",
            "sfx_mon_scissors_01", "sfx_mon_scratch_01", "sfx_mon_spin_01", "sfx_mon_suicide_count_01",
            "sfx_pet_basic_attack_01", "sfx_pet_fairy_heal_01", "sfx_pet_icespirit_shield_01", "sfx_reward&achieve_01",
            "sfx_skill_electric_ball+chain_01", "sfx_skill_electric_blast_01", "sfx_skill_electric_bolt_01",
            "sfx_skill_electric_shower_01", "sfx_skill_fire_arrow_01", "sfx_skill_fire_ball_01", "sfx_skill_fire_bolt_01",
            "sfx_skill_fire_explosion_01", "sfx_skill_fire_wall_01", "sfx_skill_water_frost_field_01",
            "sfx_skill_water_ice_arrow_01", "sfx_skill_water_icebolt_01", "sfx_skill_water_shield_break_01",
            "sfx_skill_water_shield_werden_01", "sfx_skill_wind_airshot_01", "sfx_skill_wind_blade_01",
            "sfx_skill_wind_blowattack_01", "sfx_skill_wind_cutter_01", "sfx_skill_wind_haste_01",
            "sfx_stage_attribute_steel_break_01", "sfx_stage_attribute_stone_break_01", "sfx_stage_attribute_wood_break_01",
            "sfx_stage_clear_01", "sfx_stage_cooltime_01", "sfx_stage_cooltime_on_01", "sfx_stage_count_number_01",
            "sfx_stage_count_text_01", "sfx_stage_drink_01", "sfx_stage_fail_01", "sfx_stage_newrecord_01",
            "sfx_stage_paused_01", "sfx_stage_trap_01", "sfx_stage_warning_01", "sfx_stat_up_01", "sfx_tgs_logo_01",
            "sfx_trap_10_lava_01", "sfx_tutorial_guide_01", "sfx_tutorial_magiccircle_sommon_01",
        };

        /// <summary>The weapons of ItemStates.Init, in id order (nWeaponID + 0..25).</summary>
        public static readonly string[] WeaponNames =
        {
            "basicWeapon", "oldWeapon", "naturalWeapon", "ddongWeapon", "whiteWeapon", "darkWeapon", "mopWeapon",
            "shovelWeapon", "featherWeapon", "boneWeapon", "fishWeapon", "milestoneWeapon", "morningstarWeapon", "goodWeapon",
            "stickcandyWeapon", "loveWeapon", "moonlightWeapon", "deathWeapon", "manaWeapon", "sfmanaWeapon", "poseidonWeapon",
            "demonWeapon", "devilWeapon", "kingspiritWeapon", "castlemgcWeapon", "angelWeapon",
        };

        /// <summary>The clothes of ItemStates.Init, in id order (nClothID + 0..25).</summary>
        public static readonly string[] ClothNames =
        {
            "basicCloth", "oldCloth", "naturalCloth", "ddongCloth", "whiteCloth", "darkCloth", "blackwhiteCloth",
            "featherCloth", "blingCloth", "boneCloth", "aquaCloth", "wyvernCloth", "lowdemonCloth", "druidCloth", "cupidCloth",
            "kordeathCloth", "deathCloth", "magicwrrCloth", "middemonCloth", "sfmanaCloth", "redCloth", "castlemgcCloth",
            "sfmanalv2Cloth", "angelCloth", "demonCloth", "dragonianCloth",
        };

        /// <summary>The pets of PetStates.Init (the component is the name + "Ctrl").</summary>
        public static readonly string[] PetNames =
        {
            "FireDragonLv1Pet", "FireDragonLv2Pet", "FireDragonLv3Pet", "IceSpiritLv1Pet", "IceSpiritLv2Pet", "IceSpiritLv3Pet",
            "FairyLv1Pet", "FairyLv2Pet", "FairyLv3Pet", "GoldPigLv1Pet", "GoldPigLv2Pet", "GoldPigLv3Pet",
        };

        /// <summary>Registers the Resources prefabs that the scenes load (each scene setup calls it: a registration made
        /// again replaces the last one, and Engine.Reset forgets them).</summary>
        public static void Register()
        {
            // RegisterUi runs first. It rebuilds the WorldUI bubble while bRegistering is set, so
            // the cached worldUi matches the newest registration before the other steps run.
            RegisterUi();
            RegisterSkills();
            RegisterMonsters();
            RegisterStages();
            RegisterLobby();
        }

        // ------------------------------------------------------------------------------------------------ managers' data

        public static List<AudioClip> SoundClips()
        {
            // Makes one clip per entry of SoundNames, in the same order, so the list and the name
            // table line up index by index.
            var li = new List<AudioClip>();
            // The prefix test is ordinal and case-sensitive, so "bgm_boss_01" is passed 60f and
            // "sfx_gacha_01" is passed 1f.
            foreach (string name in SoundNames)
                li.Add(Clip(name, name.StartsWith("bgm", StringComparison.Ordinal) ? 60f : 1f));
            return li;
        }

        /// <summary>Skill icons: the code picks the one whose name holds the skill name in lower case.</summary>
        public static Sprite[] SkillIcons()
        {
            // Makes one sprite per SkillTable key, in the key enumeration order; a key "FireBall"
            // would give the sprite name "icon_skill_fireball".
            var li = new List<Sprite>();
            foreach (string name in SkillTable.Keys)
                li.Add(Sprite("icon_skill_" + name.ToLowerInvariant()));
            return li.ToArray();
        }

        /// <summary>ItemStates' inspector dictionaries: cloth name -> player prefab, weapon name -> weapon prefab, pet name ->
        /// pet prefab, item code -> icon.</summary>
        public static void FillItemStates(ItemStates _items)
        {
            // Each call builds four fresh dictionaries and new player, weapon and pet objects: 26
            // clothes, 26 weapons and 12 pets, keyed by their own names.
            var clothes = new SerializeableDictionary();
            foreach (string name in ClothNames)
                clothes.Add(name, Player(name));
            var weapons = new SerializeableDictionary();
            foreach (string name in WeaponNames)
                weapons.Add(name, Weapon(name));
            var pets = new SerializeableDictionary();
            foreach (string name in PetNames)
                pets.Add(name, Pet(name));
            var icons = new SerializeableDictionary();
            // The key is the code as decimal text and the sprite name adds the same digits to
            // "icon_", so key and icon name always agree.
            foreach (int code in EtcCodes())
                icons.Add(code.ToString(), Sprite("icon_" + code));

            // The fields are named by strings, so renaming a field in ItemStates is not caught at
            // compile time and these names must change with it.
            Set(_items, "dicClothes", clothes);
            Set(_items, "dicWeapons", weapons);
            Set(_items, "dicPet", pets);
            Set(_items, "dicEtcIcons", icons);
        }

        /// <summary>
        /// A lazy iterator that yields four fixed item codes in the order coin, ruby, loon, pet
        /// stone; each enumeration yields them again.
        /// </summary>
        static IEnumerable<int> EtcCodes()
        {
            yield return ItemData.nCoinID;
            yield return ItemData.nRubyID;
            yield return ItemData.nLoonID;
            yield return ItemData.nPetRStone;
        }

        /// <summary>The collection popup's preview bodies ("{cloth}_View"), with a hand that holds the weapon sprite.</summary>
        public static List<GameObject> ClothViews()
        {
            // Gives one preview per cloth in ClothNames order, each named after its cloth with
            // "_View" appended.
            var li = new List<GameObject>();
            foreach (string name in ClothNames)
            {
                GameObject go = Obj(name + "_View");
                go.Comp<SpriteRenderer>();
                go.Child<SpriteRenderer>("Hand/Weapon");
                li.Add(Asset(go));
            }
            return li;
        }

        // ------------------------------------------------------------------------------------------------ player

        /// <summary>
        /// The player of one cloth: tagged "Player", PlayerCtrl with its body parts ("Body", "Head", "Hand/Weapon"), a trigger
        /// hit point ("HitPoint") and the physics the code reads (Rigidbody2D, CircleCollider2D).
        /// </summary>
        public static GameObject Player(string _cloth)
        {
            // The "Player" tag is applied to the root object, and the hit point below gets a tag
            // of its own.
            GameObject go = Tagged(_cloth, "Player");
            var ctrl = go.Comp<PlayerCtrl>();
            // An empty array instead of null, so PlayerCtrl starts with no entries.
            ctrl.onoff = new string[0];
            go.Comp<SpriteRenderer>();
            go.Comp<Animator>();
            go.Comp<Rigidbody2D>();
            // The body collider is solid with radius 0.35, which is wider than the 0.3 trigger of
            // the hit point, so the hit circle lies inside the body.
            go.Comp<CircleCollider2D>().radius = 0.35f;

            go.Child<SpriteRenderer>("Body").sprite = Sprite(_cloth + "_body");
            go.Child<SpriteRenderer>("Head").sprite = Sprite(_cloth + "_head");
            go.Child("Hand").Comp<SpriteRenderer>();
            go.Child<SpriteRenderer>("Hand/Weapon");

            // The hit point is a child of the player, and its Owner points back to the player root
            // so that a hit on this trigger can be traced to the player.
            GameObject hit = Tagged("HitPoint", "HitPoint", go);
            hit.Comp<HitPoint>().Owner = go;
            var col = hit.Comp<CircleCollider2D>();
            col.radius = 0.3f;
            col.isTrigger = true;

            // the bubble the boss cinematics make the player talk in
            TolkBubble(go);
            // the castle mage's robe sparkles
            if (_cloth == "castlemgcCloth")
                go.Child<SpriteRenderer>("Spark").gameObject.Comp<CastlemgcClothSpark>();
            // The sparkle is added only for "castlemgcCloth"; every other cloth has no "Spark"
            // child.
            return Asset(go);
        }

        /// <summary>A weapon: its sprite (copied into the player's hand) and the basic attack it gives.</summary>
        public static GameObject Weapon(string _name)
        {
            GameObject go = Obj(_name);
            go.Comp<SpriteRenderer>().sprite = Sprite(_name);
            var attack = go.Comp<BasicAttackFromWeapon>();
            string[] shot;
            // A weapon with an entry in WeaponAttacks takes its skill name from element 0 and its
            // using string from element 1; any other weapon gets "BaseAttackCtrl".
            attack.strBasicAttackSkillName = WeaponAttacks.TryGetValue(_name, out shot) ? shot[0] : "BaseAttackCtrl";
            // On a miss shot is null, so strUsing becomes empty instead of indexing into nothing.
            attack.strUsing = shot != null ? shot[1] : string.Empty;
            // the legendary ones glow when they shoot
            if (Array.IndexOf(WeaponNames, _name) >= Array.IndexOf(WeaponNames, "moonlightWeapon"))
                go.Child<SpriteRenderer>("Weapon_Glow").gameObject.Comp<WeaponGlow2>();
            return Asset(go);
        }

        /// <summary>A pet: tagged "Pet", its controller ("{name}Ctrl"), the speech bubble and the bullets it shoots.</summary>
        public static GameObject Pet(string _name)
        {
            // The controller type is found by name: "FairyLv2Pet" looks up "FairyLv2PetCtrl", and
            // the added component is cast to PetBase.
            Type type = GameType(_name + "Ctrl");
            GameObject go = Tagged(_name, "Pet");
            go.Comp<SpriteRenderer>().sprite = Sprite(_name);
            go.Comp<Animator>();
            var pet = (PetBase)go.AddComponent(type);
            pet.strName = _name;
            // PetNames holds three levels per kind, so index/3 gives the kind and index%3 gives
            // the level minus one. For example, "IceSpiritLv2Pet" at index 4 gives nType 1 and
            // nLevel 2, and "GoldPigLv3Pet" at index 11 gives 3 and 3.
            pet.nType = Array.IndexOf(PetNames, _name) / 3;
            pet.nLevel = 1 + Array.IndexOf(PetNames, _name) % 3;
            pet.strMals = new[] { "disc_Pet_Ment3", "disc_Pet_Ment4", "disc_Pet_Ment5" };
            pet.strSkill = new[] { "disc_Pet_Ment15" };
            // Outside registration WorldUI returns the cached bubble, so every pet built here
            // points at the one most recently made.
            pet.oriMal = WorldUI();
            // Every call builds its own bullet prefab, so pets do not share a bullet object.
            pet.oriBullet = PetBullet();

            // Each fire dragon level is tested as its own type, and every match gets its own newly
            // built fireball.
            var fireDragon = pet as FireDragonLv1PetCtrl;
            if (fireDragon != null) fireDragon.FireBallOri = PetFireBall();
            var fireDragon2 = pet as FireDragonLv2PetCtrl;
            if (fireDragon2 != null) fireDragon2.FireBallOri = PetFireBall();
            var fireDragon3 = pet as FireDragonLv3PetCtrl;
            if (fireDragon3 != null) fireDragon3.FireBallOri = PetFireBall();

            // A shield child is created for every pet but kept only by the ice spirit levels, and
            // it starts inactive.
            GameObject shield = PetShield(go);
            if (pet is IceSpiritLv1PetCtrl) ((IceSpiritLv1PetCtrl)pet).Shield = shield;
            if (pet is IceSpiritLv2PetCtrl) ((IceSpiritLv2PetCtrl)pet).Shield = shield;
            if (pet is IceSpiritLv3PetCtrl) ((IceSpiritLv3PetCtrl)pet).Shield = shield;

            // Likewise, every pet gets an inactive heal circle child, and only the fairy levels
            // hold a reference to it.
            GameObject heal = HealCircle(go);
            if (pet is FairyLv1PetCtrl) ((FairyLv1PetCtrl)pet).HealCircle = heal;
            if (pet is FairyLv2PetCtrl) ((FairyLv2PetCtrl)pet).HealCircle = heal;
            if (pet is FairyLv3PetCtrl) ((FairyLv3PetCtrl)pet).HealCircle = heal;
            return Asset(go);
        }

        /// <summary>
        /// The shield is a trigger of radius 1 tagged "PetsShield". It stays a child of the pet and
        /// starts inactive, so it is returned without going through Asset.
        /// </summary>
        static GameObject PetShield(GameObject _pet)
        {
            GameObject go = Tagged("Shield", "PetsShield", _pet);
            go.Comp<PetsShieldCtrl>();
            go.Comp<SpriteRenderer>();
            var col = go.Comp<CircleCollider2D>();
            col.radius = 1f;
            col.isTrigger = true;
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Two sprite children, "spr" and "glow", under one parent that is created inactive beneath
        /// the pet.
        /// </summary>
        static GameObject HealCircle(GameObject _pet)
        {
            GameObject go = Obj("HealCircle", _pet);
            go.Child<SpriteRenderer>("spr");
            go.Child<SpriteRenderer>("glow");
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// A small shot with a trigger of radius 0.15, moved by LinearMovable through Bullet.
        /// </summary>
        static GameObject PetBullet()
        {
            GameObject go = Obj("PetBullet");
            go.Comp<PetBulletCtrl>();
            Bullet(go, 0.15f);
            return Asset(go);
        }

        /// <summary>
        /// A larger shot with radius 0.4. The "Fire" particle child is assigned to the controller
        /// after Bullet has set up the collider and mover.
        /// </summary>
        static GameObject PetFireBall()
        {
            GameObject go = Obj("FireDragon_FireBall");
            var ball = go.Comp<FireDragon_FireBallCtrl>();
            Bullet(go, 0.4f);
            ball.Fire = go.Child<ParticleSystem>("Fire");
            return Asset(go);
        }

        /// <summary>What a flying shot needs: a sprite, a trigger circle and the game's linear mover.</summary>
        static void Bullet(GameObject _go, float _radius)
        {
            // The collider is made a trigger, so shots detect overlaps without pushing what they
            // hit.
            _go.Comp<SpriteRenderer>();
            var col = _go.Comp<CircleCollider2D>();
            col.radius = _radius;
            col.isTrigger = true;
            _go.Comp<LinearMovable>();
        }

        // ------------------------------------------------------------------------------------------------ UI prefabs

        static GameObject worldUi;

        /// <summary>The speech bubble over the player and pets: PlayerMalUI with "tolk_s/Text" (registered as
        /// "Prefabs/WorldUI"; the pets hold the last one made).</summary>
        public static GameObject WorldUI()
        {
            // Outside registration an existing bubble is reused. During registration, or when none
            // exists yet, a new one is built, registered as "Prefabs/WorldUI" and cached.
            if (worldUi != null && !bRegistering)
                return worldUi;
            GameObject go = Obj("WorldUI");
            go.Comp<PlayerMalUI>();
            go.Child<Image>("tolk_s");
            Text(go.Child("tolk_s"), "Text");
            worldUi = Prefab("Prefabs/WorldUI", go);
            return worldUi;
        }

        /// <summary>
        /// Set only for the duration of RegisterUi's WorldUI call, which forces a rebuild; at all
        /// other times it is false.
        /// </summary>
        static bool bRegistering;

        static void RegisterUi()
        {
            // Because the flag is cleared right after, later WorldUI calls, such as those from
            // Pet, return this newly registered bubble.
            bRegistering = true;
            WorldUI();
            bRegistering = false;

            // Three minimap markers, each a sprite with a tracker and a "glow" child, registered
            // under "Prefabs/Minimap/" plus their own name.
            foreach (string name in new[] { "MiniPlayer_S", "MiniMob_S", "MiniBoss_S" })
            {
                GameObject mini = Obj(name);
                mini.Comp<SpriteRenderer>();
                mini.Comp<MiniMapTracker_S>();
                mini.Child<SpriteRenderer>("glow");
                Prefab("Prefabs/Minimap/" + name, mini);
            }

            GameObject upgrade = Obj("Weapon_UpgradeEffect");
            upgrade.Comp<ParticleSystem>();
            upgrade.Comp<ParticleSystemRenderer>();
            var effect = upgrade.Comp<WeaponUpgradeEffect>();
            // Ten colours spread evenly from white to red: i/9f gives t = 0 at index 0 (white),
            // about 0.33 at index 3, and 1 at index 9 (red).
            var cols = new Color[10];
            for (int i = 0; i < cols.Length; i++)
                cols[i] = Color.Lerp(Color.white, Color.red, i / 9f);
            Set(effect, "colBase", cols);
            Prefab("Prefabs/Weapon_UpgradeEffect", upgrade);

            // Each entry is folder/prefix. The object name takes the part after the slash, so
            // "Lighting/Light" builds "Light_MagicCircle" and registers it at
            // "Prefabs/Skills/Lighting/Light_MagicCircle".
            foreach (string elem in new[] { "Fire/Fire", "Water/Water", "Lighting/Light", "Wind/Wind" })
            {
                string name = elem.Substring(elem.IndexOf('/') + 1) + "_MagicCircle";
                GameObject circle = Obj(name);
                circle.Comp<SpriteRenderer>();
                circle.Comp<MagicCircle>();
                Prefab("Prefabs/Skills/" + elem + "_MagicCircle", circle);
            }
        }
    }
}
