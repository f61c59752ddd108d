/*
 * Creates a teleport portal from the resource container with a negative client id, no parent shell
 * (-1) and a +x facing, sets it to expire at endTime, and registers it with the construction
 * manager.
 */
using UnityEngine;

namespace Battle.Weapons
{
	public class TeleportPortalView : DurableConstructionView
	{
		public static void Create(Vector3 pos, long endTime)
		{
			TeleportPortalView teleportPortalView = BattleResourceContainer.Instance.CreateTeleportPortalView();
			teleportPortalView.InitDurableConstructionView(GetNextIdOnClient(), -1L, pos, Vector3.right, endTime);
			BattleInstance.Instance.constructionManager.AddConstruction(teleportPortalView);
		}
	}
}
