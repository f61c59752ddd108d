using Battle.Weapons;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// The portal a ship comes out of when it joins the battle: ships fly from PortalStart to
	/// PortalEnd; it goes away when its time is over.
	/// </summary>
	public class SubspaceView : DurableConstructionView
	{
		public Transform PortalStart;

		public Transform PortalEnd;

		/// <summary>
		/// The portal stands at pos from now until endTime; isExit tells a portal ships come out
		/// of (facing right) from one they go into (facing left).
		/// </summary>
		public static SubspaceView Create(long startTime, long endTime, Vector3 pos, bool isExit)
		{
			SubspaceView view = BattleResourceContainer.Instance.CreateSubspaceView();
			view.InitDurableConstructionView(GetNextIdOnClient(), -1L, pos, isExit ? Vector3.right : Vector3.left, endTime);
			BattleInstance.Instance.constructionManager.AddConstruction(view);
			return view;
		}
	}
}
