/*
 * Builds an NGUI quantity control in code and wires its private fields as a scene would. It then
 * drives the control with the messages the UI camera sends, checking that clicks and typed input
 * reach the callbacks and the label.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class NguiViewTests
    {
        // Sets a field that the scene would set on the component.
        static void Wire(object target, string field, object value)
        {
            // GetField returns null for a misspelt field name, so a wrong name fails here with a
            // NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        // What the UI camera sends for a click: press, release, click.
        static void Click(GameObject button)
        {
            button.SendMessage("OnPress", true);
            button.SendMessage("OnPress", false);
            button.SendMessage("OnClick");
        }

        [Fact]
        public void PlusMinusCountIsShownOnTheInputLabelAfterClicksAndTyping()
        {
            PlayerLoop.Reset();
            var root = new GameObject("quantity");
            // The root stays inactive while its parts are added and wired, so its components start
            // up only on SetActive(true), with their fields already set.
            root.SetActive(false);
            var plus = new GameObject("plus");
            var minus = new GameObject("minus");
            var field = new GameObject("count");
            plus.transform.parent = minus.transform.parent = field.transform.parent = root.transform;
            var input = field.AddComponent<UIInput>();
            input.label = NGUITools.AddWidget<UILabel>(field);
            var control = root.AddComponent<PlusMinusBehaviourWithAcceleration>();
            Wire(control, "_plusButton", plus);
            Wire(control, "_minusButton", minus);
            Wire(control, "_input", input);
            root.SetActive(true);

            // The popups keep the count and show it in the input, as here.
            int count = 5;
            System.Action show = () => input.text = count.ToString();
            // The three callbacks add to, subtract from and set the count, and each then shows the
            // new value.
            control.Subscribe(d => { count += d; show(); }, d => { count -= d; show(); }, c => { count = c; show(); });
            show();
            // One frame lets the components finish starting up before the clicks arrive.
            PlayerLoop.RunFrame();

            Click(plus);
            Click(plus);
            Click(minus);
            // Starting from 5, plus one, plus one and minus one gives 6.
            Assert.Equal("6", input.label.text);

            input.selected = true;
            // The backspace erases the shown "6", then 42 is typed and the newline submits it,
            // which sets the count through the third callback.
            field.SendMessage("OnInput", "\b42\n");
            input.selected = false;
            Assert.Equal(42, count);
            Assert.Equal("42", input.label.text);
        }
    }
}
