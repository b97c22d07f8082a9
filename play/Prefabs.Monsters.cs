using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.Kit;

namespace Play
{
    public static partial class Prefabs
    {
        /// <summary>Per monster class: its shots (MyOriBullets, each the list of components of that shot) and the extra
        /// named children its code looks up.</summary>
        sealed class MonsterInfo
        {
            public string[][] strBullets = new string[0][];
            public string[] strChildren = new string[0];
            public bool bBoss;
        }

        static readonly Dictionary<string, MonsterInfo> MonsterTable = new Dictionary<string, MonsterInfo>
        {
            { "GoblinWrrCtrl", new MonsterInfo() },
            { "GoldGoblinCtrl", new MonsterInfo() },
            { "LoonGolemCtrl", new MonsterInfo
                {
                    bBoss = true,
                    strBullets = new[] { new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" } },
                    strChildren = new[] { "eye_l", "eye_r" },
                } },
            { "BlackDragonCtrl", new MonsterInfo
                {
                    bBoss = true,
                    strBullets = new[] { new[] { "BlackDragonBlastCtrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" },
                                         new[] { "BulletCtrl" }, new[] { "LinearRotatable" } },
                } },
            { "BossTreeCtrl", new MonsterInfo
                {
                    bBoss = true,
                    strBullets = new[] { new[] { "BulletCtrl" }, new[] { "TreeThron" }, new[] { "MiniTree" } },
                    strChildren = new[] { "Weapon (1)" },
                } },
        };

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
            dicMonsters.Clear();
            RegisterEffects();
            RegisterMonsterShots();
            foreach (KeyValuePair<string, string> pair in MonsterPaths)
                Prefab("Prefabs/Monsters/" + pair.Key, MonsterBody(pair.Value));
        }

        /// <summary>The monster originals a builder instantiates by class name (one asset per class).</summary>
        public static GameObject MonsterOriginal(string _type)
        {
            GameObject go;
            if (!dicMonsters.TryGetValue(_type, out go) || go == null)
            {
                go = Asset(MonsterBody(_type));
                dicMonsters[_type] = go;
            }
            return go;
        }

        /// <summary>The tutorial builder's originals (every class its stage data names).</summary>
        public static List<GameObject> MonsterOriginals()
        {
            var li = new List<GameObject>();
            foreach (string type in MonsterTable.Keys)
                li.Add(MonsterOriginal(type));
            return li;
        }

        /// <summary>
        /// A monster: tagged "Enemy", its class, the body parts the code recolours ("Body", "Head", "Weapon"), a trigger hit
        /// point ("HitPoint"), attack and detect ranges, the hit and death effects, and its shots.
        /// </summary>
        static GameObject MonsterBody(string _type)
        {
            MonsterInfo mi;
            if (!MonsterTable.TryGetValue(_type, out mi))
                mi = ShotsOf(_type);

            GameObject go = Tagged(_type.Replace("Ctrl", ""), "Enemy");
            go.Comp<SpriteRenderer>();
            go.Comp<Animator>();
            go.Comp<CustomSoundSource>();
            go.Comp<Rigidbody2D>();
            go.Comp<CircleCollider2D>().radius = mi.bBoss ? 1f : 0.4f;
            foreach (string part in new[] { "Body", "Head", "Weapon" })
                go.Child<SpriteRenderer>(part);
            foreach (string child in mi.strChildren)
                go.Child<SpriteRenderer>(child);

            GameObject hit = Tagged("HitPoint", "HitPoint", go);
            hit.Comp<HitPoint>().Owner = go;
            var hc = hit.Comp<CircleCollider2D>();
            hc.radius = mi.bBoss ? 1f : 0.4f;
            hc.isTrigger = true;
            foreach (string range in new[] { "AttRange", "DetectRange" })
                go.Child<CircleCollider2D>(range).isTrigger = true;
            Obj("attpoint", go, false);
            if (mi.bBoss)
            {
                GameObject tolk = Obj("Tolk", go);
                var bt = tolk.Comp<BossTolk>();
                bt.Bubble = Image(tolk, "Bubble").gameObject;
                bt.txtTolk = Text(bt.Bubble, "Text");
                bt.Bubble.SetActive(false);
            }

            var mob = (MonsterBase)go.AddComponent(GameType(_type));
            mob.info.bBoss = mi.bBoss;
            mob.strNameDisc = "disc_" + _type.Replace("Ctrl", "");
            mob.DieAnimation = Resources.Load<GameObject>("Prefabs/Effects/MonsterBoom");
            mob.HitAnimation = Resources.Load<GameObject>("Prefabs/Effects/HitEffects");
            mob.matState = new Material[0];
            var bullets = new GameObject[mi.strBullets.Length];
            for (int i = 0; i < bullets.Length; i++)
                bullets[i] = MonsterBullet(_type + "_b" + i, mi.strBullets[i]);
            mob.MyOriBullets = bullets;
            Parts(mob);
            DressMonster(mob);
            return go;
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
            foreach (string child in new[] { "Check", "Thron", "DieParticle" })
            {
                go.Child<SpriteRenderer>(child);
                go.Child<ParticleSystem>(child);
            }
            foreach (string t in _types)
                Parts(go.AddComponent(GameType(t)));
            DressShot(go);
            var blast = go.GetComponent<BlackDragonBlastCtrl>();
            if (blast != null)
            {
                blast.Blast.Comp<BoxCollider2D>().isTrigger = true;
                blast.Blast.Comp<BlackDragon_Blast>();
            }
            return Asset(go);
        }

