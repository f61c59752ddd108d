/*
 * Exposes a target Transform and a building id for a tutorial press.
 */
using UnityEngine;
namespace AstroLords.Tutorial
{
	public interface TutorialPressOnTransform
	{
		Transform GetTargetTransform();

		long GetBuildingId();
	}
}
