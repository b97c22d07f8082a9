using System.Collections.Generic;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    public static partial class Prefabs
    {
        /// <summary>
        /// Per monster class, the shots its prefab holds (MyOriBullets, in order): for each, the components the class's code
        /// looks up on it (the bullet class it hands its pool and owner to, and helpers such as LinearRotatable). Read from
        /// each class's code; classes with no entry shoot nothing.
        /// </summary>
        static readonly Dictionary<string, string[][]> MonsterShots = new Dictionary<string, string[][]>
        {
            { "BeholderCtrl", new[] { new[] { "BeholderRasorCtrl" } } },
            { "Beholder2Ctrl", new[] { new[] { "BeholderRasorCtrl" } } },
            { "BalrogCtrl", new[] { new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "BalrogFBulletCtrl" }, new[] { "BalrogFlameSwordCtrl" }, new[] { "BulletCtrl" }, new string[0], new[] { "BalrogHBulletCtrl" } } },
            { "BigBee2Ctrl", new[] { new[] { "BigBeeBullet2Ctrl" }, new[] { "BigBeeBullet3Ctrl" } } },
            { "BigBee3Ctrl", new[] { new[] { "BigBeeBullet5Ctrl" } } },
            { "BigBeeCtrl", new[] { new[] { "BigBeeBulletCtrl" } } },
            { "BlackDragonCtrl", new[] { new[] { "BlackDragonBlastCtrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "LinearRotatable" } } },
            { "BombBugCtrl", new[] { new[] { "BulletCtrl" } } },
            { "BossTreeCtrl", new[] { new[] { "BulletCtrl" }, new[] { "TreeThron" }, new[] { "MiniTree" } } },
            { "CerberusCtrl", new[] { new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "CerberusHandAreaCtrl" }, new string[0], new[] { "BulletCtrl", "LinearRotatable" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" } } },
            { "CrapmanCtrl", new[] { new[] { "BulletCtrl" } } },
            { "CyclopsCtrl", new[] { new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "Cyclops_EyeRasorCtrl", "Cyclops_RasorCtrl" }, new[] { "BulletCtrl" }, new[] { "Cyclops_EyeCtrl" }, new[] { "Cyclops_RasorCtrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" } } },
            { "DragonPrayer2Ctrl", new[] { new[] { "BulletCtrl" }, new[] { "BulletCtrl" } } },
            { "DragonPrayerCtrl", new[] { new[] { "BulletCtrl" } } },
            { "Dragonian2Ctrl", new[] { new[] { "BulletCtrl" } } },
            { "DragonianCtrl", new[] { new[] { "BulletCtrl" } } },
            { "DropBugCtrl", new[] { new[] { "BulletCtrl" } } },
            { "FallenFireMgcCtrl", new[] { new[] { "BulletCtrl" } } },
            { "FallenMgcCtrl", new[] { new[] { "FallenBulletCtrl" } } },
            { "FireBearCtrl", new[] { new[] { "FireBearBulletCtrl" } } },
            { "FireSpirit2Ctrl", new[] { new[] { "BulletCtrl" }, new[] { "BulletCtrl" } } },
            { "FireSpiritCtrl", new[] { new[] { "BulletCtrl" } } },
            { "GoblinArc2Ctrl", new[] { new[] { "BulletCtrl" } } },
            { "GoblinArcCtrl", new[] { new[] { "BulletCtrl" } } },
            { "GoblinMgc2Ctrl", new[] { new[] { "BulletCtrl" } } },
            { "GoblinMgcCtrl", new[] { new[] { "BulletCtrl" } } },
            { "GoblinRoadCtrl", new[] { new[] { "GBLRoad_B" }, new[] { "GBLRoad_B" }, new[] { "GBLRoad_B" }, new[] { "GBLRoad_B" }, new[] { "GBLRoadsBoom" }, new[] { "GBLRoadsCoco" } } },
            { "GrimReaperCtrl", new[] { new[] { "GrimGhostCtrl" }, new[] { "GrimsSickleCtrl" }, new[] { "Bullet2Ctrl" }, new[] { "BulletCtrl" }, new string[0], new[] { "Bullet2Ctrl" }, new string[0] } },
            { "GryphonCtrl", new[] { new[] { "BulletCtrl" } } },
            { "HammerCtrl", new[] { new[] { "BulletCtrl", "LinearRotatable" }, new[] { "HammerBulletCtrl" }, new[] { "Bullet2Ctrl" }, new[] { "HammerBoubleCtrl" }, new string[0] } },
            { "Harpy2Ctrl", new[] { new[] { "BulletCtrl" } } },
            { "Harpy3Ctrl", new[] { new[] { "BulletCtrl" } } },
            { "HarpyCtrl", new[] { new[] { "HarpyBulletCtrl" } } },
            { "LavaGolemCtrl", new[] { new[] { "BulletCtrl" }, new[] { "BulletCtrl" } } },
            { "LizardSprCtrl", new[] { new[] { "BulletCtrl" } } },
            { "LoonGolemCtrl", new[] { new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" } } },
            { "MantismanCtrl", new[] { new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "Mantisman_ShieldCtrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "Mantisman_BoundBallCtrl", "LinearRotatable" } } },
            { "MermanMgcCtrl", new[] { new[] { "BulletCtrl" } } },
            { "MermanSprCtrl", new[] { new[] { "BulletCtrl" } } },
            { "Minotaurs2Ctrl", new[] { new[] { "BulletCtrl" } } },
            { "MinotaursCtrl", new[] { new[] { "BulletCtrl" }, new[] { "BulletCtrl" } } },
            { "Ogre2Ctrl", new[] { new[] { "OgreBullet2Ctrl" } } },
            { "Ogre3Ctrl", new[] { new[] { "BulletCtrl" } } },
            { "OgreCtrl", new[] { new[] { "OgreEffectCtrl" } } },
            { "OrcArc2Ctrl", new[] { new[] { "BulletCtrl" } } },
            { "OrcMgc2Ctrl", new[] { new[] { "OrcsOrv" }, new[] { "BulletCtrl" } } },
            { "OrcMgcCtrl", new[] { new[] { "BulletCtrl" } } },
            { "OrcRoadCtrl", new[] { new[] { "BulletCtrl" }, new[] { "OrcRoadsAxe" }, new string[0] } },
            { "RedDragonCtrl", new[] { new[] { "RedDragonHBulletCtrl" }, new[] { "RedDragonsCoco" }, new[] { "RedDragonMeteoCtrl" }, new[] { "BulletCtrl" }, new[] { "RedDragonLavaCtrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "RedDragonChainCtrl" } } },
            { "RedOrcMgcCtrl", new[] { new[] { "BulletCtrl" }, new[] { "OrcsOrv", "LinearRotatable" } } },
            { "RedOrcWrrCtrl", new[] { new[] { "RedOrcWrrBulletCtrl" } } },
            { "RockSpiritCtrl", new[] { new[] { "RockBulletCtrl" } } },
            { "SawCtrl", new[] { new[] { "BulletCtrl" }, new[] { "BulletCtrl" }, new[] { "SawBullet3Ctrl" }, new[] { "BulletCtrl" }, new[] { "BulletCtrl" } } },
            { "SeerCtrl", new[] { new[] { "BeholderRasorCtrl" } } },
            { "SkeletonArcCtrl", new[] { new[] { "BulletCtrl" } } },
            { "SkeletonMgcCtrl", new[] { new[] { "BulletCtrl" } } },
            { "SkeletonWrrCtrl", new[] { new[] { "SkullOrv", "LinearRotatable" }, new[] { "BulletCtrl" } } },
            { "SpecterMgcCtrl", new[] { new[] { "BulletCtrl" } } },
            { "StoneGolemCtrl", new[] { new[] { "StoneGolemArmBulletCtrl" }, new[] { "BulletCtrl" } } },
            { "TrollMgc2Ctrl", new[] { new[] { "BulletCtrl" } } },
            { "TrollMgcCtrl", new[] { new[] { "BulletCtrl" } } },
            { "TrollWrrCtrl", new[] { new[] { "BulletCtrl", "LinearRotatable" } } },
            { "WyvernCtrl", new[] { new[] { "BulletCtrl" } } },
        };

        /// <summary>The boss classes (info.bBoss; a speech bubble "Tolk", a bigger hit point).</summary>
        public static readonly string[] BossNames =
        {
            "BossTreeCtrl", "GoblinRoadCtrl", "OrcRoadCtrl", "RedDragonCtrl", "CyclopsCtrl", "MantismanCtrl", "HammerCtrl", "SawCtrl",
            "CerberusCtrl", "GrimReaperCtrl", "BalrogCtrl", "LoonGolemCtrl", "BlackDragonCtrl",
        };

        /// <summary>A monster class's shots and whether it is a boss.</summary>
        static MonsterInfo ShotsOf(string _type)
        {
            string[][] shots;
            var mi = new MonsterInfo { bBoss = System.Array.IndexOf(BossNames, _type) >= 0 };
            if (MonsterShots.TryGetValue(_type, out shots))
                mi.strBullets = shots;
            return mi;
        }

        /// <summary>The named children a monster class's code finds under it (beyond the common body parts).</summary>
        static readonly Dictionary<string, string[]> MonsterChildren = new Dictionary<string, string[]>
        {
            { "BalrogCtrl", new[] { "GroundArea" } },
            { "BerserkerZombieCtrl", new[] { "ChargeUI" } },
            { "BigBeeCtrl", new[] { "Weapon (1)" } },
            { "BossTreeCtrl", new[] { "Weapon (1)" } },
            { "CerberusCtrl", new[] { "breathArea" } },
            { "CyclopsCtrl", new[] { "Chains/weapon_pos/Weapon", "area", "Head/rasor" } },
            { "GoblinChpCtrl", new[] { "ShaSha" } },
            { "GrimReaperCtrl", new[] { "GroundArea" } },
            { "HarpyCtrl", new[] { "wing1", "wing2" } },
            { "LoonGolemCtrl", new[] { "Head/eye_l", "Head/eye_r" } },
            { "MantismanCtrl", new[] { "Weapon (1)" } },
            { "MermanWrrCtrl", new[] { "ShaSha" } },
            { "OrcArc2Ctrl", new[] { "Weapon (1)" } },
            { "OrcChpCtrl", new[] { "ChargeUI", "ShaSha" } },
            { "OrcRoadCtrl", new[] { "Weapon (1)" } },
            { "RedDragonCtrl", new[] { "breathArea", "Head/mouse" } },
            { "StoneGolemCtrl", new[] { "Weapon (1)" } },
            { "WyvernCtrl", new[] { "wing", "wing2" } },
        };

        /// <summary>What a monster's code finds beyond the common parts: its mover, its detector, the sprites of its looks,
        /// its named children (a charge gauge, a hook, the heads' speech bubbles, the dragon's jaws).</summary>
        static void DressMonster(MonsterBase _mob)
        {
            GameObject go = _mob.gameObject;
            go.Comp<LinearMovable>();
            // the looks it switches between (a red rage, a gold mode): a few blank sprites each
            foreach (var f in _mob.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
                if (f.FieldType == typeof(Sprite[]) && (f.GetValue(_mob) == null || ((Sprite[])f.GetValue(_mob)).Length == 0))
                    f.SetValue(_mob, Sprites(f.Name + "_", 3));
            // the detect range tells the monster the player is near (the hook thrower finds him by its own pattern)
            if (!(_mob is BerserkerZombieCtrl))
                go.transform.Find("DetectRange").gameObject.Comp<DetectCtrl>();
            string[] children;
            if (MonsterChildren.TryGetValue(_mob.GetType().Name, out children))
                foreach (string name in children)
                {
                    GameObject c = go.Child(name);
                    c.Comp<SpriteRenderer>();
                    c.Comp<ParticleSystem>();
                }
            Transform charge = go.transform.Find("ChargeUI");
            if (charge != null)
                charge.gameObject.Comp<ChargeUIAnim>().Gauge = charge.gameObject.Child<SpriteRenderer>("Gauge").gameObject;
            if (_mob is BerserkerZombieCtrl)
            {
                GameObject hook = go.transform.Find("Weapon").gameObject;
                hook.Comp<BerserkersHook>();
                hook.Comp<CircleCollider2D>().isTrigger = true;
                hook.Comp<LinearMovable>();
            }
            // the breath's reach below the head, hidden until it breathes
            Transform breath = go.transform.Find("breathArea");
            if (breath != null)
            {
                var poly = breath.gameObject.Comp<PolygonCollider2D>();
                poly.isTrigger = true;
                poly.points = new[] { new Vector2(-3f, 0f), new Vector2(3f, 0f), new Vector2(3f, -7f), new Vector2(-3f, -7f) };
                breath.gameObject.SetActive(false);
            }
            // the three heads of Cerberus talk each in its bubble and breathe each its flame; its body keeps the player off
            var cerberus = _mob as CerberusCtrl;
            if (cerberus != null)
            {
                foreach (GameObject head in new[] { cerberus.LeftHead, cerberus.RightHead })
                    TolkBubble(head);
                foreach (GameObject head in new[] { cerberus.LeftHead, cerberus.RightHead, cerberus.CenterHead })
                    Flame<CerberusFlameCtrl>(head, "Cerberus_Flame").Owner = go;
                HitBox<CerberusBodyArea>(go.Child("BodyArea"), 1f);
            }
            // the red dragon's jaws, its flame, the tail that sweeps the breath's reach, and its body that keeps the player off
            var dragon = _mob as RedDragonCtrl;
            if (dragon != null)
            {
                dragon.Jual = new[] { go.Child<SpriteRenderer>("Jual0").gameObject, go.Child<SpriteRenderer>("Jual1").gameObject };
                Flame<RedDragonFlameCtrl>(go.transform.Find("Head").gameObject, "RedDragon_Flame").Owner = go;
                breath.gameObject.Comp<RedDragonTailAreaCtrl>().Dragon = go;
                GameObject tail = go.Child("Tail");
                tail.transform.localPosition = new Vector3(0f, 2.5f, 0f);
                HitBox<RedDragonTailCtrl>(tail, 1f).Area = breath.gameObject;
                HitBox<RedDragonBodyArea>(go.Child("BodyArea"), 1f);
            }
            // the cyclops's mace swings round on its chain
            if (_mob is CyclopsCtrl)
            {
                go.transform.Find("Chains/weapon_pos").localPosition = new Vector3(2.5f, 0f, 0f);
                HitBox<Cyclops_ChainCtrl>(go.transform.Find("Chains/weapon_pos/Weapon").gameObject, 0.6f).Owner = go;
            }
        }

        /// <summary>A hidden flame under a head (a trigger with its particles) that hurts the player it touches.</summary>
        static T Flame<T>(GameObject _head, string _name) where T : Component
        {
            GameObject flame = _head.Child(_name);
            flame.Child<ParticleSystem>("par");
            flame.SetActive(false);
            return HitBox<T>(flame, 1.5f);
        }

        /// <summary>A speech bubble the boss cinematics talk in ("Tolk", BossTolk with its hidden "Bubble" and text).</summary>
        static BossTolk TolkBubble(GameObject _parent)
        {
            var bt = Obj("Tolk", _parent).Comp<BossTolk>();
            bt.Bubble = Image(bt.gameObject, "Bubble").gameObject;
            bt.txtTolk = Text(bt.Bubble, "Text");
            bt.Bubble.SetActive(false);
            return bt;
        }

        /// <summary>What a shot's code finds on it beyond the common parts: its collider kind, a spin, a body, its sound,
        /// its named children, and the wing or split shots it holds (arrays of shots of the kind its code drives).</summary>
        static void DressShot(GameObject _go)
        {
            // the beholder's and the cyclops's beams: a unit box ahead of it that their code stretches (the cyclops's by its
            // unit length)
            var cyclopsBeam = _go.GetComponent<Cyclops_RasorCtrl>();
            if (_go.GetComponent<BeholderRasorCtrl>() != null || cyclopsBeam != null)
            {
                var beam = _go.Comp<BoxCollider2D>();
                beam.isTrigger = true;
                beam.offset = new Vector2(0.5f, 0f);
            }
            if (cyclopsBeam != null)
                cyclopsBeam.pardist = 1f;
            if (_go.GetComponent<CerberusHandAreaCtrl>() != null || _go.GetComponent<TrollEffect1Ctrl>() != null)
                _go.Comp<PolygonCollider2D>().isTrigger = true;
            if (_go.GetComponent<RedOrcWrrBulletCtrl>() != null)
                _go.Comp<LinearRotatable>();
            if (_go.GetComponent<Mantisman_BoundBallCtrl>() != null || _go.GetComponent<BigBeeBullet2Ctrl>() != null)
                _go.Comp<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            if (_go.GetComponent<GBLRoadsBoom>() != null)
                _go.Comp<CustomSoundSource>();
            foreach (string name in new[] { "Area", "Boom", "Boom_par", "area", "par", "road", "Here", "fire", "spr", "spr (1)" })
            {
                GameObject c = _go.Child(name);
                c.Comp<SpriteRenderer>();
                c.Comp<ParticleSystem>();
            }
            // the coco balls: "Here" where they start, the flying "Boom", the mark "Area" they burst on and its "Bang"
            bool bGblCoco = _go.GetComponent<GBLRoadsCoco>() != null;
            if (bGblCoco || _go.GetComponent<RedDragonsCoco>() != null)
            {
                GameObject area = _go.transform.Find("Area").gameObject;
                area.Child<ParticleSystem>("Bang");
                area.Comp<CircleCollider2D>().isTrigger = true;
                area.AddComponent(bGblCoco ? typeof(GBLRoadsCocoArea) : typeof(RedDragonsCocoArea));
                _go.transform.Find("Boom").gameObject.Comp<LinearMovable>();
                _go.Comp<CustomSoundSource>();
            }
            // the meteor's falling part hurts
            if (_go.GetComponent<RedDragonMeteoCtrl>() != null)
            {
                GameObject par = _go.transform.Find("par").gameObject;
                par.Comp<LinearMovable>();
                HitBox<RedDragonMeteoChildCtrl>(par, 0.4f).Meteo = _go;
            }
            // the chain's pieces fly off from its ball
            var chain = _go.GetComponent<RedDragonChainCtrl>();
            if (chain != null)
            {
                chain.Cro.Comp<RedDragonChainBallCtrl>();
                chain.liPeaces.AddRange(Wings(_go, "BulletCtrl", 9));
            }
            var harpy = _go.GetComponent<HarpyBulletCtrl>();
            if (harpy != null)
                harpy.wings = Wings(_go, "HarpyWingBulletCtrl", 4);
            var bee = _go.GetComponent<BigBeeBullet5Ctrl>();
            if (bee != null)
                bee.wings = Wings(_go, "BigBeeBullet4Ctrl", 4);
            var ogre = _go.GetComponent<OgreEffectCtrl>();
            if (ogre != null)
            {
                ogre.bullets = Wings(_go, "BulletCtrl", 8);
                foreach (GameObject b in ogre.bullets)
                    b.Comp<Rigidbody2D>();
            }
        }

        static GameObject[] Wings(GameObject _parent, string _type, int _count)
        {
            var arr = new GameObject[_count];
            for (int i = 0; i < _count; i++)
            {
                GameObject w = Tagged("wing" + i, "EnemyBullet", _parent);
                w.Comp<SpriteRenderer>();
                var col = w.Comp<CircleCollider2D>();
                col.radius = 0.2f;
                col.isTrigger = true;
                w.Comp<LinearMovable>();
                w.AddComponent(GameType(_type));
                w.SetActive(false);
                arr[i] = w;
            }
            return arr;
        }

        /// <summary>The parts a stage object's code drives: the thorns that come up, the laser heads and beams (a box the
        /// code stretches toward the wall ahead), the bubble's sprite, the light's glow and sparks.</summary>
        static void DressStageObj(GameObject _go)
        {
            var thorns = _go.GetComponent<GroundThron>();
            if (thorns != null)
            {
                thorns.thron = _go.Child<SpriteRenderer>("thron").gameObject;
                thorns.thron.Comp<GroundThronChild>();
                var c = thorns.thron.Comp<CircleCollider2D>();
                c.radius = 0.6f;
                c.isTrigger = true;
            }
            var laser1 = _go.GetComponent<Rasor_type1>();
            if (laser1 != null)
            {
                laser1.head = _go.Child("head");
                laser1.rasor = Beam(laser1.head, "rasor", 0f);
            }
            var laser2 = _go.GetComponent<Rasor_type2>();
            if (laser2 != null)
            {
                laser2.head = _go.Child("head");
                laser2.rasor = new[] { Beam(laser2.head, "rasor0", 0f), Beam(laser2.head, "rasor1", 180f) };
            }
            if (_go.GetComponent<BubbleCtrl>() != null)
                _go.Child<SpriteRenderer>("spr");
            if (_go.GetComponent<LightObjCtrl>() != null)
            {
                _go.Child<SpriteRenderer>("glow").gameObject.Comp<LightGlow>();
                _go.Child<SpriteRenderer>("parts").gameObject.Comp<ElemParts>();
            }
        }

        // A laser beam 5.9 long at scale 1 (the code scales it to the distance / 5.9), from its head in a direction.
        static GameObject Beam(GameObject _head, string _name, float _deg)
        {
            GameObject go = _head.Child<SpriteRenderer>(_name).gameObject;
            go.Comp<Rasor>();
            go.transform.localRotation = Quaternion.Euler(0f, 0f, _deg);
            var box = go.Comp<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(5.9f, 0.4f);
            box.offset = new Vector2(2.95f, 0f);
            return go;
        }

        /// <summary>A monster shot of one bullet class, built as the monsters' shots are (for a pool of its own).</summary>
        public static GameObject MonsterShot(string _type)
        {
            return MonsterBullet(_type, new[] { _type });
        }

        /// <summary>The arrow the orc archers load by path.</summary>
        static void RegisterMonsterShots()
        {
            Prefab("Prefabs/Monsters/Bullets/Arc_arrow_1", MonsterBullet("Arc_arrow_1", new[] { "BulletCtrl" }));
        }
    }
}