        /// <summary>The class's own unset GameObject fields (Head, FirePos, Circle, Blast, oriDust1, ...; not those of
        /// the game's base classes) as child parts with a sprite, an animator, particles and a trigger circle.</summary>
        static void Parts(Component _c)
        {
            foreach (var f in _c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                                                     | System.Reflection.BindingFlags.DeclaredOnly))
            {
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
            Set(effects, "liHits", liHits);
            Prefab("Prefabs/Effects/HitEffects", hits);
        }

        // ------------------------------------------------------------------------------------------------ walls, stage objects

        /// <summary>The wall originals in the builders' order: wood, stone, iron, invisible, normal, don't-go ground.</summary>
        public static List<GameObject> WallOriginals()
        {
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
                Collider2D col = type.EndsWith("Drink") ? (Collider2D)go.Comp<BoxCollider2D>() : go.Comp<CircleCollider2D>();
                col.isTrigger = true;
                go.AddComponent(GameType(type));
                DressStageObj(go);
                li.Add(Asset(go));
            }
            return li;
        }

        // ------------------------------------------------------------------------------------------------ stage data

        static void RegisterStages()
        {
            // the tutorial: three waves of goblins, then the tree boss (the builder's sixth wave)
            var tuto = new StageWaves();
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
            gold.Wave(0, 1f, "GoldGoblinCtrl", 12, 5f, 0f, 100);
            Prefab("Prefabs/instage/StageMonsterData/stage_in_mob_101", gold.Build("stage_in_mob_101"));
            GameObject goldWalls = Obj("step_in_statics_101");
            var gw = goldWalls.Comp<StaticsData>();
            foreach (Vector3 p in new[] { new Vector3(-4f, 2f, 0f), new Vector3(4f, -2f, 0f) })
                gw.liWalls.Add(new StaticsData.WallData { strType = "GoldWallCtrl", vPos = p });
            Prefab("Prefabs/instage/StageSteps/step_in_statics_101", goldWalls);

            var loon = new StageWaves();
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
            Prefab("Prefabs/instage/Objs/DontGround", Wall("DontGround", typeof(DontGroundCtrl), "DontGo"));

            // the hundred stages: goblin waves growing with the stage, a boss every tenth stage
            for (int stage = 1; stage <= 100; stage++)
            {
                int step = (stage - 1) % 10;
                float hp = 2f + stage;
                var waves = new StageWaves();
                waves.Wave(0, 3f, "GoblinWrrCtrl", 2 + step / 3, hp, 1f + stage * 0.1f);
                waves.Wave(1, 8f, "GoblinWrrCtrl", 3 + step / 3, hp, 1f + stage * 0.1f);
                waves.Wave(2, 8f, "GoblinWrrCtrl", 4 + step / 3, hp, 1f + stage * 0.1f);
                if (step == 9)
                    waves.Wave(5, 10f, "BossTreeCtrl", 1, 40f * (1 + stage / 10), 2f + stage * 0.2f, 50);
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
                Prefab("Prefabs/instage/StageSteps/step_in_statics_" + stage, walls);
            }
        }

        /// <summary>Builds a StageData: six waves (timer, positions on a circle, monster data, class names).</summary>
        public sealed class StageWaves
        {
            readonly StageData.WaveData[] waves =
            {
                new StageData.WaveData(), new StageData.WaveData(), new StageData.WaveData(),
                new StageData.WaveData(), new StageData.WaveData(), new StageData.WaveData(),
            };

            public void Wave(int _idx, float _timer, string _type, int _count, float _hp, float _att = 1f, int _coin = 1)
            {
                StageData.WaveData w = waves[_idx];
                w.fThum = _timer;
                for (int i = 0; i < _count; i++)
                {
                    float deg = 360f / _count * i;
                    w.liPosInWave.Add((Vector2)(Quaternion.Euler(0f, 0f, deg) * Vector2.right * 5f));
                    w.liDataInWave.Add(new MonsterBase.InfoFromEditor { bDirty = true, fMaxHP = _hp, fAtt = _att, nHaveCoin = _coin, fMoveSpeed = 1.5f });
                    w.liTypes.Add(_type);
                }
            }

            public GameObject Build(string _name)
            {
                GameObject go = Obj(_name);
                var data = go.Comp<StageData>();
                for (int i = 0; i < waves.Length; i++)
                {
                    if (waves[i].fThum <= 0f)
                        waves[i].fThum = 1f;
                    data.liWaves.Add(waves[i]);
                }
                return go;
            }
        }
    }
}
