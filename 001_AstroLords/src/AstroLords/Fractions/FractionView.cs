/*
 * Displays the current player's fraction: its name, its config, a table of attack aftereffects, a
 * maturity marker and the state of any fraction change. UpdateView rebuilds everything and runs on
 * enable and whenever the fraction model notifies this observer. UpdateChanging also runs every
 * frame, so the change countdown and progress bar keep moving. Observer registration is tied to
 * OnEnable and OnDisable, so the view gets no notifications while inactive. Serialized references
 * other than the aftereffect prefab are optional and are skipped when unassigned.
 */
using System.Collections.Generic;
using AstroLords;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Fractions
{
    public class FractionView : MonoBehaviour, IObserver
    {
        [SerializeField] UILabel _playerName;
        [SerializeField] UIDraggablePanel _aftereffectDragPanel;
        [SerializeField] FractionConfigView _configView;

        [SerializeField] UITable _aftereffectsTable;
        [SerializeField] FractionAttackAftereffectView _aftereffectPrefab;   

        [SerializeField] GameObject _matureParent;

        [SerializeField] UILabel _changingLabel;
        [SerializeField] GameObject _changeButtonParent;
        
        [SerializeField] GameObject _isChangingParent;
        [SerializeField] UISlider _changingProgress;                
        
        /// <summary>
        /// Whether the science requirements for fraction maturity are met; it is recomputed in each
        /// UpdateView and used by UpdateChanging to pick the change duration.
        /// </summary>
        private bool _mature;        
        private List<FractionAttackAftereffectView> _aftereffectViews = new List<FractionAttackAftereffectView>();   
        
        void IObserver.UpdateData(IObservable data)
        {
            UpdateView();
        }
        
        void OnEnable()
        {
            UpdateView();//просто для обработки мимикрии
            PlayerModel.CurrPlayer.Fraction.AddObserver(this);                        
        }

        void OnDisable()
        {
            PlayerModel.CurrPlayer.Fraction.RemoveObserver(this);            
        }

        void UpdateView()
        {
            _mature = ScienceRequirements.Satisfied(FractionsConfig.Instance.FractionMaturityReguirements);
            
            if (_playerName != null)
            {
                _playerName.text = PlayerModel.CurrPlayerName;
            }

            FractionModel fractionModel = PlayerModel.CurrPlayer.Fraction;

            if (_configView != null)
            {
                _configView.Show(fractionModel.Config, string.Empty);
            }

            if (_aftereffectsTable != null)
            {
                // Hides the prefab object itself; the rows shown are the entries of
                // _aftereffectViews.
                _aftereffectPrefab.gameObject.SetActive(false);

                // One row for the player's own fraction, plus one per bonus and one per penalty;
                // with 2 bonuses and 3 penalties, count is 6.
                int count = PlayerModel.CurrPlayer.Fraction.BonusesFractions.Count + PlayerModel.CurrPlayer.Fraction.PenaltiesFractions.Count + 1;

                // Grows or shrinks _aftereffectViews to count under the table, so the index loop
                // below can address every row.
                AppUtils.AdjustViewsCount(_aftereffectViews, _aftereffectsTable.gameObject, _aftereffectPrefab, count, true);

                for (int i = 0; i < count; i++)
                {
                    FractionModel.AttackAfterEffect effect;

                    // Row 0 is built from the player's own fraction; BlockedTill is passed only
                    // while the fraction is blocked, otherwise -1.
                    if (i == 0)
                    {
                        effect = new FractionModel.AttackAfterEffect(
                            PlayerModel.CurrPlayer.Fraction.Name,
							PlayerModel.CurrPlayer.Fraction.IsBlocked ? PlayerModel.CurrPlayer.Fraction.BlockedTill : -1,
							PlayerModel.CurrPlayer.Fraction.IsChanging,
                            FractionsConfig.BuffType.OWN);
                    }
                    else if (i < PlayerModel.CurrPlayer.Fraction.BonusesFractions.Count + 1)
                    {
                        // Rows 1 to the bonus count map to bonus entries starting at 0; with 2
                        // bonuses, rows 1 and 2 take entries 0 and 1.
                        effect = PlayerModel.CurrPlayer.Fraction.BonusesFractions.GetValue(i - 1);
                    }
                    else
                    {
                        // The remaining rows index penalties after subtracting the own row and the
                        // bonuses; with 2 bonuses, row 3 takes penalty 0 and row 5 takes penalty
                        // 2.
                        effect = PlayerModel.CurrPlayer.Fraction.PenaltiesFractions.GetValue(i - PlayerModel.CurrPlayer.Fraction.BonusesFractions.Count - 1);
                    }

                    _aftereffectViews[i].Show(effect);
                }

                // Asks the table to lay out the rows again, and below returns the scroll panel to
                // its start, since the set of rows may have changed.
                _aftereffectsTable.repositionNow = true;

                if (_aftereffectDragPanel != null)
                {
                    _aftereffectDragPanel.ResetPosition();
                }
            }
                        
            if (_matureParent != null)
            {
                _matureParent.SetActive(_mature);
            }
            
            UpdateChanging();
        }

        public void OnChangeFractionPressed()
        {
            ChangeFractionView.Show();
        }

		void UpdateChanging()
		{
            if (PlayerModel.CurrPlayer.Fraction.IsChanging)
            {
                if (_changeButtonParent != null)
                {
                   _changeButtonParent.SetActive(false);                    
                }

                if (_isChangingParent != null)
                {                    
                    _isChangingParent.SetActive(true);
                }
                
                // Ticks left until the change ends, measured against the server tick.
                long timeRemaining = PlayerModel.CurrPlayer.Fraction.ChangeFractionEndTime - AppGlobalVariables.ServerTick;


                if (_changingProgress != null)
                {                    
                    // The full change duration, which depends on maturity.
                    long fullDuration = FractionsConfig.Instance.GetChangingSettings(_mature).Duration;

                    // Share of the change already elapsed, clamped to 0..1; with a duration of
                    // 3600 and 900 remaining, the slider shows 0.75.
                    _changingProgress.sliderValue = Mathf.Clamp01((float) (fullDuration - timeRemaining) / fullDuration);
                }

                if (_changingLabel != null)
                {
                    _changingLabel.gameObject.SetActive(true);
                    // Fills the localized template with the future fraction's localized name and
                    // the remaining time as a day, hour, minute and second string.
                    _changingLabel.text = string.Format(AstroLordsLocalization.getValue("CHANGING_FRACTION_TEXT"), PlayerModel.CurrPlayer.Fraction.LocalizedFutureName, timeRemaining.ToDayHourMinutesSecondsString());
                }
            }
            else
            {
                // When no change is running, the label and the progress parent are hidden and the
                // change button is shown again.
                if (_changingLabel != null)
                {
                    _changingLabel.gameObject.SetActive(false);
                }

                if (_changeButtonParent != null)
                {
                   _changeButtonParent.SetActive(true);                    
                }

                if (_isChangingParent != null)
                {                    
                    _isChangingParent.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Runs every frame, so the countdown text and progress follow the server tick between
        /// model notifications.
        /// </summary>
        void Update()
        {
            UpdateChanging();
        }
    }
}
