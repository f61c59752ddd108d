/*
 * Lists every configured fraction as a card, each marked against the current player's fraction,
 * and rebuilds the whole list whenever the player's fraction model notifies its observers while
 * this view is enabled.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.Player;

namespace AstroLords.Fractions
{
	public class AllFractionsView : UnityEngine.MonoBehaviour, IObserver
	{
		[UnityEngine.SerializeField]
		FractionConfigView _fractionPrefab;

		[UnityEngine.SerializeField]
		UITable _fractionsParent;

		[UnityEngine.SerializeField]
		IncludedTablesRepositioner _tableRepositioner;

		UIDraggablePanel _dragPanel;

		void IObserver.UpdateData(IObservable data)
		{
			UpdateView();
		}

		List<FractionConfigView> _fractionViews = new List<FractionConfigView>();
		void Awake()
		{
			// The scrollable panel is looked up on the table's parent and may be missing, which
			// OnEnable checks before resetting it.
			_dragPanel = _fractionsParent.transform.parent.GetComponent<UIDraggablePanel>();
		}

		void OnEnable()
		{
			UpdateView();
			// Paired with RemoveObserver in OnDisable, so notifications reach this view only while
			// it is visible.
			PlayerModel.CurrPlayer.Fraction.AddObserver(this);

			if (_dragPanel != null)
			{
				_dragPanel.ResetPosition();
			}
		}

		void OnDisable()
		{
			PlayerModel.CurrPlayer.Fraction.RemoveObserver(this);
		}

		void UpdateView()
		{
			// The template prefab is hidden so it is never shown among the cards; the loop below
			// expects one view per fraction after the resize.
			_fractionPrefab.gameObject.SetActive(false);
			AppUtils.AdjustViewsCount(_fractionViews, _fractionsParent.gameObject,
                _fractionPrefab, FractionsConfig.Instance.Fractions.Count, true);

			int ind = 0;
			foreach (FractionsConfig.Fraction conf in FractionsConfig.Instance.Fractions.Values)
			{
				// Cards follow dictionary enumeration order, and the player's fraction name lets
				// each card mark its own, allied or enemy relation.
				_fractionViews[ind].Show(conf, PlayerModel.CurrPlayer.Fraction.Name);
				ind ++;
			}

			_fractionsParent.repositionNow = true;
			_tableRepositioner.Reposition();
		}
	}
}
