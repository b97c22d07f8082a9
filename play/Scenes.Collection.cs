/*
 * Builds the object tree of the lobby's inventory popup under the popups root and binds its texts,
 * images and buttons to the popup's fields and handlers. EquipSlot makes each of the three
 * equipped slots. Two templates with no parent, an inventory line and a cell, go through Asset and
 * are kept in ori_invenline and ori_invencell. CollectionPanels, run later from ClickPopups, finds
 * this popup by name and builds on fields set here (btm_sort, btm_sell, detailpanel,
 * itemupgradepopup, evolutionpanel, EvolutionEffect, ori_invencell) and on the evolution paths, so
 * this method must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.Kit;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>
        /// The lobby's inventory (CollectionPopup): the tabs, the stats and equipped slots on the left, the close button,
        /// the bottom bar, the scroll content ("Contents", its "lines") that its Awake fills with one CollectionContent
        /// cell per inventory place, and the pet evolution panel its Awake resets. Built after PopupParts: the popup's
        /// cursor fields stay empty, as the scene leaves them.
        /// </summary>
        static void CollectionPopupObj(GameObject _popups)
        {
            var col = Popup<CollectionPopup>(_popups, "CollectionPopup", null);
            GameObject go = col.gameObject;
            go.Comp<CustomSoundSource>();
            // serialized lists, never null in a scene
            col.liCurrent_type = new List<UserInventory.Inventory.InventoryCell>();
            col.liCurrent_sort = new List<UserInventory.Inventory.InventoryCell>();

            GameObject tap = Obj("tap", go);
            col.Taps = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                // A copy is made on each pass. A lambda that captured i itself would see its final
                // value 5, so every tab would call SelectPage(5) instead of 0 to 4.
                int page = i;
                col.Taps[i] = Button(tap, "tap" + i, () => col.SelectPage(page)).gameObject;
            }
            // Index 0 holds the on image and index 1 the off image.
            col.sprButton = new[] { Sprite("collection_tap_on"), Sprite("collection_tap_off") };

            GameObject left = Obj("left", go);
            col.txtNick = Text(left, "txtNick");
            col.txtCoin = Text(left, "txtCoin");
            col.txtRuby = Text(left, "txtRuby");
            col.txtAP = Text(left, "txtAP");
            col.txtCP = Text(left, "txtCP");
            col.txtHP = Text(left, "txtHP");
            col.rimgViewer = left.Child<RawImage>("rimgViewer");
            col.sprBasicWeaponSlot = Sprite("slot_weapon");
            col.sprBasicClothSlot = Sprite("slot_cloth");
            col.sprBasicPetSlot = Sprite("slot_pet");
            // The three slots share one layout; only the object name differs.
            col.CurrentWeaponSlot = EquipSlot(left, "CurrentWeaponSlot");
            col.CurrentClothSlot = EquipSlot(left, "CurrentClothSlot");
            col.CurrentPetSlot = EquipSlot(left, "CurrentPetSlot");
            col.here_post = Obj("here_post", left, false);
            col.new_post = Obj("new_post", left, false);
            Button(go, "close", col.OnBtnClose);

            GameObject bottom = Obj("bottom", go);
            col.btm_sort = Obj("btm_sort", bottom);
            col.btnSort = Obj("btnSort", col.btm_sort);
            col.btm_sell = Obj("btm_sell", bottom);
            col.txtCapacity = Text(bottom, "txtCapacity");

            col.Contents = Obj("Contents", Obj("scroll", go));
            Obj("lines", col.Contents);
            // Built with no parent, so the line template is not part of the popup's tree; the
            // field keeps what Asset returns.
            GameObject line = Obj("invenline");
            line.Comp<Image>();
            col.ori_invenline = Asset(line);
            GameObject cell = Obj("invencell");
            cell.Comp<Image>();
            var content = cell.Comp<CollectionContent>();
            // The cell's own Button forwards a click to the CollectionContent on the same object.
            cell.Comp<Button>().onClick.AddListener(content.OnBtnSelect);
            content.imgIcon = Image(cell, "icon");
            content.txtUpgrade = Text(cell, "txtUpgrade");
            content.txtCount = Text(cell, "txtCount");
            col.ori_invencell = Asset(cell);

            col.cursor_equip_weapon = Image(go, "cursor_equip_weapon").gameObject;
            col.cursor_equip_cloth = Image(go, "cursor_equip_cloth").gameObject;
            col.cursor_equip_pet = Image(go, "cursor_equip_pet").gameObject;

            col.invenuppanel = Obj("invenuppanel", go);
            col.detailpanel = Obj("detailpanel", go);
            col.itemupgradepopup = Obj("itemupgradepopup", go);
            col.evolutionpanel = Obj("evolutionpanel", go);
            // These return values are dropped; CollectionPanels later looks up the same three
            // paths with typed calls and builds the evolution popup's parts under them.
            col.evolutionpanel.Child<Image>("PetEvolutionPopup/Before/icon");
            col.evolutionpanel.Child("black/EvolutionResult");
            col.evolutionpanel.Child("black/txtFail");
            col.EvolutionEffect = Obj("EvolutionEffect", go);
            col.Alram = Obj("Alram", go);
        }

        /// <summary>
        /// Makes an image named _name under _parent and adds a CurrentEquipContent whose icon and
        /// upgrade text are children of the slot. It returns the slot's object, not the component,
        /// which is what the three Current*Slot fields take.
        /// </summary>
        static GameObject EquipSlot(GameObject _parent, string _name)
        {
            GameObject slot = Image(_parent, _name).gameObject;
            var equip = slot.Comp<CurrentEquipContent>();
            equip.imgIcon = Image(slot, "icon");
            equip.txtUpgrade = Text(slot, "txtUpgrade");
            return slot;
        }
    }
}
