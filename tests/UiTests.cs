/*
 * Tests how observer components show a bound TradeModel's values in NGUI labels and popup lists.
 * Helpers build the observed objects as a scene would, setting each observer's key by reflection.
 * Each test keeps the popup inactive while observers are added, ties model and popup with an
 * AppFacade, and then activates the popup so the observers link. Later changes reach the UI only
 * after a frame and a DataBindingController update. Each test deallocates the facade in finally.
 */
using System.Reflection;
using AstroLords.Buildings.View;
using AstroLords.Commands.OortCloud;
using AstroLords.Domain.OortCloud;
using AstroLords.UI;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    /// <summary>
    /// Shares the player-loop collection, so these tests run one at a time with the other classes
    /// in that collection.
    /// </summary>
    [Collection("PlayerLoop")]
    public class UiTests
    {
        // A label under the popup that shows the model's value at the key, as a scene sets it up.
        static LabelObserverBehaviour AddLabel(GameObject popup, string key)
        {
            var field = new GameObject("lbl" + key);
            // Parented under the popup, so activating the popup also activates the label.
            field.transform.parent = popup.transform;
            field.AddComponent<UILabel>();
            return Observe<LabelObserverBehaviour>(field, key);
        }

        // An observer of the model's value at the key on the object, as a scene sets it up.
        static T Observe<T>(GameObject field, string key) where T : BaseDataObserverBehaviour
        {
            var observer = field.AddComponent<T>();
            // The key goes into EventName, a non-public field declared on
            // BaseDataTypeObserverBehaviour<object>. The field is looked up there and set on the
            // observer, whatever T is.
            typeof(BaseDataTypeObserverBehaviour<object>).GetField("EventName", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(observer, key);
            return observer;
        }

        /// <summary>
        /// Names the label for a field of an observed object and gives it starting text, so a test
        /// can tell whether binding replaced that text.
        /// </summary>
        static UILabel AddText(GameObject parent, string name, string text)
        {
            var field = new GameObject(name);
            field.transform.parent = parent.transform;
            var label = field.AddComponent<UILabel>();
            label.text = text;
            return label;
        }

        [Fact]
        public void LabelObserverShowsTheBoundModelValueAndFollowsItsChangeAndAWrongKeyIsRefused()
        {
            PlayerLoop.Reset();
            PlayerLoop.FrameTime = 0.1f;
            var model = Binding.init<TradeModel>();
            // Set before any observer exists, so "3" can only come from the link made on
            // activation, not from a change event.
            model.AutoSlotsLimit = 3;
            var popup = new GameObject("trade");
            // Inactive while observers are added, so they link only after the facade exists, when
            // the popup is activated.
            popup.SetActive(false);
            UILabel label = AddLabel(popup, "AutoSlotsLimit").GetComponent<UILabel>();
            // "NoSuchValue" names no value of the model, so this observer's link is expected to
            // end in ObserverLinkType.Error.
            LabelObserverBehaviour wrong = AddLabel(popup, "NoSuchValue");
            var facade = new AppFacade(model, popup);
            try
            {
                popup.SetActive(true);
                Assert.Equal("3", label.text);
                Assert.Equal(ObserverLinkType.Error, wrong.observerLinkType);

                // The model's setter queues the change; the next binding tick delivers it.
                model.AutoSlotsLimit = 5;
                Assert.Equal("3", label.text);
                PlayerLoop.RunFrame();
                // Both the frame and the binding controller's update run before the new value is
                // expected in the label.
                BaseSingletonController<DataBindingController>.instance.update();
                Assert.Equal("5", label.text);
            }
            finally
            {
                // In finally, so the model and popup are unbound even when an assertion fails.
                facade.Dealloc();
            }
        }

        [Fact]
        public void ALabelInsideTheMarketWindowShowsTheWindowsModelAndFollowsTheMarketsAnswer()
        {
            // The desktop UI (SignedInServer.Windows): a label on the market window's tabs shows its model's count of local lots.
            SignedInServer.Windows(data =>
            {
                BuildingPopup.OpenMarket();
                PlayerLoop.RunFrame();
                GameObject tabs = ((Component)Frames.Part(TradeController.Instance, "_tabs")).gameObject;
                // The tabs are deactivated while the label is added, so the new observer links to
                // the market window's model when they are reactivated.
                tabs.SetActive(false);
                UILabel label = AddLabel(tabs, "LocalMarketLotsCount").GetComponent<UILabel>();
                tabs.SetActive(true);
                // Before the market answer arrives, the base has no local lot, so the count is
                // "0".
                Assert.Equal("0", label.text);

                // The market's answer gives the base a local lot (TradeController.UpdateMeliorsGUI).
                ServerData.Waiting<TradeGetMarketCommand>().OnCommandResult(ServerData.Json("{\"success\":true,\"data\":[{\"baseId\":1,\"extraLots\":0," +
                    "\"sellingLots\":[],\"autoPurchaseSlots\":[],\"lots\":[{\"id\":9,\"type\":600,\"price\":2,\"quantity\":10,\"username\":\"seller\"," +
                    "\"base\":{\"id\":5,\"name\":\"Depot\"},\"expireAt\":0,\"global\":false}]}]}"));
                // Runs frames until the change has gone through the binding ticks and the label
                // shows the one local lot.
                Frames.RunUntil(() => label.text == "1");
            },
            // The server's new player with a market on its base.
            data => ((CommandData)data.GetArray("bases")[0]).GetArray("buildings").Add(ServerData.Json(
                "{\"id\":4,\"buildingType\":" + (int)EntityType.Market + ",\"level\":1,\"processType\":5,\"enabled\":true,\"paused\":false,\"autoPaused\":false}")));
        }

        [Fact]
        public void AnObjectsLabelsShowItsFieldsAndALabelNamingNoneKeepsItsText()
        {
            // The market's labels: "lblMarketLevel" names a field of the model's market, "lblTitle" none.
            PlayerLoop.Reset();
            var model = Binding.init<TradeModel>();
            model.CurrentMarket = new MarketData { MarketLevel = 2 };
            var popup = new GameObject("trade");
            popup.SetActive(false);
            var market = new GameObject("market");
            market.transform.parent = popup.transform;
            // Starts empty, so "2" can only come from the market's MarketLevel.
            UILabel level = AddText(market, "lblMarketLevel", string.Empty);
            UILabel title = AddText(market, "lblTitle", "Market");
            // The observer sits on the labels' parent and fills its child labels from the fields
            // of CurrentMarket.
            Observe<DataObserverBehaviour>(market, "CurrentMarket");
            var facade = new AppFacade(model, popup);
            try
            {
                popup.SetActive(true);
                Assert.Equal("2", level.text);
                Assert.Equal("Market", title.text);
            }
            finally
            {
                facade.Dealloc();
            }
        }

        [Fact]
        public void APopupListShowsTheItemOfTheModelsValueAndKeepsItForAValueNotInTheConfig()
        {
            // The list's values are the statistics config's predicates, its items those of a text that the localization
            // gives back as it is.
            SignedInServer.Windows(data =>
            {
                var model = Binding.init<TradeModel>();
                // "b" is the second of the predicates ["a","b"] written by changeData, so the list
                // is expected to select the second item, "Second".
                model.selectedResourceSpriteName = "b";
                var popup = new GameObject("trade");
                popup.SetActive(false);
                var field = new GameObject("choice");
                field.transform.parent = popup.transform;
                var list = field.AddComponent<UIPopupList>();
#pragma warning disable 618
                var observer = Observe<PopUpListObserverBehaviour>(field, "selectedResourceSpriteName");
                // The localization key "First,Second" is given back unchanged and supplies the
                // list's items in order.
                typeof(PopUpListObserverBehaviour).GetField("_localizationKey", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(observer, "First,Second");
                // "OTHER.predicates" points at the "OTHER" entry of configStat.json and its
                // predicates array, the values matched against the model.
                typeof(PopUpListObserverBehaviour).GetField("_configValuesKey", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(observer, "OTHER.predicates");
#pragma warning restore 618
                var errors = new System.Collections.Generic.List<ObserverException>();
                System.Action<ObserverException> onError = errors.Add;
                // Binding errors are collected so the test can assert that an unmatched value
                // raises none.
                DataBindingController.OnError += onError;
                var facade = new AppFacade(model, popup);
                try
                {
                    popup.SetActive(true);
                    Assert.Equal("Second", list.selection);

                    // A value that none of the config's values matches leaves the list as it is.
                    model.selectedResourceSpriteName = "c";
                    PlayerLoop.RunFrame();
                    BaseSingletonController<DataBindingController>.instance.update();
                    Assert.Empty(errors);
                    Assert.Equal("Second", list.selection);
                }
                finally
                {
                    // Unsubscribed in finally, so errors from later tests never reach this list.
                    DataBindingController.OnError -= onError;
                    facade.Dealloc();
                }
            },
            changeData: data => System.IO.File.WriteAllText(System.IO.Path.Combine(data, "config", "common", "common", "configStat.json"),
                "[{\"name\": \"OTHER\", \"predicates\": [\"a\", \"b\"]}]"));
        }
    }
}
