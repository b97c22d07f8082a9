using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.Kit;

namespace Play
{
    public static partial class Scenes
    {
        // ------------------------------------------------------------------------------------------------ roby: the shop

        const string Product = "com.quavovel.littlemage.";

        /// <summary>
        /// The shop's pages under the lobby's ShopPopup, each a ScrollRect whose viewport holds one content per sub-tab (its
        /// "subtaps" buttons beside), with the page buttons: 0 packages (step, daily, limited, plain), 1 ruby (in-app), gold
        /// and double gold for ruby, 2 weapon and cloth draws with their card counter, 3 pet draws, 4 skill runes, 5 remove-ads
        /// (first, as ShopPopup.RefleshDelAD finds it), stat reset and nickname change. Then the popups the shop opens: the
        /// draw question (GachaMessagePopup), the package detail, and the draw itself (GaChaPopup on the shop's gacha canvas).
        /// </summary>
        static void ShopPages(GameObject _popups)
        {
            // ShopPopup must already be a child of _popups. Otherwise Find returns null and
            // GetComponent throws.
            ShopPopup shop = _popups.transform.Find("ShopPopup").GetComponent<ShopPopup>();
            shop.sprCard = Sprites("shop_card_", 5);

            // A page's position in this list is its index for OnBtnPage and its button, so the
            // order below is the page numbering.
            var bodys = new List<GameObject>();
            GameObject body = ShopBody(shop, "packages", "package");
            // Tab indices follow the order of the names passed to ShopBody.
            GameObject tab = TabContent(body, 0);
            OpenPackageRow(tab);
            DailyPackageRow(tab);
            LimitedPackageRow(tab, "legend1pack");
            LimitedPackageRow(tab, "legend2pack");
            foreach (string p in new[] { "coinpack", "rubypack", "petpack", "wowpack", "petwowpack" })
            {
                var pack = Row<ShopPackageContent>(tab, p);
                // The store product ID is the prefix plus the row name, so renaming a row changes
                // what it sells. IAPRow and the other package rows follow the same rule.
                pack.strProductID = Product + p;
                PriceButton(pack.gameObject, pack.Buy, out pack.currency, out pack.price);
            }
            bodys.Add(body);

            body = ShopBody(shop, "ruby", "ruby", "gold", "double");
            foreach (string p in new[] { "ruby20", "ruby53", "ruby110", "ruby345", "ruby600", "ruby1300" })
                IAPRow(TabContent(body, 0), p);
            tab = TabContent(body, 1);
            // Arguments are the ruby cost, then the amount. 10 ruby buys 10,000 coins and 50 ruby
            // buys 60,000, which is 1,200 a ruby instead of 1,000.
            RubyRow(tab, "coin10000", ItemData.nCoinID, 10, 10000);
            RubyRow(tab, "coin60000", ItemData.nCoinID, 50, 60000);
            RubyRow(tab, "petstone10", ItemData.nPetRStone, 10, 10);
            RubyRow(tab, "petstone60", ItemData.nPetRStone, 50, 60);
            DoubleGoldRows(shop, TabContent(body, 2));
            bodys.Add(body);

            body = ShopBody(shop, "gacha", "weapon", "cloth");
            // Type 0 is the weapon tab and 1 the cloth tab, matching the tab order given to
            // ShopBody.
            for (int type = 0; type < 2; type++)
            {
                tab = TabContent(body, type);
                // Arguments are type, _using (see GachaRow), cost, then max type. The ad draw (2)
                // costs 0.
                GachaRow(tab, type, 0, 1000, 4);
                GachaRow(tab, type, 1, 30, 5);
                GachaRow(tab, type, 2, 0, 5);
                GachaRow(tab, type, 3, 9000, 4);
                GachaRow(tab, type, 4, 270, 5);
            }
            // Card runs after all tabs exist. It joins Viewport as a later child, so the child
            // indices TabContent uses for the tabs do not shift.
            Card(body, true);
            bodys.Add(body);

            body = ShopBody(shop, "pet", "pet");
            foreach (string pet in new[] { "FireDragon", "IceSpirit", "Fairy" })
                GachaRow(TabContent(body, 0), 2, 1, 300, 4).strPetProductName = pet;
            Card(body, false);
            bodys.Add(body);

            body = ShopBody(shop, "skillrune", "rune");
            foreach (string p in new[] { "skilllun10", "skilllun25", "skilllun50", "skilllun150", "skilllun250" })
                IAPRow(TabContent(body, 0), p);
            bodys.Add(body);

            // the player's info opens this page for its stat reset and nickname change
            body = ShopBody(shop, "etc", "etc");
            tab = TabContent(body, 0);
            IAPRow(tab, "delad");
            RubyRow(tab, "statreset", ItemData.nStatusPointID, 50, 0);
            RubyRow(tab, "nickname", ItemData.nNickname, 100, 0);
            bodys.Add(body);

            shop.bodys = bodys.ToArray();
            GameObject btns = Obj("btns", shop.gameObject);
            shop.btns = new GameObject[bodys.Count];
            for (int i = 0; i < bodys.Count; i++)
            {
                // This is a copy per iteration. Without it the lambdas would share i and all open
                // page bodys.Count after the loop.
                int page = i;
                // Button names follow the page names, e.g. btnpackages, btnruby.
                shop.btns[i] = Button(btns, "btn" + bodys[i].name, () => shop.OnBtnPage(page)).gameObject;
            }

            var ask = Popup<GachaMessagePopup>(_popups, "GachaMessagePopup", null);
            ask.txtBody = Text(ask.gameObject, "txtBody");
            ask.OK = Button(ask.gameObject, "btnOk", ask.OnBtnOk);
            ask.Cancel = Button(ask.gameObject, "btnCancel", ask.OnBtnCancel);
            ask.btnCard = Button(ask.gameObject, "btnCard", ask.OnBtnCard);

            var detail = Popup<DetailPackagePopup>(_popups, "DetailPackagePopup", null);
            detail.txtName = Text(detail.gameObject, "txtName");
            detail.txtList = Text(detail.gameObject, "txtList");
            detail.txtBody = Text(detail.gameObject, "txtBody");
            detail.btnBuy = Button(detail.gameObject, "btnBuy");
            Text(detail.btnBuy.gameObject, "Text");
            Button(detail.gameObject, "btnClose", detail.Close);

            // Both canvases sit under _popups. GaChaPopupObj puts the popup on the first and its
            // effects on the second.
            shop.GachaCanvas_Main = Obj("GachaCanvas", _popups);
            shop.EffectCanvas_Main = Obj("EffectCanvas", _popups);
            GaChaPopupObj(shop.GachaCanvas_Main, shop.EffectCanvas_Main);
        }

