/*
 * Shows whether a base's starbase switch is open or closed, and lets a player with full control of
 * that base open it, close it, or speed up a switch already under way. Init binds the view to the
 * base's switch model and registers it as an observer. Every notification from the model redraws
 * the panels through UpdateView. While a switch runs, Update redraws the countdown each frame.
 * Each button first asks for confirmation, then shows a waiting overlay and sends the request
 * through StarbaseController; OnResponse hides the overlay again. UpdateView reads the model and
 * the base without null checks, so Init must run before the view is drawn.
 */
namespace AstroLords.Base.Buildings
{
    using AstroLords.Domain.Missions.Result;
    using AstroLords.Observers;
    using Assets.Scripts.AstroLords.Config;
    using System;
    using UnityEngine;

    public class StarbaseSwitchView : MonoBehaviour, IObserver
    {
        [SerializeField]
        private GameObject _openedParent;
        [SerializeField]
        private GameObject _closedParent;
        [SerializeField]
        private GameObject _openParent;
        [SerializeField]
        private GameObject _closeParent;
        [SerializeField]
        private GameObject _accelerateParent;
        [SerializeField]
        private GameObject _inProgressParent;
        [SerializeField]
        private UISlider _progressbar;
        [SerializeField]
        private UILabel _progressLabel;
        [SerializeField]
        private WaitingArrowWithBlackout _waiting;
        /// <summary>
        /// Last remaining time written to the slider and label; Init sets it to -1L before the
        /// first UpdateView.
        /// </summary>
        private long _shownRemainingTime;
        private IReadonlyBaseModel _shownBase;
        private IReadonlyStarbaseSwitch _model;

        void IObserver.UpdateData(IObservable data)
        {
            this.UpdateView();
        }

        /// <summary>
        /// Rebinds to a different base. The old model's observer is removed first, so a view that
        /// is reused does not keep receiving another base's updates.
        /// </summary>
        public void Init(IReadonlyBaseModel shownBase)
        {
            this._shownBase = shownBase;
            if (this._model != null)
            {
                this._model.RemoveObserver(this);
            }
            this._model = this._shownBase.Starbase.Switch;
            if (this._model != null)
            {
                this._model.AddObserver(this);
            }
            if (this._waiting != null)
            {
                this._waiting.Hide();
            }
            this._shownRemainingTime = -1L;
            this.UpdateView();
        }

        /// <summary>
        /// OnEnable and OnDisable add and remove the observer as the object is shown and hidden, so
        /// a hidden view gets no model notifications.
        /// </summary>
        private void OnEnable()
        {
            if (this._model != null)
            {
                this._model.AddObserver(this);
            }
        }

        private void OnDisable()
        {
            if (this._model != null)
            {
                this._model.RemoveObserver(this);
            }
        }

        private void UpdateView()
        {
            if (this._openedParent != null)
            {
                this._openedParent.SetActive(this._model.Enabled);
            }
            if (this._closedParent != null)
            {
                this._closedParent.SetActive(!this._model.Enabled);
            }
            // Open, close and accelerate are offered only at this access level; with any other
            // level only the state panels and progress are shown.
            bool hasFullControl = this._shownBase.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL;
            if (this._openParent != null)
            {
                // Open is shown only while the switch is closed and no switch is running; close is
                // the mirror case below.
                this._openParent.SetActive(!this._model.Enabled && !this._model.Switching && hasFullControl);
            }
            if (this._closeParent != null)
            {
                this._closeParent.SetActive(this._model.Enabled && !this._model.Switching && hasFullControl);
            }
            if (this._accelerateParent != null)
            {
                // Accelerate needs Enabled and Switching both true and no earlier acceleration;
                // its price in OnAcceleratePressed comes from the disabling acceleration config.
                this._accelerateParent.SetActive((this._model.Enabled && this._model.Switching) && (!this._model.Accelerated && hasFullControl));
            }
            if (this._inProgressParent != null)
            {
                if (!this._model.Switching)
                {
                    this._inProgressParent.SetActive(false);
                }
                else
                {
                    this._inProgressParent.SetActive(true);
                    // The timer is drawn at once so the panel does not appear with stale values
                    // before the next Update.
                    this.UpdateTimer();
                }
            }
        }

