/*
 * Exploding a mine takes an explosion effect from the resource container, puts it at the mine's
 * position, and returns the mine view to the pool.
 */
using Battle;
using UnityEngine;

public class MineView : PoolItemByName
{
	public void Explode()
	{
		PoolItem mineExplosionGameObject = BattleResourceContainer.Instance.GetMineExplosionGameObject();
		mineExplosionGameObject.transform.position = base.transform.position;
		Pool.Instance.Push(this);
	}
}
