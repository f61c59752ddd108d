/*
 * Records a mouse press, release or move and replays it through AstroInput's mouse simulation. The
 * pointer position is stored as whole-number X and Y.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;

namespace UnitTest {
    class MouseInputAction : InputAction {
        public const string TypeString = "MouseInputAction";
        /// <summary>
        /// A negative value marks a plain move with no button event.
        /// </summary>
        public int Button;
        public bool MouseDownOrUp;
        public Vector3 MousePos;

        public MouseInputAction(int button, bool mouseDownOrUp, Vector3 mousePos, long timeStamp) : base(timeStamp) {
            Button = button;
            MouseDownOrUp = mouseDownOrUp;
            MousePos = mousePos;
        }

        public override string ToString() {
            return string.Format("MouseAction button={0}, down or up = {1}, pos={2},{3}, base={4}", Button, MouseDownOrUp, MousePos.x, MousePos.y, base.ToString());
        }

        public static MouseInputAction Deserialize(CommandData data, long timeStamp) {
            var button = data.GetInt("Button");
            var mouseDownOrUp = data.GetBool("MouseDownOrUp");
            // Z is not stored, so it is zero after loading.
            Vector3 mousePos = Vector3.zero;
            mousePos.x = data.GetInt("X");
            mousePos.y = data.GetInt("Y");

            return new MouseInputAction(button, mouseDownOrUp, mousePos, timeStamp);
        }

        public override CommandData Serialize() {
            var data = base.Serialize();
            data.SetString("Type", TypeString);
            data.SetInt("Button", Button);
            data.SetBool("MouseDownOrUp", MouseDownOrUp);
            // The cast truncates fractions, so a position of 120.7 is saved as 120.
            data.SetInt("X", (int) MousePos.x);
            data.SetInt("Y", (int) MousePos.y);
            return data;
        }

        public override void Execute(string recordingName) {
            // Presses land three loops ahead and releases four, while a move takes effect at once
            // because it only sets the simulated position.
            if (Button >= 0) {
                if (MouseDownOrUp) {
                    AstroInput.SimulateMouseDown(Button, MousePos);
                } else {
                    AstroInput.SimulateMouseUp(Button, MousePos);
                }
            } else {
                AstroInput.SimulateMouseMove(MousePos);
            }
        }
    }
}
