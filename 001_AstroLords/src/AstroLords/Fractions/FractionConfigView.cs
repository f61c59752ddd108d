/*
 * Fills a fraction card or info popup from a fraction's config: icon, name, description, allied
 * and warring fractions, three buff tables, and markers for how the fraction relates to another
 * one. Every widget is optional and checked for null, so one component serves both small nested
 * cards and the full popup. Nested alliance and war cards are instances of this class shown by
 * name. Clicking a card opens the info popup through ShowWindow, which tracks that popup in a
 * static field.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Fractions
{
	public class FractionConfigView : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		UISprite _ico = null;

		[UnityEngine.SerializeField]
		UILabel _name = null;

		[UnityEngine.SerializeField]
		UILabel _desctiption = null;

		[UnityEngine.SerializeField]
		List<FractionConfigView> _alliancesViews = null;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _noWarsParent = null;

		[UnityEngine.SerializeField]
		List<FractionConfigView> _warViews = null;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _noAlliancesParent = null;

		[UnityEngine.SerializeField]
		UITable _mainBuffsTable;

		[UnityEngine.SerializeField]
		BuffView _mainBuffPrefab;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _mainBuffEmpty = null;

		[UnityEngine.SerializeField]
		UITable _bonusBuffsTable;

		[UnityEngine.SerializeField]
		BuffView _bonusBuffPrefab;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _bonusBuffEmpty = null;

		[UnityEngine.SerializeField]
		UITable _penaltyBuffsTable;

		[UnityEngine.SerializeField]
		BuffView _penaltyBuffPrefab;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _penaltyBuffEmpty = null;

		[UnityEngine.SerializeField]
		UITable _mainTable = null;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _relationWarParent;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _relationAllianceParent;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _relationOwnParent;

		FractionsConfig.Fraction _config;

		[UnityEngine.SerializeField]
		bool _closePopupBeforeShowConfig;

		List<BuffView> _mainBuffViews = new List<BuffView>();
		List<BuffView> _bonusBuffViews = new List<BuffView>();
		List<BuffView> _penaltyBuffViews = new List<BuffView>();

		/// <summary>
		/// One handle shared by all instances, pointing at the info popup opened by ShowWindow.
		/// </summary>
		static FractionConfigView _window;
		public void Show(string name)
		{
			// By-name shows relate the fraction to the current player's fraction, so nested cards
			// mark the player's own, allied or enemy fraction.
			Show(FractionsConfig.Instance.Fractions[name], PlayerModel.CurrPlayer.Fraction.Name);
		}

		public void Show(FractionsConfig.Fraction config)
		{
			// An empty relation turns all three relation markers off.
			Show(config, string.Empty);
		}

		public void Show(FractionsConfig.Fraction config, string relationToFraction)
		{
			_config = config;
			if (_ico != null)
			{
				_ico.spriteName = config.Icon;
			}

			if (_name != null)
			{
				_name.text = config.LocalizedName;
			}

			if (_desctiption != null)
			{
				_desctiption.text = config.LocalizedDescription;
			}

			if (_alliancesViews != null)
			{
				// Slots are a fixed list. With three slots and one union entry, slot 0 shows it
				// and slots 1 and 2 are hidden; entries beyond the slot count are not shown.
				for (int i = 0; i < _alliancesViews.Count; i++)
				{
					if (i >= config.Union.Count)
					{
						_alliancesViews[i].gameObject.SetActive(false);
					}
					else
					{
						_alliancesViews[i].gameObject.SetActive(true);
						// The nested view goes through Show(string), so it looks the fraction up
						// again and relates it to the player.
						_alliancesViews[i].Show(config.Union.GetValue(i));
					}
				}
				if (_noAlliancesParent != null)
				{
					_noAlliancesParent.SetActive(config.Union.Count == 0);
				}
			}

			if (_warViews != null)
			{
				for (int i = 0; i < _warViews.Count; i++)
				{
					if (i >= config.War.Count)
					{
						_warViews[i].gameObject.SetActive(false);
					}
					else
					{
						_warViews[i].gameObject.SetActive(true);
						_warViews[i].Show(config.War.GetValue(i));
					}
				}
				if (_noWarsParent != null) 
				{
					_noWarsParent.SetActive(config.War.Count == 0);
				}
			}

			if (_mainBuffsTable != null)
			{
				// The template is deactivated before cloning, and the loop expects the views list
				// to hold at least config.Buffs.Count entries afterwards.
				_mainBuffPrefab.gameObject.SetActive(false);
				AppUtils.AdjustViewsCount(_mainBuffViews, _mainBuffsTable.gameObject,
					_mainBuffPrefab, config.Buffs.Count, true);
				for (int i = 0; i < config.Buffs.Count; i++)
				{
					_mainBuffViews[i].Show(config.Buffs.GetValue(i));
				}
				_mainBuffEmpty.SetActive(config.Buffs.Count == 0);
				_mainBuffsTable.repositionNow = true;
			}

			if (_bonusBuffsTable != null)
			{
				_bonusBuffPrefab.gameObject.SetActive(false);
				AppUtils.AdjustViewsCount(_bonusBuffViews, _bonusBuffsTable.gameObject,
					_bonusBuffPrefab, config.BonusBuffs.Count, true);
				for (int i = 0; i < config.BonusBuffs.Count; i++)
				{
					_bonusBuffViews[i].Show(config.BonusBuffs.GetValue(i));
				}
				_bonusBuffEmpty.SetActive(config.BonusBuffs.Count == 0);
				_bonusBuffsTable.repositionNow = true;
			}

			if (_penaltyBuffsTable != null)
			{
				_penaltyBuffPrefab.gameObject.SetActive(false);
				AppUtils.AdjustViewsCount(_penaltyBuffViews, _penaltyBuffsTable.gameObject,
					_penaltyBuffPrefab, config.PenaltyBuffs.Count, true);
				for (int i = 0; i < config.PenaltyBuffs.Count; i++)
				{
					_penaltyBuffViews[i].Show(config.PenaltyBuffs.GetValue(i));
				}

				_penaltyBuffEmpty.SetActive(config.PenaltyBuffs.Count == 0);
				_penaltyBuffsTable.repositionNow = true;
			}

			// The outer table is repositioned a frame later, after the three buff tables above
			// were flagged with repositionNow in this frame.
			MonoBehaviourInstance.ExecuteAtNextFrame(MainTableReposition);

			if (_relationWarParent != null)
			{
				// Both markers test only this fraction's own War or Union list for
				// relationToFraction; the other fraction's lists are not read.
				_relationWarParent.SetActive(!string.IsNullOrEmpty(relationToFraction) && FractionsConfig.Instance.Fractions[config.Name].War.Contains(relationToFraction));
			}

			if (_relationAllianceParent != null)
			{
				_relationAllianceParent.SetActive(!string.IsNullOrEmpty(relationToFraction) && FractionsConfig.Instance.Fractions[config.Name].Union.Contains(relationToFraction));
			}

			if (_relationOwnParent != null)
			{
				_relationOwnParent.SetActive(!string.IsNullOrEmpty(relationToFraction) && config.Name == relationToFraction);
			}

		}

		#region click_handlers
		public void OnClick()
		{
			// With the flag set, the popup this card sits in is closed before the info popup
			// opens.
			if (_closePopupBeforeShowConfig)
			{
				PopUpController.Instance.closePopup();
			}

			ShowWindow(_config.Name);
		}

		public void OnClosePressed()
		{
			PopUpController.Instance.closePopup();
		}

		public static void ShowWindow(string fractionName)
		{
			// The lookup runs before anything is closed, so an unknown name throws a
			// KeyNotFoundException and leaves the open popup as it is.
			var conf = FractionsConfig.Instance.Fractions[fractionName];
			if (_window != null)
			{
				// When an info popup is already tracked, closePopup is called before the next one
				// opens, and _window is then reassigned to the new one.
				PopUpController.Instance.closePopup();
			}
			_window = PopUpController.Instance.showPopUp("Fractions/FractionInfoPopup").GetComponent<FractionConfigView>();
			_window.Show(conf);
		}
		#endregion

		void MainTableReposition()
		{
			if (_mainTable != null)
			{
				_mainTable.Reposition();
			}
		}

		/// <summary>
		/// Only the popup instance clears the static reference when it is disabled.
		/// </summary>
		void OnDisable()
		{
			if (_window == this)
			{
				_window = null;
			}
		}

		#region GeneralInfoClicked
		public void OnFractionsGeneralInfoClicked()
		{
			// Header and body come from fixed localization keys.
			var header = AstroLordsLocalization.getValue("FRACTIONS_GENERAL_INFO_TITLE");
			var body = AstroLordsLocalization.getValue("FRACTIONS_GENERAL_INFO_DESCRIPTION");
			AstroLords.UI.GeneralInfoPopup.Show(header, body, "main_adv");
		}
		#endregion

	}
}
