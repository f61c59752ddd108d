// Stands in for the engine's prefab files: what a prefab that the client loads by path holds beyond blank parts.
// Set on the engine stand-in with the scene table (Scenes.Use): Contents for each prefab loaded by path, PartContents
// for each part that a fill adds.
using System;
using System.Collections.Generic;
using AstroLords.Hangar;
using AstroLords.InternalMail;
using AstroLords.Shop;
using AstroLords.UI;
using AstroLords.UI.Base;
using AstroLords.UI.DailyPrize;
using Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts;
using UnityEngine;

namespace EnginePlayer
{
    public static class Prefabs
    {
        // The windows that PopUpController opens by their path (under UI/Desktop/ or UI/Mobile/): the behaviour at
        // each one's root that the code needs there, and what the code reads in it beyond blank parts.
        static readonly Dictionary<string, Action<GameObject>> Popups = new Dictionary<string, Action<GameObject>>
        {
            // PaymentMethodSelection.cs:60 opens the converter; its input tells it of typing through an
            // InputChangedRouter (TritiumConverter.cs:59-62).
            { "DeuteriumExchangeGUI/TritiumConverterPopup", TritiumConverterPopup },
            // DailyPrizeController.2.cs:72-75 shows the prizes through DailyPrizeView.Instance.
            { "DailyPrize/DailyPrizePopup", DailyPrizePopup },
            // HireLordView.cs:88/94 open it with data, which reaches its observer (PopUpController.cs:305).
            { "Arena/HireLordView", HireLordPopup },
            // ScienceViewPopup.cs:126-128 reads its Instance after opening it.
            { "Science/SciencePopup", popup => Placeholders.AddFilled(popup, typeof(ScienceViewPopup)) },
            // The science info popup (ScienceItemView.cs:196-200) is the full view of a science: the levels, the
            // requirements and the learn buttons that the short view of the tree leaves out (ScienceItemView.cs:343-348).
            { "Science/ScienceInfoPopup", popup => Scenes.Set(Placeholders.AddFilled(popup, typeof(ScienceItemView)), "_shortView", false) },
            // OortUiController.cs:208 and SabotagePopUpObserver.cs:27 open them with data, which reaches their observer.
            { "OortCloud/TransportationPopup", popup => Placeholders.AddFilled(popup, typeof(TransportationPopUpObserver)) },
            { "Diplomacy/SabotagePopup", popup => Placeholders.AddFilled(popup, typeof(SabotagePopUpObserver)) },
            // BuildingPopup.cs:337 and AuctionView.cs:31 open them; their controllers run them: the market's purchases go
            // through TradeController.Instance (MakePurchasePopUpObserver.cs:100), the auction's lots are asked for in
            // AuctionController.Init (AuctionController.cs:15-32).
            { "Market/MarketPopup", popup => Placeholders.AddFilled(popup, typeof(TradeController)) },
            { "Auction/AuctionPopup", popup => Placeholders.AddFilled(popup, typeof(AuctionController)) },
        };

        // What a part holds wherever a prefab has it, by its type.
        static readonly Dictionary<Type, Action<Component>> PartsByType = new Dictionary<Type, Action<Component>>
        {
            // A ship's "fixed 13 weapon slots" each go under their own parent (ShipViewNotBattle.cs:496-507).
            { typeof(ShipViewNotBattle), ship => Scenes.Set(ship, "_slotViewParents", Children(ship, "Slot", 13)) },
            // The shop shows its storage with isInShop (ShopView2.cs:266), whose slots are ShopSlotViews (StorageView.cs:1008-1014).
            { typeof(ShopView2), ShopStorage },
            // The mail window's slider holds a page for each of its sub-windows, in their order (MailPopupView.cs:14-21,
            // 190-197; ContentSlider.cs:59-68).
            { typeof(MailPopupView), MailPages },
            // An asteroid's hexes: line 0 is the centre hex, line L (up to MAP_MAX_LINES - 1) has L * 6 (Hexagon.cs:46-52,
            // 142-215); HexBuilder.Start finds the first two (HexBuilder.cs:654-658).
            { typeof(HexBuilder), Hexes },
            // A building's model has no animation of its own (BuildingView.cs:30-35): the clips that StartEndAnimationManager
            // plays are named by the kinds of it (BuildingAnimationManager.cs:8-12), and art is missing.
            { typeof(BuildingView), view => NoPart(view, "_animationView") },
        };

        public static void Contents(string path, GameObject prefab)
        {
            foreach (var ui in new[] { PopUpController.DesktopUIPath, PopUpController.MobileUIPath })
            {
                Action<GameObject> contents;
                if (path.StartsWith(ui, StringComparison.Ordinal) && Popups.TryGetValue(path.Substring(ui.Length), out contents))
                    contents(prefab);
            }
        }