        /// <summary>A shop page: the ScrollRect, its viewport with one content per tab (the first shown), its "subtaps".</summary>
        static GameObject ShopBody(ShopPopup _shop, string _name, params string[] _tabs)
        {
            GameObject body = Obj(_name, _shop.gameObject);
            var scroll = body.Comp<ScrollRect>();
            GameObject viewport = Obj("Viewport", body);
            Set(scroll, "viewportRect", viewport.GetComponent<RectTransform>());
            GameObject subtaps = Obj("subtaps", body);
            for (int i = 0; i < _tabs.Length; i++)
            {
                Obj(_tabs[i], viewport);
                // Copied for the same closure reason as the page buttons.
                int tab = i;
                Text(Button(subtaps, "tap" + i, () => _shop.OnBtnSubTab(tab)).gameObject, "Text", _tabs[i]);
            }
            // The first tab's content is the one shown. A body with no tabs would throw here,
            // since Viewport then has no child 0.
            scroll.content = viewport.transform.GetChild(0).GetComponent<RectTransform>();
            return body;
        }

        static GameObject TabContent(GameObject _body, int _tab)
        {
            // The child index equals the tab index only because ShopBody adds the tabs to Viewport
            // first and in order.
            return _body.transform.Find("Viewport").GetChild(_tab).gameObject;
        }

        /// <summary>The card counter of a draw page (premium card, and on the weapon/cloth page the normal card).</summary>
        static void Card(GameObject _body, bool _normalToo)
        {
            // Added to Viewport after the tab contents, as its last child.
            GameObject card = Obj("card", _body.transform.Find("Viewport").gameObject);
            Image(card, "img");
            Text(card, "Text");
            if (_normalToo)
            {
                Image(card, "img (1)");
                Text(card, "Text (1)");
            }
        }

        static T Row<T>(GameObject _content, string _name) where T : Component
        {
            return With<T>(_name, _content);
        }

