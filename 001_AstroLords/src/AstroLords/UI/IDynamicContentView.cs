/*
 * Content that grows or shrinks at either end. The Can properties report which spawns and removals
 * are possible, spawn calls yield new items under a parent panel, and remove calls return an int.
 */
using System.Collections;
using System.Collections.Generic;
namespace AstroLords.UI
{
	public interface IDynamicContentView
	{
		bool CanSpawnDown
		{
			get;
		}

		bool CanSpawnUp
		{
			get;
		}

		bool CanRemoveDown
		{
			get;
		}

		bool CanRemoveUp
		{
			get;
		}

		IEnumerable<DynamicContentItem> SpawnItemsDown(int itemsCount, DynamicContentUIPanel parent);

		IEnumerable<DynamicContentItem> SpawnItemsUp(int itemsCount, DynamicContentUIPanel parent);

		int RemoveItemsDown(int itemsCount);

		int RemoveItemsUp(int itemsCount);
	}
}