        public static void PartContents(Component part)
        {
            Action<Component> contents;
            if (PartsByType.TryGetValue(part.GetType(), out contents)) contents(part);
        }

        static void TritiumConverterPopup(GameObject popup)
        {
            var converter = Placeholders.AddFilled(popup, typeof(TritiumConverter));
            var router = Placeholders.AddFilled<InputChangedRouter>(((Component)Scenes.Get(converter, "_tritiumInput")).gameObject);
            router._target = popup;
            router._functionName = "OnInputChanged";
        }

        // The view reads a day's state for each of its 5 days, the activate button of each day from the second on
        // (DailyPrizeView.cs:356, 612-615, 856-873), and a grid for each of its 5 slot machines (DailyPrizeView.cs:354, 639-650).
        static void DailyPrizePopup(GameObject popup)
        {
            var view = Placeholders.AddFilled(popup, typeof(DailyPrizeView));
            Scenes.Set(view, "dayStateLabel", Parts<UILabel>(view, "DayLabel", 5));
            Scenes.Set(view, "dayStateBlackout", Parts<UISprite>(view, "DayBlackout", 5));
            Scenes.Set(view, "dayStateShineness", Parts<UISprite>(view, "DayShine", 5));
            Scenes.Set(view, "dayStateEmptyCellSprite", Parts<UISprite>(view, "DayEmpty", 5));
            Scenes.Set(view, "dayActivateButton", Children(view, "DayActivate", 4));
            Scenes.Set(view, "dayStateActivateButtons", Parts<Collider>(view, "DayActivateCollider", 4));
            Scenes.Set(view, "_slotParentGrids", Parts<UIGrid>(view, "Slot", 5));
        }

        // The view shows an icon and the type's name at a position for each of the 7 captain classes that it
        // offers (HireLordView.cs:49-57, 154-169).
        static void HireLordPopup(GameObject popup)
        {
            var view = Placeholders.AddFilled(popup, typeof(HireLordView));
            Scenes.Set(view, "_lordsPositionsIcons", Parts<UISprite>(view, "LordIcon", 7));
            Scenes.Set(view, "_lordsPositionsTypeNames", Parts<UILabel>(view, "LordName", 7));
        }

        static void ShopStorage(Component shop)
        {
            var storage = (Component)Scenes.Get(shop, "_storage");
            NoPart(storage, "_countableItemViewPrefab");
            Scenes.Set(storage, "_countableItemViewPrefab", Placeholders.Blank(typeof(ShopSlotView), "ShopSlot", null));
        }

        static void MailPages(Component view)
        {
            var pages = new List<Transform>();
            foreach (var subWindow in new[] { "_dialogsListView", "_dialogView", "_contactsView", "_writeMessageView", "_savedView" })
                pages.Add(((Component)Scenes.Get(view, subWindow)).transform);
            Scenes.Set(Scenes.Get(view, "_contentSlider"), "_contents", pages);
        }

        static void Hexes(Component builder)
        {
            var hexes = new List<Hexagon>();
            for (int line = 0; line < 6; line++)
                for (int position = 0; position < Math.Max(1, line * 6); position++)
                {
                    var hex = Part<Hexagon>(builder, "Hex" + line + "_" + position);
                    Scenes.Set(hex, "line", line);
                    Scenes.Set(hex, "linePosition", position);
                    hexes.Add(hex);
                }
            Scenes.Set(builder, "_hexes", hexes);
        }

        // A part that the fill made for a field and the prefab doesn't hold.
        static void NoPart(Component owner, string field)
        {
            var part = (Component)Scenes.Get(owner, field);
            if (part != null) UnityEngine.Object.DestroyImmediate(part.gameObject);
            Scenes.Set(owner, field, null);
        }

        // A blank child of the object, made where the object is (in a scene or in a prefab), as the placeholders make
        // one when it is asked for (Transform.Find).
        static GameObject Child(Component owner, string name)
        {
            return owner.transform.Find(name).gameObject;
        }

        static List<GameObject> Children(Component owner, string name, int count)
        {
            var list = new List<GameObject>();
            for (int i = 0; i < count; i++) list.Add(Child(owner, name + i));
            return list;
        }

        static T Part<T>(Component owner, string name) where T : Component
        {
            return (T)Placeholders.AddFilled(Child(owner, name), typeof(T));
        }

        static List<T> Parts<T>(Component owner, string name, int count) where T : Component
        {
            var list = new List<T>();
            for (int i = 0; i < count; i++) list.Add(Part<T>(owner, name + i));
            return list;
        }
    }
}
