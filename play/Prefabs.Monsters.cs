using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    public static partial class Prefabs
    {
        /// <summary>A monster class's shots (MyOriBullets, each the list of components of that shot) and whether it is a
        /// boss.</summary>
        sealed class MonsterInfo
        {
            /// <summary>
            /// Empty by default rather than null, so a monster with no shots has Length 0.
            /// </summary>
            public string[][] strBullets = new string[0][];
            public bool bBoss;
        }

        /// <summary>The Resources paths the code loads monsters from ("Prefabs/Monsters/{name}") and their classes.</summary>
        static readonly Dictionary<string, string> MonsterPaths = new Dictionary<string, string>
        {
            { "GoblinWrr", "GoblinWrrCtrl" },
            { "GoldGoblin", "GoldGoblinCtrl" },
            { "LoonGolem", "LoonGolemCtrl" },
            { "BlackDragon", "BlackDragonCtrl" },
        };

        static readonly Dictionary<string, GameObject> dicMonsters = new Dictionary<string, GameObject>();

        static void RegisterMonsters()
        {
            // Cleared so that originals from an earlier registration are built again on their next
            // request.
            dicMonsters.Clear();
            // The effects go first: MonsterBody loads "Prefabs/Effects/MonsterBoom" and
            // "HitEffects" and would get nothing before they exist.
            RegisterEffects();
            RegisterMonsterShots();
            // These are not put in dicMonsters, so MonsterOriginal builds its own asset even for a
            // class registered here.
            foreach (KeyValuePair<string, string> pair in MonsterPaths)
                Prefab("Prefabs/Monsters/" + pair.Key, MonsterBody(pair.Value));
        }

        /// <summary>The monster originals a builder instantiates by class name (one asset per class).</summary>
        public static GameObject MonsterOriginal(string _type)
        {
            GameObject go;
            // The == null test also catches a cached asset that has been destroyed, which is then
            // built again.
            if (!dicMonsters.TryGetValue(_type, out go) || go == null)
            {
                go = Engine.BuildAsset(() => MonsterBody(_type));
                dicMonsters[_type] = go;
            }
            return go;
        }

        /// <summary>The builders' originals: every class the stage data names (the chapters' families and bosses).</summary>
        public static List<GameObject> MonsterOriginals()
        {
            var li = new List<GameObject>();
            // ChapterBosses is read with the same index, so both arrays must have the same length.
            for (int i = 0; i < ChapterFamilies.Length; i++)
                foreach (string type in ChapterFamilies[i].Concat(ChapterBosses[i]))
                    li.Add(MonsterOriginal(type));
            return li;
        }

        /// <summary>
        /// A monster: tagged "Enemy", its class, the body parts the code recolours ("Body", "Head", "Weapon"), a trigger hit
        /// point ("HitPoint"), attack and detect ranges, the hit and death effects, and its shots.
        /// </summary>
        static GameObject MonsterBody(string _type)
        {
            MonsterInfo mi = ShotsOf(_type);

            // Every "Ctrl" is removed, not just the ending: "GoblinWrrCtrl" gives the name
            // "GoblinWrr".
            GameObject go = Tagged(_type.Replace("Ctrl", ""), "Enemy");
            go.Comp<SpriteRenderer>();
            go.Comp<Animator>();
            go.Comp<CustomSoundSource>();
            go.Comp<Rigidbody2D>();
            // The body collider is not a trigger. Its radius is 1 for a boss and 0.4 otherwise,
            // the same as the hit point below.
            go.Comp<CircleCollider2D>().radius = mi.bBoss ? 1f : 0.4f;
            foreach (string part in new[] { "Body", "Head", "Weapon" })
                go.Child<SpriteRenderer>(part);
            // a monster with no shots hurts the player its swung weapon touches (the hook thrower's weapon is its hook)
            if (mi.strBullets.Length == 0 && _type != "BerserkerZombieCtrl")
                HitBox<MonsterWeapon>(go.transform.Find("Weapon").gameObject, 0.8f);

            GameObject hit = Tagged("HitPoint", "HitPoint", go);
            hit.Comp<HitPoint>().Owner = go;
            var hc = hit.Comp<CircleCollider2D>();
            hc.radius = mi.bBoss ? 1f : 0.4f;
            hc.isTrigger = true;
            foreach (string range in new[] { "AttRange", "DetectRange" })
                go.Child<CircleCollider2D>(range).isTrigger = true;
            // The attack point starts switched off; its collider and MonsterAttackPoint are added
            // while it is off.
            HitBox<MonsterAttackPoint>(Obj("attpoint", go, false), 0.8f);
            if (mi.bBoss)
                TolkBubble(go);

            // The class is added only after the children, hit point and ranges exist. It must
            // derive from MonsterBase, or the cast throws.
            var mob = (MonsterBase)go.AddComponent(GameType(_type));
            mob.info.bBoss = mi.bBoss;
            // For example, "GoblinWrrCtrl" gives "disc_GoblinWrr".
            mob.strNameDisc = "disc_" + _type.Replace("Ctrl", "");
            mob.DieAnimation = Resources.Load<GameObject>("Prefabs/Effects/MonsterBoom");
            mob.HitAnimation = Resources.Load<GameObject>("Prefabs/Effects/HitEffects");
            mob.matState = new Material[0];
            var bullets = new GameObject[mi.strBullets.Length];
            for (int i = 0; i < bullets.Length; i++)
            {
                // Shots are named after the class and their index, for example "GoblinWrrCtrl_b0".
                bullets[i] = MonsterBullet(_type + "_b" + i, mi.strBullets[i]);
                // the flame sword and the chain ball are the boss's own parts: no code gives them their Owner
                foreach (MonsterBulletBaseCtrl held in bullets[i].GetComponentsInChildren<MonsterBulletBaseCtrl>())
                    if (held is BalrogFlameSwordCtrl || held is RedDragonChainBallCtrl)
                    {
                        held.Owner = go;
                        // A held shot becomes a switched-off child of the boss, still listed in
                        // MyOriBullets.
                        bullets[i].transform.SetParent(go.transform);
                        bullets[i].SetActive(false);
                    }
            }
            mob.MyOriBullets = bullets;
            // This runs after the fields above are set, so only this class's own GameObject fields
            // that are still null get parts.
            Parts(mob);
            DressMonster(mob);
            return go;
        }

        /// <summary>A trigger circle of that radius with the component T that hurts what it touches.</summary>
        static T HitBox<T>(GameObject _go, float _radius) where T : Component
        {
            var col = _go.Comp<CircleCollider2D>();
            col.radius = _radius;
            col.isTrigger = true;
            return _go.Comp<T>();
        }

        /// <summary>A monster's shot: tagged "EnemyBullet", its components, a trigger circle, the linear mover, and the
        /// children its code looks up.</summary>
        static GameObject MonsterBullet(string _name, string[] _types)
        {
            GameObject go = Tagged(_name, "EnemyBullet");
            go.Comp<SpriteRenderer>();
            go.Comp<Animator>();
            var col = go.Comp<CircleCollider2D>();
            col.radius = 0.2f;
            col.isTrigger = true;
            go.Comp<LinearMovable>();
            // Each child carries both a sprite renderer and particles, as Child reuses the object
            // made by the first call.
            foreach (string child in new[] { "Check", "Thron", "DieParticle" })
            {
                go.Child<SpriteRenderer>(child);
                go.Child<ParticleSystem>(child);
            }
            foreach (string t in _types)
                Parts(go.AddComponent(GameType(t)));
            DressShot(go);
            // The Blast it uses is the part that Parts made just above, unless the class set one
            // itself.
            var blast = go.GetComponent<BlackDragonBlastCtrl>();
            if (blast != null)
            {
                // the blast is 6 long along the shot's facing (its right), from the muzzle
                var box = blast.Blast.Comp<BoxCollider2D>();
                box.isTrigger = true;
                box.size = new Vector2(6f, 1f);
                // An offset of half the length, 3 of 6, makes the box run from 0 to 6 along local
                // x instead of centring on the shot.
                box.offset = new Vector2(3f, 0f);
                blast.Blast.Comp<BlackDragon_Blast>();
            }
            // The shot is made an asset only once all its components and parts are in place.
            return Asset(go);
        }

        /// <summary>The class's own unset GameObject fields (Head, FirePos, Circle, Blast, oriDust1, ...; not those of
        /// the game's base classes) as child parts with a sprite, an animator, particles and a trigger circle.</summary>
        static void Parts(Component _c)
        {
            // Only public fields declared on this exact class are filled; inherited and non-public
            // fields are skipped.
            foreach (var f in _c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                                                     | System.Reflection.BindingFlags.DeclaredOnly))
            {
                // Fields that already hold an object are kept, so a second call adds nothing.
                if (f.FieldType != typeof(GameObject) || f.GetValue(_c) != null)
                    continue;
                GameObject part = Obj(f.Name, _c.gameObject);
                part.Comp<SpriteRenderer>();
                part.Comp<Animator>();
                part.Comp<ParticleSystem>();
                part.Comp<CircleCollider2D>().isTrigger = true;
                f.SetValue(_c, part);
            }
        }

        /// <summary>A plain effect asset: a sprite, an animator and particles.</summary>
        public static GameObject Effect(string _name)
        {
            GameObject go = Obj(_name);
            go.Comp<SpriteRenderer>();
            go.Comp<Animator>();
            go.Comp<ParticleSystem>();
            return Asset(go);
        }

        /// <summary>Effects the monsters use: the damage numbers, the coin, the status ailments, the hit and death effects.</summary>
        static void RegisterEffects()
        {
            GameObject font = Obj("DamageFont");
            font.Comp<DamageFont>().txtDamage = Text(font, "txtDamage");
            Prefab("Prefabs/DamageFont", font);

            GameObject coin = Obj("Coin");
            coin.Comp<SpriteRenderer>();
            coin.Comp<CoinCtrl>();
            Prefab("Prefabs/Coin", coin);

            GameObject sa = Obj("StatusAilments");
            sa.Comp<StatusAilments>();
            foreach (string e in new[] { "SA_Burn_Effect", "SA_Freeze_Effect", "SA_Electric_Effect", "SA_Slow_Effect" })
                sa.Child<ParticleSystem>(e);
            Prefab("Prefabs/StatusAilments", sa);

            GameObject boom = Obj("MonsterBoom");
            boom.Comp<SpriteRenderer>();
            boom.Comp<Animator>();
            boom.Comp<MonsterBoom>();
            Prefab("Prefabs/Effects/MonsterBoom", boom);

            GameObject hits = Obj("HitEffects");
            var effects = hits.Comp<MonsterHitEffects>();
            var liHits = new List<GameObject>();
            for (int i = 0; i < 5; i++)
            {
                GameObject h = Obj("hit" + i, hits);
                h.Comp<SpriteRenderer>();
                h.Comp<Animator>();
                liHits.Add(h);
            }
            // Set by name through reflection. It throws if MonsterHitEffects has no field of that
            // name, and SetValue rejects a field type that cannot take a List<GameObject>.
            Set(effects, "liHits", liHits);
            Prefab("Prefabs/Effects/HitEffects", hits);
        }

        // ------------------------------------------------------------------------------------------------ walls, stage objects

        /// <summary>The wall originals in the builders' order: wood, stone, iron, invisible, normal, don't-go ground.</summary>
        public static List<GameObject> WallOriginals()
        {
            // Wood and stone walls share StoneBaseCtrl and differ only by name, so the position in
            // this list tells them apart.
            return new List<GameObject>
            {
                Wall("WoodWall", typeof(StoneBaseCtrl), "Stone"),
                Wall("StoneWall", typeof(StoneBaseCtrl), "Stone"),
                Wall("IronWall", typeof(IronWallCtrl), "Stone"),
                Wall("InvisiableWall", typeof(InvisiableWallCtrl), "Stone"),
                Wall("NormalWall", typeof(NormalWallCtrl), "Stone"),
                Wall("DontGround", typeof(DontGroundCtrl), "DontGo"),
            };
        }

        static GameObject Wall(string _name, Type _type, string _tag)
        {
            GameObject go = Tagged(_name, _tag);
            go.Comp<SpriteRenderer>();
            go.Comp<BoxCollider2D>();
            // The type must be a Component, as AddComponent(Type) needs.
            go.AddComponent(_type);
            return Asset(go);
        }

        /// <summary>The stage-object originals (gimmicks) that stage data can name.</summary>
        public static List<GameObject> StageObjOriginals()
        {
            var li = new List<GameObject>();
            foreach (string type in new[] { "LavaTrap", "GroundThron", "HPDrink", "MPDrink", "BubbleCtrl", "Rasor_type1", "Rasor_type2", "LightObjCtrl" })
            {
                GameObject go = Obj(type);
                go.Comp<SpriteRenderer>();
                // the drinks switch their box off once drunk
                Collider2D col = type.EndsWith("Drink") ? go.Comp<BoxCollider2D>() : go.Comp<CircleCollider2D>();
                col.isTrigger = true;
                go.AddComponent(GameType(type));
                DressStageObj(go);
                li.Add(Asset(go));
            }
            return li;
        }

        // ------------------------------------------------------------------------------------------------ stage data

        /// <summary>Per chapter, the monster families its stages send in turn.</summary>
        public static readonly string[][] ChapterFamilies =
        {
            new[] { "GoblinWrrCtrl", "GoblinNgtCtrl", "GoblinArcCtrl", "GoblinArc2Ctrl", "GoblinMgcCtrl", "GoblinMgc2Ctrl", "GoblinChpCtrl" },
            new[] { "OrcWrrCtrl", "OrcNgtCtrl", "OrcArcCtrl", "OrcArc2Ctrl", "OrcMgcCtrl", "OrcMgc2Ctrl", "OrcChpCtrl" },
            new[] { "BombBugCtrl", "DropBugCtrl", "TongsBugCtrl", "BigBeeCtrl", "BigBee2Ctrl", "BigBee3Ctrl" },
            new[] { "MermanWrrCtrl", "MermanMgcCtrl", "MermanSprCtrl", "LizardWrrCtrl", "LizardSprCtrl", "CrapmanCtrl" },
            new[] { "OgreCtrl", "Ogre2Ctrl", "Ogre3Ctrl", "BeholderCtrl", "Beholder2Ctrl", "SeerCtrl" },
            new[] { "SkeletonWrrCtrl", "SkeletonWrr2Ctrl", "SkeletonArcCtrl", "SkeletonMgcCtrl", "SpecterWrrCtrl", "SpecterMgcCtrl", "BerserkerZombieCtrl" },
            new[] { "HarpyCtrl", "Harpy2Ctrl", "Harpy3Ctrl", "GryphonCtrl", "StoneGolemCtrl", "RockSpiritCtrl" },
            new[] { "FireSpiritCtrl", "FireSpirit2Ctrl", "FireBearCtrl", "LavaGolemCtrl", "MinotaursCtrl", "Minotaurs2Ctrl" },
            new[] { "RedOrcWrrCtrl", "RedOrcMgcCtrl", "FallenMgcCtrl", "FallenFireMgcCtrl", "TrollWrrCtrl", "TrollMgcCtrl", "TrollMgc2Ctrl" },
            new[] { "DragonianCtrl", "Dragonian2Ctrl", "DragonPrayerCtrl", "DragonPrayer2Ctrl", "WyvernCtrl" },
        };

        /// <summary>Per chapter, its bosses in the order its Stage{N}Cinematic reads them (its fifth stage holds the first);
        /// the seventh's gargoyle has no class, so the tree stands in.</summary>
        public static readonly string[][] ChapterBosses =
        {
            new[] { "GoblinRoadCtrl" }, new[] { "OrcRoadCtrl" }, new[] { "MantismanCtrl" }, new[] { "SawCtrl", "HammerCtrl" },
            new[] { "CyclopsCtrl" }, new[] { "GrimReaperCtrl" }, new[] { "BossTreeCtrl" }, new[] { "CerberusCtrl" },
            new[] { "BalrogCtrl" }, new[] { "RedDragonCtrl" },
        };

        /// <summary>The bosses' patterns by the names their code gives them (liPattern_Kor).</summary>
        public static readonly Dictionary<string, string[]> BossPatterns = new Dictionary<string, string[]>
        {
            { "BossTreeCtrl", new[] { "나뭇잎5갈래", "팔직선공격", "팔휘적휘적", "작은나무소환" } },
            { "GoblinRoadCtrl", new[] { "2단부채꼴", "코코볼" } },
            { "OrcRoadCtrl", new[] { "도끼투척", "회전발사", "부채꼴발사" } },
            { "RedDragonCtrl", new[] { "불화살", "브레스", "꼬리공격", "코코볼", "메테오", "사슬" } },
            { "CyclopsCtrl", new[] { "직선공격", "철퇴뿜뿜", "복합탄막", "눈알공격", "난사" } },
            { "MantismanCtrl", new[] { "원형탄막", "결계공격", "칼날발사", "탱탱볼" } },
            { "HammerCtrl", new[] { "망치탄막", "물고기공격" } },
            { "SawCtrl", new[] { "이중공격", "회전공격" } },
            { "CerberusCtrl", new[] { "뼈다귀", "브레스공격", "이중공격", "옆면공격", "발도장", "파형공격" } },
            { "GrimReaperCtrl", new[] { "탄막공격", "낫공격", "유령방출", "이중회전", "링" } },
            { "BalrogCtrl", new[] { "탄막", "검공격", "날개공격", "불꽃패턴", "구슬패턴", "검휘두르기" } },
            { "LoonGolemCtrl", new[] { "연속공격", "충격파", "눈에서빔" } },
            { "BlackDragonCtrl", new[] { "교차공격", "보석공격", "회전공격", "멈칫공격" } },
        };

        static void RegisterStages()
        {
            // the tutorial: three waves of goblins, then the tree boss (the builder's sixth wave)
            var tuto = new StageWaves();
            // Waves 3 and 4 stay empty; Build gives their timer of 0 the value 1.
            tuto.Wave(0, 6f, "GoblinWrrCtrl", 3, 3f);
            tuto.Wave(1, 8f, "GoblinWrrCtrl", 4, 4f);
            tuto.Wave(2, 8f, "GoblinWrrCtrl", 5, 4f);
            tuto.Wave(5, 10f, "BossTreeCtrl", 1, 60f);
            Prefab("Prefabs/instage/StageMonsterData/stage_in_mob_tutorial", tuto.Build("stage_in_mob_tutorial"));

            GameObject statics = Obj("step_in_statics_tutorial");
            var sd = statics.Comp<StaticsData>();
            sd.nDontAreas = 1;
            sd.liWalls.Add(new StaticsData.WallData { strType = "DontGroundCtrl", strUUID = "tuto-gate", vPos = new Vector3(0f, 6f, 0f), vScale = new Vector3(4f, 1f, 1f) });
            Prefab("Prefabs/instage/StageSteps/step_in_statics_tutorial", statics);

            // the daily dungeons (101 gold goblins, 102 the loon golem) and the world boss (103)
            var gold = new StageWaves();
            // Twelve goblins 30 degrees apart on the circle, with 5 HP, 0 attack and 100 coins
            // each.
            gold.Wave(0, 1f, "GoldGoblinCtrl", 12, 5f, 0f, 100);
            Prefab("Prefabs/instage/StageMonsterData/stage_in_mob_101", gold.Build("stage_in_mob_101"));
            GameObject goldWalls = Obj("step_in_statics_101");
            var gw = goldWalls.Comp<StaticsData>();
            foreach (Vector3 p in new[] { new Vector3(-4f, 2f, 0f), new Vector3(4f, -2f, 0f) })
                gw.liWalls.Add(new StaticsData.WallData { strType = "GoldWallCtrl", vPos = p });
            Prefab("Prefabs/instage/StageSteps/step_in_statics_101", goldWalls);

            var loon = new StageWaves();
            // One golem with 500 HP, attack 2 and no coins.
            loon.Wave(0, 1f, "LoonGolemCtrl", 1, 500f, 2f, 0);
            Prefab("Prefabs/instage/StageMonsterData/stage_in_mob_102", loon.Build("stage_in_mob_102"));
            GameObject loonWalls = Obj("step_in_statics_102");
            loonWalls.Comp<StaticsData>().liWalls.Add(new StaticsData.WallData { strType = "DontGroundCtrl", vPos = new Vector3(0f, 6f, 0f), vScale = new Vector3(8f, 1f, 1f) });
            Prefab("Prefabs/instage/StageSteps/step_in_statics_102", loonWalls);

            var boss = new StageWaves();
            boss.Wave(0, 1f, "BlackDragonCtrl", 1, 5000f, 3f, 0);
            GameObject bossData = boss.Build("stage_in_mob_103");
            bossData.GetComponent<StageData>().liUsingType.Add("BlackDragonCtrl");
            Prefab("Prefabs/instage/StageMonsterData/stage_in_mob_103", bossData);

            Prefab("Prefabs/instage/Objs/GoldWall", Wall("GoldWall", typeof(GoldWallCtrl), "Stone"));
            // the loon dungeon's tiles bounce the player back
            GameObject tile = Wall("DontGround", typeof(DontGroundCtrl), "DontGo");
            tile.Comp<LoonCrashTile>();
            Prefab("Prefabs/instage/Objs/DontGround", tile);

            // the hundred stages: waves of the chapter's families in turn, growing with the stage; the chapter's first boss
            // on its fifth stage and all its bosses on its tenth
            for (int stage = 1; stage <= 100; stage++)
            {
                // The stage's index in its chapter, 0 to 9; stages 1 to 100 use chapter indices 0
                // to 9, so the chapter arrays need ten entries.
                int step = (stage - 1) % 10;
                string[] families = ChapterFamilies[(stage - 1) / 10];
                string[] bosses = ChapterBosses[(stage - 1) / 10];
                float hp = 2f + stage;
                var waves = new StageWaves();
                // Stage 15 gives step 4 and chapter index 1, 17 HP and attack 2.5. Waves 0 to 2
                // then hold 3, 4 and 5 monsters, and waves 1 and 2 start at family 3 and family 7,
                // taken modulo the family count.
                waves.Wave(0, 3f, families, 2 + step / 3, hp, 1f + stage * 0.1f);
                waves.Wave(1, 8f, families, 3 + step / 3, hp, 1f + stage * 0.1f, 1, 2 + step / 3);
                waves.Wave(2, 8f, families, 4 + step / 3, hp, 1f + stage * 0.1f, 1, 5 + step / 3 * 2);
                // Step 4 or 9 means the 5th and 10th stage of each chapter, for example stages 15
                // and 20.
                if (step % 5 == 4)
                    waves.Wave(5, 10f, bosses, step == 9 ? bosses.Length : 1, 40f * (1 + stage / 10), 2f + stage * 0.2f, 50);
                Prefab("Prefabs/instage/StageMonsterData/stage_in_mob_" + stage, waves.Build("stage_in_mob_" + stage));

                // a potion, and a lava trap tied to the stone wall
                GameObject objs = Obj("stage_in_obj_" + stage);
                var od = objs.Comp<StageObjsData>();
                od.liObjs.Add(new StageObjsData.StageObjData { strType = "HPDrink", strUUID = "drink", vPos = new Vector3(-3f, -3f, 0f) });
                od.liObjs.Add(new StageObjsData.StageObjData { strType = "LavaTrap", strUUID = "lava", vPos = new Vector3(3f, 3f, 0f),
                                                               strConnectedType = "StoneWallCtrl", strConnectedUUID = "stone" });
                Prefab("Prefabs/instage/StageObjs/stage_in_obj_" + stage, objs);

                // a wood and a stone wall off the monsters' circle
                GameObject walls = Obj("step_in_statics_" + stage);
                var wd = walls.Comp<StaticsData>();
                wd.nWoods = 1;
                wd.nStones = 1;
                wd.liWalls.Add(new StaticsData.WallData { strType = "WoodWallCtrl", strUUID = "wood", vPos = new Vector3(-7f, 0f, 0f) });
                wd.liWalls.Add(new StaticsData.WallData { strType = "StoneWallCtrl", strUUID = "stone", vPos = new Vector3(7f, 0f, 0f), vScale = new Vector3(1f, 3f, 1f) });
                // the arenas of Cerberus and the red dragon have a gate that their cinematics open
                if (step % 5 == 4 && (bosses[0] == "CerberusCtrl" || bosses[0] == "RedDragonCtrl"))
                {
                    wd.nDontAreas = 1;
                    wd.liWalls.Add(new StaticsData.WallData { strType = "DontGroundCtrl", strUUID = "gate", vPos = new Vector3(0f, 9f, 0f), vScale = new Vector3(6f, 1f, 1f) });
                }
                Prefab("Prefabs/instage/StageSteps/step_in_statics_" + stage, walls);
            }
        }

        /// <summary>Builds a StageData: six waves (timer, positions on a circle, monster data, class names).</summary>
        public sealed class StageWaves
        {
            /// <summary>
            /// There are always exactly six waves; an index outside 0 to 5 throws.
            /// </summary>
            readonly StageData.WaveData[] waves =
            {
                new StageData.WaveData(), new StageData.WaveData(), new StageData.WaveData(),
                new StageData.WaveData(), new StageData.WaveData(), new StageData.WaveData(),
            };

            public void Wave(int _idx, float _timer, string _type, int _count, float _hp, float _att = 1f, int _coin = 1)
            {
                Wave(_idx, _timer, new[] { _type }, _count, _hp, _att, _coin);
            }

            /// <summary>A wave of the classes in turn from _first on; a boss gets its patterns, all in one sequence.</summary>
            public void Wave(int _idx, float _timer, string[] _types, int _count, float _hp, float _att = 1f, int _coin = 1, int _first = 0)
            {
                StageData.WaveData w = waves[_idx];
                w.fThum = _timer;
                for (int i = 0; i < _count; i++)
                {
                    // The monsters are spread evenly: a count of 4 gives 0, 90, 180 and 270
                    // degrees. A count of 0 adds nothing.
                    float deg = 360f / _count * i;
                    string type = _types[(_first + i) % _types.Length];
                    // Each monster gets its own data object, so changing one changes no other.
                    var data = new MonsterBase.InfoFromEditor { bDirty = true, fMaxHP = _hp, fAtt = _att, nHaveCoin = _coin, fMoveSpeed = 1.5f };
                    string[] patterns;
                    if (BossPatterns.TryGetValue(type, out patterns))
                    {
                        data.liPattern_Kor.AddRange(patterns);
                        // Patterns A and B give "(A:5),(B:5)".
                        data.liSeq.Add(string.Join(",", patterns.Select(p => "(" + p + ":5)")));
                    }
                    // The point lies at radius 5: 90 degrees gives (0, 5). The product is a
                    // Vector3, and the cast drops z.
                    w.liPosInWave.Add((Vector2)(Quaternion.Euler(0f, 0f, deg) * Vector2.right * 5f));
                    w.liDataInWave.Add(data);
                    w.liTypes.Add(type);
                }
            }

            public GameObject Build(string _name)
            {
                GameObject go = Obj(_name);
                var data = go.Comp<StageData>();
                for (int i = 0; i < waves.Length; i++)
                {
                    // A timer of 0 or less becomes 1. The change is made to this builder's own
                    // WaveData, and a second Build would share those same objects.
                    if (waves[i].fThum <= 0f)
                        waves[i].fThum = 1f;
                    data.liWaves.Add(waves[i]);
                }
                return go;
            }
        }
    }
}
