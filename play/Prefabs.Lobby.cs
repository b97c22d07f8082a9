/*
 * Builds the lobby's objects as code and registers each as a prefab under its Resources path, so
 * later Resources.Load calls return them. RegisterLobby makes the treasure box, the drop, the
 * detector and, through RobyGoblin, the lobby goblin; ItemIcons makes named icon sprites
 * separately. RobyGoblin fills its effect fields with Resources.Load, so those effects must
 * already be registered (RegisterEffects does that) or the fields hold whatever the load returns
 * then.
 */
using System.Collections.Generic;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    public static partial class Prefabs
    {
        /// <summary>Item icons named "icon_{item name}" (the shop and attendance popups find them by name).</summary>
        public static List<Sprite> ItemIcons()
        {
            var li = new List<Sprite>();
            // Icons come out in a fixed order: every weapon, then every cloth, then every pet, one
            // sprite per name.
            foreach (string[] names in new[] { WeaponNames, ClothNames, PetNames })
                foreach (string name in names)
                    li.Add(Sprite("icon_" + name));
            return li;
        }

        /// <summary>The lobby's pooled objects: treasure boxes, drops, goblins, and the player's detector.</summary>
        static void RegisterLobby()
        {
            GameObject box = Tagged("Box", "RndBox");
            // Sprites gives two blank sprites named box_0 and box_1.
            box.Comp<RndBox>().sprs = Sprites("box_", 2);
            box.Comp<SpriteRenderer>();
            foreach (string part in new[] { "spr", "spr (1)", "gage" })
                box.Child<SpriteRenderer>(part);
            var boxCol = box.Comp<CircleCollider2D>();
            boxCol.isTrigger = true;
            Prefab("Prefabs/Box", box);

            GameObject drop = Obj("DropItem");
            drop.Comp<SpriteRenderer>();
            // The drop's sprites keep this order: ruby at 0, pet stone at 1, coin at 2.
            drop.Comp<DropItem>().sprs = new[] { Sprite("drop_ruby"), Sprite("drop_petstone"), Sprite("drop_coin") };
            Prefab("Prefabs/DropItem", drop);

            Prefab("Prefabs/RobyMonster", RobyGoblin());

            GameObject detect = Obj("RobyDetect");
            detect.Comp<RobyDetect>();
            var dc = detect.Comp<CircleCollider2D>();
            // A radius of 3 makes the detector's trigger much wider than the goblin's own 0.4
            // circle.
            dc.radius = 3f;
            dc.isTrigger = true;
            Prefab("Prefabs/RobyDetect", detect);
        }

        /// <summary>The lobby goblin: tagged "RobyMob", RobyGoblinWrrCtrl with its parts ("Body", "Head", "hand_l",
        /// "hand_r"), a hit point, and its speech bubble ("MonsterUI", MonsterTolk with a big and a small bubble).</summary>
        static GameObject RobyGoblin()
        {
            GameObject go = Tagged("RobyMonster", "RobyMob");
            go.Comp<SpriteRenderer>();
            go.Comp<Animator>();
            go.Comp<Rigidbody2D>();
            var col = go.Comp<CircleCollider2D>();
            col.radius = 0.4f;
            col.isTrigger = true;
            foreach (string part in new[] { "Body", "Head", "hand_l", "hand_r" })
                go.Child<SpriteRenderer>(part);
            GameObject hit = Tagged("HitPoint", "HitPoint", go);
            // The hit point's Owner is the goblin root, not the child that holds the collider.
            hit.Comp<HitPoint>().Owner = go;
            var hc = hit.Comp<CircleCollider2D>();
            hc.radius = 0.4f;
            hc.isTrigger = true;

            var mob = go.Comp<RobyGoblinWrrCtrl>();
            mob.sprGoldMode = Sprites("goblin_gold_", 3);
            mob.sprNormalMode = Sprites("goblin_normal_", 3);
            mob.DieAnimation = Resources.Load<GameObject>("Prefabs/Effects/MonsterBoom");
            mob.HitAnimation = Resources.Load<GameObject>("Prefabs/Effects/HitEffects");
            // Empty arrays rather than null: the goblin holds no shots and no state materials.
            mob.MyOriBullets = new GameObject[0];
            mob.matState = new Material[0];

            GameObject ui = Obj("MonsterUI", go);
            var talk = ui.Comp<MonsterTolk>();
            talk.Owner = go;
            // TalkType index 0 is the big dialog and index 1 the small one; each gets a "Text"
            // child next.
            talk.TalkType = new[] { Obj("BigDialog", ui), Obj("MiniDialog", ui) };
            foreach (GameObject t in talk.TalkType)
                Text(t, "Text");
            talk.strMalmals = new[] { "disc_Lobby_GBL_Ment1", "disc_Lobby_GBL_Ment2", "disc_Lobby_GBL_Ment3",
                                      "disc_Lobby_GBL_Ment4", "disc_Lobby_GBL_Ment5" };
            return go;
        }
    }
}
