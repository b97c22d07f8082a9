/*
 * Builds every skill prefab in code and registers each one under its load path. RegisterSkills is
 * the entry point. It builds the weapon attacks first, then the SkillTable entries through Skill,
 * then BasicAttack and Blink through Common, and finally the pooled child shots through
 * SkillChild. Each of these starts from SkillBody's shared set of components and adds a component
 * class that GameType looks up by name. Skill derives cost, cooldown, damage steps and ailment
 * from the element and tier, while Common fixes cheap, flat values. Every name in these tables
 * must match a class exactly, or GameType throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    public static partial class Prefabs
    {
        /// <summary>One skill prefab: where its controller loads it from, its element (0 fire, 1 water, 2 lightning, 3 wind,
        /// 4 common: no skill sound, no magic circle) and the named children its code looks up.</summary>
        public sealed class SkillInfo
        {
            /// <summary>
            /// Full load path: S prefixes "Prefabs/Skills/" to the table's relative path, and Skill
            /// hands it to Prefab.
            /// </summary>
            public string strPath;
            public int nElem;
            /// <summary>
            /// 1 to 6 for the element skills, 0 for the two common entries. Skill turns it into MP
            /// cost, cooldown and damage ratios.
            /// </summary>
            public int nTier;
            /// <summary>
            /// Set by S from nElem alone, never per entry.
            /// </summary>
            public StatusAilments.StatusAilmentsType eAilment;
            /// <summary>
            /// Names of the children SkillBody creates, in order. ChainLighting and ThunderCalling
            /// reach them by index, WaterSpirit by name.
            /// </summary>
            public string[] strChildren;
            public string strChildType;
            /// <summary>
            /// Stays Vector2.zero unless Area sets it; a nonzero value makes Skill reshape the box
            /// collider.
            /// </summary>
            public Vector2 vArea;
        }

        /// <summary>The slot skills (name = component class, name + "Ctrl" = its SkillCtrl) and the common attacks.</summary>
        public static readonly Dictionary<string, SkillInfo> SkillTable = new Dictionary<string, SkillInfo>
        {
            { "FireBolt", S("Fire/FireBolt", 0, 1) },
            { "FireBall", S("Fire/FireBall", 0, 2, "fire/Stamp_fire_stand88") },
            { "FireArrow", S("Fire/FireBow", 0, 3) },
            { "FireWall", S("Fire/FireWall", 0, 4) },
            { "FireExplosion", S("Fire/FireExplosion", 0, 5) },
            { "FireBird", S("Fire/FireBird", 0, 6) },
            { "FireMeteo", S("Fire/Meteo", 0, 6) },
            { "IceBolt", S("Water/IceBolt", 1, 1) },
            { "IceArrow", S("Water/IceBow", 1, 2) },
            { "WaterShield", S("Water/WaterShield", 1, 3, "spr") },
            { "IceStrike", S("Water/IceStrike", 1, 4) },
            { "FrostField", S("Water/FrostField", 1, 5, "par") },
            { "WaterSpirit", S("Water/WaterSpirit", 1, 6, "WaterPump") },
            { "Blizard", S("Water/Blizard", 1, 6) },
            { "WaterBoom", S("Water/WaterBoom", 1, 6, "spr") },
            { "LightingBolt", S("Lighting/LightingBolt", 2, 1) },
            { "LightingBall", S("Lighting/LightingBall", 2, 2) },
            { "ChainLighting", S("Lighting/ChainLighting", 2, 3, "chain0", "chain1", "chain2", "chain3", "chain4", "chain5") },
            { "ElectricShower", S("Lighting/ElectricShower", 2, 4, "spr") },
            { "ElectricBlast", Area(S("Lighting/ElectricBlast", 2, 5, "spark", "spr"), 6f, 1f) },
            { "ThunderCalling", S("Lighting/ThunderCalling", 2, 6, "thunder") },
            { "AirGun", S("Wind/AirGun", 3, 1, "spr") },
            { "WindBlade", S("Wind/WindBlade", 3, 2, "spr (1)") },
            { "BlowAttack", Area(S("Wind/BlowAttack", 3, 3), 5f, 3f) },
            { "WindCutter", S("Wind/WindCutter", 3, 4) },
            { "Accelerate", S("Wind/Accelerate", 3, 5, "spr", "spr (1)", "par") },
            { "Tornado", S("Wind/Tornado", 3, 6) },
            { "EnergyBalt", S("Common/EnergyBalt", 4, 0) },
            { "MoonBlade", S("Common/MoonBlade", 4, 0) },
        };

        /// <summary>
        /// Builds a table entry. Because _children is params, an entry with no names gets an empty
        /// array, not null.
        /// </summary>
        static SkillInfo S(string _path, int _elem, int _tier, params string[] _children)
        {
            // Element 4, or any value outside 0 to 3, keeps no ailment.
            var ail = StatusAilments.StatusAilmentsType.StatusAilments_None;
            if (_elem == 0) ail = StatusAilments.StatusAilmentsType.StatusAilments_Burnning;
            if (_elem == 1) ail = StatusAilments.StatusAilmentsType.StatusAilments_Freezing;
            if (_elem == 2) ail = StatusAilments.StatusAilmentsType.StatusAilments_ElectricShock;
            if (_elem == 3) ail = StatusAilments.StatusAilmentsType.StatusAilments_Slow;
            return new SkillInfo { strPath = "Prefabs/Skills/" + _path, nElem = _elem, nTier = _tier, eAilment = ail, strChildren = _children };
        }

        /// <summary>A skill whose hit area is a box of that length in front of it (a beam, a blow).</summary>
        static SkillInfo Area(SkillInfo _info, float _length, float _width)
        {
            // x is the length and y the width. Skill offsets the box by half the length, so
            // ElectricBlast's (6, 1) gets offset (3, 0) and covers 0 to 6 units ahead.
            _info.vArea = new Vector2(_length, _width);
            return _info;
        }

        /// <summary>The child shots that some skills pool (path -> component class).</summary>
        static readonly Dictionary<string, string> SkillChildTable = new Dictionary<string, string>
        {
            { "Fire/Explosion", "FireExplosionChild" },
            { "Fire/FireArrow", "FireArrowChild" },
            { "Fire/FW_Par", "FireWallChild" },
            { "Fire/M", "MeteoChild" },
            { "Water/IceArrow", "IceArrowChild" },
            { "Water/Ice", "IceStrikeChild" },
            { "Water/WaterBoomChild", "WaterBoomChild" },
            { "Water/BlizardChild", "BlizardChild" },
            { "Lighting/E", "ElectricShowerChild" },
            { "Wind/AirBullet", "AirGunChlid" },
            { "Wind/W", "WindCutterChild" },
        };

        /// <summary>The weapons' basic attacks (BasicAttackFromWeapon): weapon -> its SkillCtrl and the shot it loads from
        /// Prefabs/Skills/Common (none: the controller's own path). Weapons not named here shoot the plain BasicAttack.</summary>
        public static readonly Dictionary<string, string[]> WeaponAttacks = new Dictionary<string, string[]>
        {
            { "oldWeapon", new[] { "OnceAttackCtrl", "OldAttack" } },
            { "naturalWeapon", new[] { "OnceAttackCtrl", "NaturalAttack" } },
            { "ddongWeapon", new[] { "OnceAttackCtrl", "DdongAttack" } },
            { "whiteWeapon", new[] { "TwiceAttackCtrl", "WhiteAttack" } },
            { "darkWeapon", new[] { "TwiceAttackCtrl", "DarkAttack" } },
            { "mopWeapon", new[] { "OnceAttackCtrl", "MopAttack" } },
            { "shovelWeapon", new[] { "OnceAttackCtrl", "ShovelAttack" } },
            { "featherWeapon", new[] { "TwiceAttackCtrl", "FeatherAttack" } },
            { "boneWeapon", new[] { "BoneAttackCtrl", "BoneAttack" } },
            { "fishWeapon", new[] { "TripleAttackCtrl", "FishAttack" } },
            { "milestoneWeapon", new[] { "TripleAttackCtrl", "MilestoneAttack" } },
            { "morningstarWeapon", new[] { "TripleAttackCtrl", "MorningstarAttack" } },
            { "goodWeapon", new[] { "GoodAttackCtrl", "GoodAttack" } },
            { "stickcandyWeapon", new[] { "FourthAttackCtrl", "StickcandyAttack" } },
            { "loveWeapon", new[] { "FourthAttackCtrl", "LoveAttack" } },
            { "moonlightWeapon", new[] { "MoonBladeCtrl", "" } },
            { "deathWeapon", new[] { "DeathAttackCtrl", "DeathAttack" } },
            { "manaWeapon", new[] { "ManaAttackCtrl", "ManaAttack" } },
            { "sfmanaWeapon", new[] { "EnergyBaltCtrl", "" } },
            { "poseidonWeapon", new[] { "PoseidonAttackCtrl", "PoseidonAttack" } },
            { "demonWeapon", new[] { "DemonAttackCtrl", "DemonAttack" } },
            { "devilWeapon", new[] { "DevilAttackCtrl", "DevilAttack" } },
            { "kingspiritWeapon", new[] { "KingSpiritAttackCtrl", "KingSpiritAttack" } },
            { "castlemgcWeapon", new[] { "CastleMgcAttackCtrl", "CastleMgcAttack" } },
            { "angelWeapon", new[] { "AngelAttackCtrl", "AngelAttack" } },
        };

        /// <summary>The shots the weapon attacks split into (their ori* fields) by attack class.</summary>
        static readonly Dictionary<string, string> WeaponAttackChildren = new Dictionary<string, string>
        {
            { "TwiceAttack", "TwiceAttackChild" },
            { "TripleAttack", "TripleAttackChild" },
            { "FourthAttack", "FourthAttackChild" },
            { "GoodAttack", "TripleAttackChild" },
            { "PoseidonAttack", "TripleAttackChild" },
            { "BoneAttack", "TwiceAttackChild" },
            { "DeathAttack", "FourthAttackChild" },
            { "DevilAttack", "DevilAttackChild" },
            { "DemonAttack", "DemonAttackChild" },
            { "KingSpiritAttack", "KingSpiritAttackChild" },
            { "CastleMgcAttack", "CastleMgcAttackChild" },
            { "AngelAttack", "AngelAttackChild" },
        };

        /// <summary>
        /// Turns each WeaponAttacks entry into a common attack prefab, then fills that attack
        /// class's own GameObject fields with freshly built child shots.
        /// </summary>
        static void RegisterWeaponAttacks()
        {
            foreach (string[] attack in WeaponAttacks.Values)
            {
                // moonlightWeapon and sfmanaWeapon have an empty shot name, so nothing is built
                // for them here.
                if (attack[1] == string.Empty)
                    continue;
                // Drops the "Ctrl" suffix, for example "TripleAttackCtrl" becomes "TripleAttack".
                // Weapons sharing a controller build the same class once each, at their own shot
                // path.
                string type = attack[0].Substring(0, attack[0].Length - "Ctrl".Length);
                GameObject go = Common(type, "Prefabs/Skills/Common/" + attack[1]);
                string child;
                // OnceAttack and ManaAttack have no entry, so their prefabs get no split shots.
                if (!WeaponAttackChildren.TryGetValue(type, out child))
                    continue;
                Component skill = go.GetComponent(GameType(type));
                // DeclaredOnly restricts this to public instance fields declared on the attack
                // class itself; GameObject fields inherited from a base class stay unset.
                foreach (var f in skill.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                                                            | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType != typeof(GameObject))
                        continue;
                    // Every field gets its own new shot with one "spr" child, so an attack with
                    // three GameObject fields holds three separate shots of the same child class.
                    GameObject shot = SkillBody(child, new[] { "spr" });
                    shot.AddComponent(GameType(child));
                    f.SetValue(skill, Asset(shot));
                }
            }
        }

        static void RegisterSkills()
        {
            // The weapon attacks come before the skill table, and the child shots come last.
            RegisterWeaponAttacks();
            foreach (KeyValuePair<string, SkillInfo> pair in SkillTable)
                Skill(pair.Key, pair.Value);

            Common("BasicAttack", "Prefabs/Skills/Common/BasicAttack");
            GameObject blink = Common("Blink", "Prefabs/Skills/Common/Blink", "Tail", "start");
            // Replaces the 0.2 s cooldown that Common gives every common attack.
            blink.GetComponent<Blink>().fCoolTime = 3f;

            foreach (KeyValuePair<string, string> pair in SkillChildTable)
                SkillChild("Prefabs/Skills/" + pair.Key, pair.Value);
        }

        /// <summary>
        /// Builds one slot skill. The added component must derive from SkillBaseCtrl, or the cast
        /// throws InvalidCastException.
        /// </summary>
        static GameObject Skill(string _name, SkillInfo _info)
        {
            GameObject go = SkillBody(_name, _info.strChildren);
            var skill = (SkillBaseCtrl)go.AddComponent(GameType(_name));
            skill.strName = _name;
            skill.nElem = _info.nElem;
            // Common entries (element 4) cost 0. Otherwise the cost is the tier with a floor of 1,
            // so FireMeteo at tier 6 costs 6.
            skill.nCost = _info.nElem == 4 ? 0 : Math.Max(1, _info.nTier);
            // Tier 1 gives 3 s and tier 6 gives 8 s; the common MoonBlade and EnergyBalt (tier 0)
            // get 2 s.
            skill.fCoolTime = 2f + _info.nTier;
            skill.eStatusAilmentsType = _info.eAilment;
            // Each base ratio (1, 1.2, 1.4, 1.6, 2, 2.4) is raised by half the tier. Tier 1 gives
            // 1.5, 1.7, 1.9, 2.1, 2.5, 2.9; tier 6 gives 4, 4.2, 4.4, 4.6, 5, 5.4.
            skill.DamageRatioSteps = new[] { 1f + 0.5f * _info.nTier, 1.2f + 0.5f * _info.nTier, 1.4f + 0.5f * _info.nTier,
                                             1.6f + 0.5f * _info.nTier, 2f + 0.5f * _info.nTier, 2.4f + 0.5f * _info.nTier };
            if (skill is WaterShield)
            {
                ((WaterShield)skill).sprState = new[] { Sprite("shield_0"), Sprite("shield_1") };
                // Widens SkillBody's default radius of 0.3.
                go.GetComponent<CircleCollider2D>().radius = 1f;
            }
            if (_name == "ChainLighting")
                for (int i = 0; i < 6; i++)
                {
                    // Child i is taken to be "chainI", because the table lists chain0 to chain5
                    // first and SkillBody creates children in that order.
                    GameObject chain = go.transform.GetChild(i).gameObject;
                    chain.Comp<ChainChild>();
                    chain.Child<SpriteRenderer>("Light");
                    chain.Child<ChainHitChild>("Hit");
                    chain.Child<CircleCollider2D>("Hit").isTrigger = true;
                }
            if (_name == "ThunderCalling")
            {
                // Child 0 is "thunder", the only child the table gives ThunderCalling.
                go.transform.GetChild(0).gameObject.Comp<Thunder>();
                go.transform.GetChild(0).GetComponent<CircleCollider2D>().radius = 2f;
            }
            if (skill is Tornado)
                go.GetComponent<CircleCollider2D>().radius = 1.5f;
            if (_info.vArea != Vector2.zero)
            {
                var box = go.GetComponent<BoxCollider2D>();
                box.size = _info.vArea;
                // Shifting by half the length puts the box's back edge on the shot's origin, so it
                // reaches forward only.
                box.offset = new Vector2(_info.vArea.x / 2f, 0f);
            }
            if (_name == "WaterSpirit")
            {
                // Find returns null without the "WaterPump" child, and .gameObject would then
                // throw; the table supplies that child.
                GameObject pump = go.transform.Find("WaterPump").gameObject;
                pump.Comp<WaterPump>();
                pump.Child<ParticleSystem>("stream");
                var stream = pump.Comp<BoxCollider2D>();
                stream.isTrigger = true;
                stream.size = new Vector2(15f, 1f);
                // A 15 by 1 box offset by 7.5 covers 0 to 15 units in front of the pump.
                stream.offset = new Vector2(7.5f, 0f);
            }
            return Prefab(_info.strPath, go);
        }

        /// <summary>The common attacks (element 4): no MP cost.</summary>
        static GameObject Common(string _name, string _path, params string[] _children)
        {
            // Also builds every weapon attack and Blink, so the component must derive from
            // SkillBaseCtrl.
            GameObject go = SkillBody(_name, _children);
            var skill = (SkillBaseCtrl)go.AddComponent(GameType(_name));
            skill.strName = _name;
            skill.nElem = 4;
            skill.nCost = 0;
            skill.fCoolTime = 0.2f;
            // Six flat ratios of 1, so a common attack's damage does not grow across the steps.
            skill.DamageRatioSteps = new[] { 1f, 1f, 1f, 1f, 1f, 1f };
            return Prefab(_path, go);
        }

        static GameObject SkillChild(string _path, string _type)
        {
            // Every child shot gets the same three children, whatever its path.
            GameObject go = SkillBody(_type, new[] { "area", "spr", "spr (1)" });
            go.AddComponent(GameType(_type));
            if (_type == "FireExplosionChild")
                go.GetComponent<CircleCollider2D>().radius = 2.5f;
            return Prefab(_path, go);
        }

        /// <summary>What a skill's shot holds: sprite, animator, particles, trigger colliders, the linear mover, and named
        /// children with a sprite, an animator and particles.</summary>
        static GameObject SkillBody(string _name, string[] _children)
        {
            GameObject go = Obj(_name);
            // Every skill shot, child shot and weapon shot carries the "Skill" tag.
            go.tag = "Skill";
            go.Comp<SpriteRenderer>();
            go.Comp<Animator>();
            go.Comp<ParticleSystem>();
            var circle = go.Comp<CircleCollider2D>();
            circle.radius = 0.3f;
            // Both colliders are triggers, so shots detect overlaps without physically pushing
            // anything.
            circle.isTrigger = true;
            var box = go.Comp<BoxCollider2D>();
            box.isTrigger = true;
            go.Comp<LinearMovable>();
            go.Comp<AudioSource>();
            go.AddComponent<AudioSource>();
            go.Comp<CustomSoundSource>();
            // A null array is treated as no children.
            foreach (string child in _children ?? new string[0])
            {
                GameObject c = go.Child(child);
                c.Comp<SpriteRenderer>();
                c.Comp<Animator>();
                c.Comp<ParticleSystem>();
                var cc = c.Comp<CircleCollider2D>();
                // Each child gets its own trigger circle, which ChainLighting's "Hit" children and
                // Thunder rely on for hits.
                cc.isTrigger = true;
            }
            return go;
        }

        /// <summary>A class of the game's assembly by name.</summary>
        public static Type GameType(string _name)
        {
            // Assembly.GetType expects a namespace-qualified name, and the table names carry no
            // namespace, so only classes declared outside any namespace resolve.
            Type t = typeof(AppData).Assembly.GetType(_name);
            if (t == null)
                throw new ArgumentException("no game class " + _name);
            return t;
        }
    }
}