        private void Update()
        {
            this.UpdateTimer();
        }

        /// <summary>
        /// Runs every frame, but writes to the widgets only when the whole-second part of the
        /// remaining time changes.
        /// </summary>
        private void UpdateTimer()
        {
            if ((this._model != null) && this._model.Switching)
            {
                // Time left until the switch ends, in the same units as ServerTick.
                long remainingTime = this._model.SwitchingEndTime - AppGlobalVariables.ServerTick;
                // Integer division by 1000 groups values. With 65400 shown and 65900 now, both
                // give 65, so nothing is redrawn; at 64999 the quotient becomes 64 and the widgets
                // update.
                if ((remainingTime / 1000L) != (this._shownRemainingTime / 1000L))
                {
                    this._shownRemainingTime = remainingTime;
                    // Fills as time passes. With a duration of 60000 and 15000 remaining, the
                    // slider is 1 - 0.25 = 0.75.
                    this._progressbar.sliderValue = 1f - ((float) this._shownRemainingTime) / ((float) this._model.SwitchingDuration);
                    this._progressLabel.text = this._shownRemainingTime.ToDayHourMinutesSecondsString(3);
                }
            }
        }

        public void OnOpenPressed()
        {
            ConfirmationPopup.Show(delegate (bool confirmed) {
                if (confirmed)
                {
                    if (this._waiting != null)
                    {
                        this._waiting.ShowWaiting();
                    }
                    // true asks the server to open the starbase; OnClosePressed sends false with
                    // the same ids.
                    StarbaseController.SendStarbaseSwitchState(this._shownBase.Id, AstroLords.Player.BaseView2.ShownPlayer.Id, true, new Action<bool>(this.OnResponse));
                }
            }, AstroLordsLocalization.getValue("OPEN_STARBASE_CONFIRMATION"));
        }

        public void OnClosePressed()
        {
            ConfirmationPopup.Show(delegate (bool confirmed) {
                if (confirmed)
                {
                    if (this._waiting != null)
                    {
                        this._waiting.ShowWaiting();
                    }
                    StarbaseController.SendStarbaseSwitchState(this._shownBase.Id, AstroLords.Player.BaseView2.ShownPlayer.Id, false, new Action<bool>(this.OnResponse));
                }
            }, AstroLordsLocalization.getValue("CLOSE_STARBASE_CONFIRMATION"));
        }

        public void OnAcceleratePressed()
        {
            // The deuterium price is the summed quantity of the configured disabling acceleration
            // price.
            int quantity = AstroLords.Configs.ConfigController.Instance.getConfig<AstroLords.Domain.Config.StarbaseConfig>().disablingAccelerationPrice.GetSumQuantity();
            SpendingConfirmationPopup.Show(new Action<bool>(this.OnAccelerateConfirmed), AstroLordsLocalization.getValue("ACCELERATE_STARBASE_DISABLING"), quantity, CurrencyType.DEUTERIUM);
        }

        private void OnAccelerateConfirmed(bool confirmed)
        {
            if (confirmed)
            {
                if (this._waiting != null)
                {
                    this._waiting.ShowWaiting();
                }
                StarbaseController.SendStarbaseAccelerateSwitchingState(this._shownBase.Id, AstroLords.Player.BaseView2.ShownPlayer.Id, new Action<bool>(this.OnResponse));
            }
        }

        /// <summary>
        /// Only hides the overlay, whether or not the request succeeded. The panels change only
        /// when the model notifies its observers.
        /// </summary>
        private void OnResponse(bool success)
        {
            if (this._waiting != null)
            {
                this._waiting.Hide();
            }
        }
    }
}
