/*
 * Lists the shown captains as selectable entries and marks the one chosen for battle. On enable it
 * picks a default battle captain if none is set, then builds one entry per captain. Update
 * rebuilds only when the shown count changes, and clicking an entry sets that captain for battle
 * and redraws.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

public class CaptainSelectionsView : MonoBehaviour
{
	[SerializeField]
	private CaptainSelectionView _itemPrefab;
	[SerializeField]
	private UIGrid _grid;

	private List<CaptainSelectionView> _shownItems = new List<CaptainSelectionView>();
	private List<LordInfo> _shownCaps;
	private int _prevCapsCount;

	private void OnEnable()
	{
		_itemPrefab.gameObject.SetActive(false);
		InitCapSelection();
		UpdateView();
	}

	/// <summary>
	/// Polls the count each frame, so changes that leave the count the same are not redrawn here.
	/// </summary>
	private void Update()
	{
		var curCount = CaptainsPanel.GetShownCapsCount();
		if (_prevCapsCount == curCount)
		{
			return;
		}

		_prevCapsCount = curCount;
		UpdateView();
	}

	private void UpdateView()
	{
		_shownCaps = CaptainsPanel.GetShownCaps();
		AppUtils.AdjustViewsCount(
			_shownItems, _grid.gameObject, _itemPrefab, _shownCaps.Count, false);

		for (int i = 0; i < _shownCaps.Count; i++)
		{
			var isActive = _shownCaps[i].Id == ArenaModel.CurrentGeneralIdForBattle;
			_shownItems[i].UpdateView(isActive, i, OnCapActivatePressed);
		}
		MonoBehaviourInstance.RepositionAfterSmallDelay(_grid);
	}

	private void OnCapActivatePressed(int ind)
	{
		ArenaModel.SetGeneralForBattle(_shownCaps[ind].Id);
		UpdateView();
	}

	/// <summary>
	/// Falls back to the first of the player's own lords, or -1 when there are none.
	/// </summary>
	private void InitCapSelection()
	{
		if (ArenaModel.CurrentGeneralForBattle != null)
		{
			return;
		}

		var capId = -1L;
		foreach (var cap in PlayerModel.CurrPlayer.OwnLords)
		{
			capId = cap.Id;
			break;
		}

		ArenaModel.SetGeneralForBattle(capId);
	}
}
