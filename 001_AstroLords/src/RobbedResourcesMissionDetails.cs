/*
 * Fills the robbery part of a mission details view: stolen non-shell resources and cards as a
 * table, stolen shells as one summed count, and, for a defence the defender won, the microchips
 * and experience gained. The view hides itself when the mission is not a robbery, has no result,
 * or is a capture. CalcRobbedShells pulls shell entries out of the same robbed container, both for
 * the count and for the shells popup.
 */
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using System.Collections.Generic;
using UnityEngine;

public class RobbedResourcesMissionDetails : MonoBehaviour
{
	[SerializeField]
	private GameObject _robbedNothingParent;

	[SerializeField]
	private UIDraggablePanel _robbedDraggable;

	[SerializeField]
	private UITable _robbedTable;

	[SerializeField]
	private EntityContainerItemView _robbedEntityViewPrefab;

	[SerializeField]
	private GameObject _robbedShellsParent;

	[SerializeField]
	private UILabel _robbedShellsCount;

	[SerializeField]
	private GameObject _gainedParent;

	[SerializeField]
	private UITable _gainedTable;

	[SerializeField]
	private EntityContainerItemView _gainedEntityViewPrefab;

	/// <summary>
	/// Set by Show; OnRobbedShellsPressed reads it, so Show must have run with a robbery mission
	/// first.
	/// </summary>
	private RobberyMissionInfo _mission;

	private List<EntityContainerItemView> _shownEntities = new List<EntityContainerItemView>();
	private List<EntityContainerItemView> _shownGainedEntities = new List<EntityContainerItemView>();

	public void Show(MissionInfo genericMission)
	{
		// The shells block starts hidden and is shown again only when shells were robbed.
		_robbedShellsParent.SetActive(false);

		if (_robbedEntityViewPrefab != null) {
			_robbedEntityViewPrefab.gameObject.SetActive(false);
		}

		_mission = genericMission as RobberyMissionInfo;

		// Capture missions are left out even when they are robbery missions with a result.
		if (_mission == null || _mission.result == null || _mission.type == MissionType.CAPTURE) {
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);

		int entitiesCount = 0;

		EntityContainer robbedEntities = _mission.result.robbed.Container;
		if (robbedEntities != null) {
			// Robbed shell counts.
			EntityContainer robbedShells = CalcRobbedShells();

			// This counting pass and the fill pass below must skip the same entries (shells and
			// non-positive amounts), or shownInd would not match the number of views created.
			foreach (KeyValuePair<EntityType, int> item in robbedEntities.Quantities) {
				if (Entity.EntityTypeToCategory(item.Key) == EntityCategory.Shell) {
					continue;
				}
				if (item.Value <= 0) {
					continue;
				}
				entitiesCount++;
			}
			foreach (CardModel card in robbedEntities.Identifiables) {
				entitiesCount++;
			}

			// Shells are not counted here, so a robbery of shells alone still shows the
			// nothing-robbed marker next to the shells count.
			_robbedNothingParent.SetActive(entitiesCount == 0);

			AppUtils.AdjustViewsCount(_shownEntities, _robbedTable.gameObject, _robbedEntityViewPrefab, entitiesCount, true);

			int shownInd = 0;

			// Robbed shells.
			if (robbedShells.Quantities.Count > 0) {
				_robbedShellsParent.SetActive(true);

				// All shell kinds are added into one number; for example, shells of two kinds with
				// 3 and 5 show as 8.
				int sum = 0;
				foreach (KeyValuePair<EntityType, int> item in robbedShells.Quantities) {
					sum += item.Value;
				}
				_robbedShellsCount.text = sum.ToString();
			}
			// Robbed cells
			foreach (KeyValuePair<EntityType, int> item in robbedEntities.Quantities) {
				if (Entity.EntityTypeToCategory(item.Key) == EntityCategory.Shell) {
					continue;
				}
				if (item.Value <= 0) {
					continue;
				}
				_shownEntities[shownInd].Show(item.Key, item.Value);
				shownInd++;
			}
			foreach (CardModel card in robbedEntities.Identifiables) {
				_shownEntities[shownInd].Show(card);
				shownInd++;
			}

			// The table is repositioned after a short delay, and the panel is reset a little after
			// that at 0.06 seconds, so the reset uses the new layout.
			MonoBehaviourInstance.RepositionAfterSmallDelay(_robbedTable);

			if (_robbedDraggable != null) {
				MonoBehaviourInstance.ExecuteAfterDelay(0.06f, () =>
					{
						_robbedDraggable.ResetPosition();
					});
			}
		}

		// The gained block shows only for incoming attacks the defender won; every other case
		// hides it and ends here.
		if (_mission.accessory != MissionAccessory.INCOMING_ATTACK ||
			_mission.result.defender.isWin == false) {
			_gainedParent.SetActive(false);
			return;
		}
		_gainedParent.SetActive(true);

		// Always exactly two gained entries, microchips and then experience, filled in that order.
		entitiesCount = 2;
		_gainedEntityViewPrefab.gameObject.SetActive(false);
		AppUtils.AdjustViewsCount(_shownGainedEntities, _gainedTable.gameObject, _gainedEntityViewPrefab, entitiesCount, true);

		int gainedInd = 0;
		_shownGainedEntities[gainedInd].Show(EntityType.Microchip, _mission.result.microchips);
		gainedInd++;
		_shownGainedEntities[gainedInd].Show(EntityType.Experiance, _mission.result.exp);
		gainedInd++;

		MonoBehaviourInstance.RepositionAfterSmallDelay(_gainedTable);
	}

	/// <summary>
	/// Builds a new container holding only the shell-category entries of the robbed resources, with
	/// their amounts as stored, including zero or negative ones.
	/// </summary>
	private EntityContainer CalcRobbedShells()
	{
		EntityContainer robbedCells = _mission.result.robbed.Container;
		EntityContainer robbedShells = new EntityContainer(false);

		foreach (KeyValuePair<EntityType, int> resource in robbedCells.Quantities) {
			if (Entity.EntityTypeToCategory(resource.Key) == EntityCategory.Shell) {
				robbedShells.Add(resource.Key, resource.Value);
			}
		}
		return robbedShells;
	}

	/// <summary>
	/// Recomputes the shells from the current mission on every press instead of caching them.
	/// </summary>
	public void OnRobbedShellsPressed()
	{
		EntityContainer robbedShells = CalcRobbedShells();
		EntityContainerView.ShowWeapons(robbedShells);
	}
}