        /// <summary>The buy button of a product row, with the store's currency sign and price.</summary>
        static Button PriceButton(GameObject _row, UnityEngine.Events.UnityAction _buy, out Text _currency, out Text _price)
        {
            Button b = Button(_row, "btnBuy", _buy);
            _currency = Text(b.gameObject, "currency");
            _price = Text(b.gameObject, "price");
            return b;
        }

        static void IAPRow(GameObject _content, string _name)
        {
            var row = Row<ShopIAPContent>(_content, _name);
            row.strProductID = Product + _name;
            PriceButton(row.gameObject, row.Buy, out row.currency, out row.price);
        }

        static void OpenPackageRow(GameObject _content)
        {
            var row = Row<ShopOpenPackageContent>(_content, "openpack");
            // Three product IDs, matched by the three product sprites below.
            row.strProductIDs = new[] { Product + "open1pack", Product + "open2pack", Product + "open3pack" };
            row.imgProduct = Image(row.gameObject, "imgProduct");
            row.imgProductName = Image(row.gameObject, "imgProductName");
            row.txtDisc = Text(row.gameObject, "txtDisc");
            row.sprProduct = Sprites("openpack_", 3);
            // Three name sprites for each language value before Local_Type_End.
            row.sprProductName = Sprites("openpack_name_", 3 * (int)LocalizedDiscription.Local_Type.Local_Type_End);
            PriceButton(row.gameObject, row.Buy, out row.currency, out row.price);
        }

        static void DailyPackageRow(GameObject _content)
        {
            var row = Row<ShopDailyPackageContent>(_content, "dailypack");
            row.strProductID = Product + "dailypack";
            row.txtTip = Text(row.gameObject, "txtTip");
            PriceButton(row.gameObject, row.Buy, out row.currency, out row.price);
        }

        static void LimitedPackageRow(GameObject _content, string _name)
        {
            var row = Row<ShopLimitedPackageContent>(_content, _name);
            row.strProductID = Product + _name;
            row.strDetail_Title = "disc_Legend";
            row.strDetail_Body = "disc_Package_Legend_Body";
            PriceButton(row.gameObject, row.Buy, out row.currency, out row.price);
            Button(row.gameObject, "btnDetail", row.ViewDetail);
        }

        /// <summary>A ruby purchase (gold, pet stones, stat reset, nickname): its button shows the cost.</summary>
        static void RubyRow(GameObject _content, string _name, int _type, int _cost, int _count)
        {
            var row = Row<ShopRubyContent>(_content, _name);
            row.nType = _type;
            row.nCost = _cost;
            row.nCount = _count;
            Text(Button(row.gameObject, "btnBuy", row.Buy).gameObject, "Text");
        }

        /// <summary>The double-gold button and the list it opens (1 day, 7 days, a month), closed again after a purchase.</summary>
        static void DoubleGoldRows(ShopPopup _shop, GameObject _content)
        {
            GameObject lists = Obj("DoubleGoldLists", _shop.gameObject, false);
            Button(_content, "btnDoubleGold", () => lists.SetActive(true));
            // Pairs of days and ruby cost: 1 day for 30, 7 days for 150, 30 days for 500. The rows
            // are named double1, double7 and double30.
            foreach (int[] dayCost in new[] { new[] { 1, 30 }, new[] { 7, 150 }, new[] { 30, 500 } })
            {
                var row = Row<ShopRubyDoubleContent>(lists, "double" + dayCost[0]);
                row.nDay = dayCost[0];
                row.nCost = dayCost[1];
                // Each row keeps the list so it can close it after a purchase.
                row.Lists = lists;
                row.txtPrice = Text(Button(row.gameObject, "btnBuy", row.Buy).gameObject, "Text");
            }
            Button(lists, "btnClose", () => lists.SetActive(false));
        }

        /// <summary>A draw (ShopContent): _using 0 normal for coin, 1 premium for ruby (free every 3 days; pets: ruby),
        /// 2 premium for an ad (hourly), 3 ten normal for coin, 4 ten premium for ruby.</summary>
        static ShopContent GachaRow(GameObject _content, int _type, int _using, int _cost, int _maxType)
        {
            // Named by type and use, e.g. gacha1_3 is the cloth tab's ten-normal draw. The name
            // repeats whenever both numbers repeat, as with the pet rows.
            var row = Row<ShopContent>(_content, string.Format("gacha{0}_{1}", _type, _using));
            row.nType = _type;
            row.nUsing = _using;
            row.nCost = _cost;
            row.nMaxType = _maxType;
            Button buy = Button(row.gameObject, "btnBuy", row.OnBtnBuy);
            Text(buy.gameObject, "Text");
            Image(buy.gameObject, "Image");
            // Only the timed draws (1 and 2) get a timer text.
            if (_using == 1 || _using == 2)
                Text(row.gameObject, "timer");
            return row;
        }

