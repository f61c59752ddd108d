using System.Reflection;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class UiTests
    {
        // A label under the popup that shows the model's value at the key, as a scene sets it up.
        static LabelObserverBehaviour AddLabel(GameObject popup, string key)
        {
            var field = new GameObject("lbl" + key);
            field.transform.parent = popup.transform;
            field.AddComponent<UILabel>();
            var observer = field.AddComponent<LabelObserverBehaviour>();
            typeof(BaseDataTypeObserverBehaviour<object>).GetField("EventName", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(observer, key);
            return observer;
        }

        [Fact]
        public void LabelObserverShowsTheBoundModelValueAndFollowsItsChangeAndAWrongKeyIsRefused()
        {
            PlayerLoop.Reset();
            PlayerLoop.FrameTime = 0.1f;
            var model = Binding.init<TradeModel>();
            model.AutoSlotsLimit = 3;
            var popup = new GameObject("trade");
            popup.SetActive(false);
            UILabel label = AddLabel(popup, "AutoSlotsLimit").GetComponent<UILabel>();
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
                BaseSingletonController<DataBindingController>.instance.update();
                Assert.Equal("5", label.text);
            }
            finally
            {
                facade.Dealloc();
            }
        }
    }
}
