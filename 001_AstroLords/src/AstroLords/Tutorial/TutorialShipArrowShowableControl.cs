/*
 * Showable control that centres the battle camera, over CenteringDuration, whenever it is shown.
 * It targets the ship base from OtherShipsGui, or its own transform when there is none.
 */
using AstroLords.Battle;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialShipArrowShowableControl : TutorialShowableControl
    {
        const float CenteringDuration = 1f;

        OtherShipsGui _shipGUI;
        Transform _transform;

        /// <summary>
        /// References are cached before base.OnEnable runs, so they are set if Show is called
        /// during that call.
        /// </summary>
        protected override void OnEnable()
        {
            _shipGUI = GetComponent<OtherShipsGui>();
            _transform = transform;
            base.OnEnable();
        }

        public override void Show()
        {
            base.Show();

            var pos = _shipGUI == null || _shipGUI.ShipBase == null ? _transform : _shipGUI.ShipBase.transform;

            BattleCameraController.Instance.CenterCameraOn(pos.position, CenteringDuration);
        }
    }
}
