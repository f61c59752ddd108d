using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Buildings.View
{
	/// <summary>
	/// A price line for one resource: its icon and the amount needed, red when the base (or, for
	/// the resources the player keeps, the player) has less of it free. An amount of zero hides it.
	/// </summary>
	public class ResourceRequirementView : RequirementView
	{
		public void UpdateResourceRequirement(EntityType resource, int amount, long baseId)
		{
			if (_icon != null)
				_icon.spriteName = AtlasManager.GetEntityPicName(resource);

			var baseModel = BaseView2.ShownPlayer.GetBaseModel(baseId);
			bool enough = baseModel == null || baseModel.EnoughResources(resource, amount);
			UpdateRequirement(amount.ToString(), enough, amount > 0);
		}
	}
}
