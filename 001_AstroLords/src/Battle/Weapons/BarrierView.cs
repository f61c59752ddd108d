/*
 * Takes a barrier view from the battle resource container, gives it an id, parent shell, position
 * and facing, scales it to the barrier size and registers it with the battle's construction
 * manager.
 */
using Battle;
using UnityEngine;

namespace Battle.Weapons
{
	public class BarrierView : ConstructionView
	{
		public static void Create(long id, long parentShellId, Vector3 pos, Vector3 dir, int barrierSize)
		{
			BarrierView constructionBarrierGameObject = BattleResourceContainer.Instance.GetConstructionBarrierGameObject();
			constructionBarrierGameObject.InitBarrier(id, parentShellId, pos, dir, barrierSize);
			BattleInstance.Instance.constructionManager.AddConstruction(constructionBarrierGameObject);
		}

		private void InitBarrier(long id, long parentShellId, Vector3 pos, Vector3 dir, int barrierSize)
		{
			Init(id, parentShellId, pos, dir);
			int unitScaleBarrierSize = 150;
			// Uniform scale is barrierSize divided by 150, so a size of 300 doubles the prefab and
			// a size of 75 halves it.
			base.transform.localScale = Vector3.one * (float)barrierSize / (float)unitScaleBarrierSize;
		}
	}
}