        /// <summary>The draw (GaChaPopup): the circle and light before it, the flash, the card (ten cards for ten draws) that
        /// turns over, and the buttons: again (75% of the cost), all, OK; the bag-full panel (Resize).</summary>
        static void GaChaPopupObj(GameObject _canvas, GameObject _effects)
        {
            GameObject go = Obj("GaChaPopup", _canvas);
            go.Comp<Image>();
            var gacha = go.Comp<GaChaPopup>();
            gacha.sprBack = Sprite("gacha_card_back");
            gacha.sprRE = new[] { Sprite("gacha_re_coin"), Sprite("gacha_re_ruby") };
            gacha.txtName = Text(go, "txtName");

            gacha.imgIcon = GachaCard(go, "card", gacha.AfterAnim_single);
            // The scale tween starts off. The next line sets the duration on that same tween.
            gacha.imgIcon.gameObject.Comp<UITweenScale>().enabled = false;
            gacha.imgIcon.GetComponent<UITweenScale>().duration = 0.2f;
            GameObject cards = Obj("cards", go);
            // Ten cards for a ten draw. Each reports its own index when turned.
            gacha.imgIcons = new Image[10];
            for (int i = 0; i < 10; i++)
            {
                // Copied so each card's lambda keeps its own index.
                int idx = i;
                gacha.imgIcons[i] = GachaCard(cards, "card" + i, () => gacha.AfterAnim_multi(idx));
            }

            gacha.After_Eff = Obj("After_Eff", go);
            gacha.effect_get = Obj("effect_get", _effects);
            Obj("chips", gacha.effect_get).Comp<ParticleSystem>();
            gacha.bg_get = Image(_effects, "bg_get").gameObject;
            gacha.InLight = Obj("InLight", _effects);
            gacha.InLight.Comp<ParticleSystem>();
            gacha.MCircle = Spinning(_effects, "MCircle");
            gacha.MCircle_glow = Spinning(_effects, "MCircle_glow");
            gacha.outs = new[] { Obj("out_top", go), Obj("out_bottom", go) };

            gacha.AllButton = Button(go, "btnAll", gacha.AfterAnim_All).gameObject;
            gacha.ReButton = Button(go, "btnRe", gacha.ReGacha).gameObject;
            Image(gacha.ReButton, "Image");
            Text(gacha.ReButton, "Text (1)");
            gacha.OkButton = Button(go, "btnOk", gacha.Ok).gameObject;
            gacha.Back = Image(go, "Back").gameObject;
            gacha.Resize = Obj("Resize", go);
            Text(gacha.Resize, "Text");
            Button(gacha.Resize, "btnAddInven", gacha.AddInven);
            Button(gacha.Resize, "btnNo", gacha.NoResize);
        }

        /// <summary>A card: its back (fades out), the spark over it (child 0, two colour tweens) and the front (child 1).</summary>
        static Image GachaCard(GameObject _parent, string _name, UnityEngine.Events.UnityAction _turn)
        {
            // The button's Image is the card's back, the part that fades out.
            Image card = Button(_parent, _name, _turn).GetComponent<Image>();
            Tween<UITweenColor>(card.gameObject);
            GameObject spark = Image(card.gameObject, "spark").gameObject;
            // Tween always adds a new component, so these two calls leave two colour tweens on the
            // spark.
            Tween<UITweenColor>(spark);
            Tween<UITweenColor>(spark);
            spark.SetActive(false);
            Tween<UITweenColor>(Image(card.gameObject, "front").gameObject);
            return card;
        }

        static GameObject Spinning(GameObject _parent, string _name)
        {
            GameObject go = Image(_parent, _name).gameObject;
            Tween<UITweenColor>(go);
            Tween<UITweenRotate>(go);
            return go;
        }

        /// <summary>A short tween, off until the popup starts it.</summary>
        static T Tween<T>(GameObject _go) where T : UITweenBase
        {
            // AddComponent, not a lookup: each call adds another tween even if one of the same
            // type is already there.
            T t = _go.AddComponent<T>();
            t.duration = 0.2f;
            t.enabled = false;
            return t;
        }
    }
}
